/*
 * Button handler that opens the player's own profile through the shared ProfileManager instance.
 */
using UnityEngine;

public class ProfileButton : MonoBehaviour
{
    public void OpenMyProfile()
    {
        ProfileManager.Instance.OpenMyProfile();
    }
}
