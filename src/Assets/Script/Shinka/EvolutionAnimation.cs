/*
 * Plays the evolution presentation for one unit. SetInfo switches between the normal and itan
 * object sets, shows the current unit, opens the dialog and works out the evolved unit in advance.
 * Chenge switches the shown unit to the evolved one. AnimationFinish closes the dialog and runs
 * the finish callback if one was given.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EvolutionAnimation : MonoBehaviour
{
    [SerializeField]
    private GameObject dialog;
    [SerializeField]
    private UnitInfoDialog unitInfoDialog;
    [SerializeField]
    private GameObject[] normalObjes;
    [SerializeField]
    private GameObject[] itanObjes;
    private UserUnitDto evoUnit;
    private Action finish;

    public void SetInfo(UserUnitDto userUnitDto, bool normal, Action finish)
    {
        foreach(GameObject game in normalObjes)
        {
            game.SetActive(normal);
        }
        foreach(GameObject game in itanObjes)
        {
            game.SetActive(!normal);
        }
        unitInfoDialog.SetInfo(userUnitDto);
        dialog.gameObject.SetActive(true);
        MstUnit mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
        // Computed from the unit as handed in, which in UnitShinka is still the unit before
        // evolution.
        evoUnit = EvolutionController.GetEvolutionUnit(userUnitDto, mstUnit, normal);
        this.finish = finish;
    }

    public void Chenge()
    {
        unitInfoDialog.SetInfo(evoUnit);
    }

    public void AnimationFinish()
    {
        dialog.gameObject.SetActive(false);
        if (finish != null)
        {
            finish();
        }
    }
}
