/*
 * Holds only string fields with English defaults and has no behaviour; Unity serializes each
 * public field, so a value set on the component in a scene or prefab replaces the default here.
 */
using UnityEngine;

/// <summary>
/// The texts of the toasts and dialogs, in English.
/// </summary>
public class Language : MonoBehaviour
{
    public string LoginUserAddedPopup = "User added successfully";
    public string LoginInvalidUserPassPopup = "Invalid username or password";
    public string LoginAccountStatusExpiredPopup = "Your account has expired";
    public string LoginAccountStatusDisablePopup = "Your account is disabled";
    public string RefreshLoaderPopupHeader = "Updating";
    public string RefreshLoaderPopup = "Fetching channels, movies and series...";
    public string RefreshSuccessToastPopup = "Channels updated successfully";
    public string EpgPopupHeader = "EPG";
    public string EpgLoader = "Installing the programme guide...";
    public string EpgSuccessToast = "EPG installed";
}
