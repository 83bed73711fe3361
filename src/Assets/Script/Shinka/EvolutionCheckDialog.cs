/*
 * Serves as the confirmation step before an evolution. SetInfo keeps the unit and the chosen path
 * and shows the root. OK hands both to the EvolutionController and hides the root; with no
 * controller assigned, OK does nothing and the root stays open.
 */
using UnityEngine;

public class EvolutionCheckDialog : MonoBehaviour
{
    [SerializeField]
    private EvolutionController evolutionController;
    [SerializeField]
    private GameObject root;
    private UserUnitDto userUnitDto;
    private bool normal;

    public void SetInfo(UserUnitDto dto, bool normal)
    {
        userUnitDto = dto;
        this.normal = normal;
        root.SetActive(true);
    }

    public void OK()
    {
        if (evolutionController)
        {
            evolutionController.Evolution(userUnitDto, normal);
            root.SetActive(false);
        }
    }
}
