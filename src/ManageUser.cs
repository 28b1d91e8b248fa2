/*
 * Shows one saved account as a clickable entry and runs login or deletion for it. Init fills the
 * labels from a USERDATA and shows LoginImage when username plus url matches the "Portal" key in
 * PlayerPrefs. A left click shows the progress bar and starts Login, which calls the server's
 * login API, stores the parsed reply in the shared APIhandler logininfo, and then either hides the
 * bar with a toast or, for an "Active" account, saves the Portal key and asks GameController for
 * channels. A right click opens a delete confirmation, and hovering enlarges the entry.
 */
using MaterialUI;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ManageUser : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Set only by Init, then read by Login and OnPointerClick, so Init must run before the entry
    /// is clicked.
    /// </summary>
    private USERDATA userdata;
    //MANAGE USER
    [SerializeField]
    private Text nickname_text;
    [SerializeField]
    private Text Url_txt;
    [SerializeField]
    private Text userName_text;
    [SerializeField]
    private GameObject LoginImage;

    public void Init(USERDATA userdata)
    {
        // Clicks are handled through OnPointerClick, so the Button's own onClick listeners are
        // cleared each time the entry is set up.
        GetComponent<Button>().onClick.RemoveAllListeners();
        this.userdata = userdata;
        nickname_text.text = userdata.user_info.nickName;
        Url_txt.text = userdata.server_info.url;
        userName_text.text = userdata.user_info.username;
        // The key is username followed by url with no separator, e.g. "bob" and "srv1" give
        // "bobsrv1". Login writes and passes this same concatenation, and the delete path records
        // it, so all of them must build it the same way.
        if (userdata.user_info.username + userdata.server_info.url == PlayerPrefs.GetString("Portal"))
        {
            LoginImage.SetActive(true);
        }
        else
        {
            LoginImage.SetActive(false);
        }
    }

    IEnumerator Login()
    {
        // The username and password are escaped with EscapeDataString so characters such as '&' or
        // spaces cannot split the query string.
        string loginURL = userdata.server_info.serverurl + "/" + GameController.Instance.APIhandlerInstance.loginApi + "username=" +
            System.Uri.EscapeDataString(userdata.user_info.username) + "&password=" + System.Uri.EscapeDataString(userdata.user_info.password);

        using (WWW www = new WWW(loginURL))
        {
            // Suspends the coroutine until the request completes. An empty error means the server
            // answered.
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // This overwrites the shared logininfo even when the checks below reject the
                // login.
                GameController.Instance.APIhandlerInstance.logininfo = JsonUtility.FromJson<USERDATA>(www.text);
                // The checks run in order: auth 0 means a bad username or password, then
                // "Expired", then "Disabled", and then any other non-"Active" status, which shows
                // the server's own message.
                if (GameController.Instance.APIhandlerInstance.logininfo.user_info.auth == 0)
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    ToastManager.Show(GetComponent<Language>().LoginInvalidUserPassPopup,
                    2, Color.white, Color.black, 36, null);
                    yield return www.error;
                }
                else if (GameController.Instance.APIhandlerInstance.logininfo.user_info.status == "Expired")
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    ToastManager.Show(GetComponent<Language>().LoginAccountStatusExpiredPopup,
                    2, Color.white, Color.black, 36, null);
                    yield return www.error;
                }
                else if (GameController.Instance.APIhandlerInstance.logininfo.user_info.status == "Disabled")
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    ToastManager.Show(GetComponent<Language>().LoginAccountStatusDisablePopup,
                    2, Color.white, Color.black, 36, null);
                    yield return www.error;
                }
                else if (GameController.Instance.APIhandlerInstance.logininfo.user_info.status != "Active")
                {
                    GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                    ToastManager.Show(GameController.Instance.APIhandlerInstance.logininfo.user_info.message,
                    2, Color.white, Color.black, 36, null);
                    yield return www.error;
                }
                else
                {

                    // This is seeded only once, with a time one day in the past.
                    if (!PlayerPrefs.HasKey("ChannelAutoUpdate")) //Set autoupdate
                    {
                        PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                    }
                    // Marks this account as the current portal, which Init later uses to show
                    // LoginImage.
                    PlayerPrefs.SetString("Portal", userdata.user_info.username + userdata.server_info.url);

                    // Unlike the failure branches, this branch leaves the progress bar as it is.
                    GameController.Instance.GetChannels(userdata.user_info.username + userdata.server_info.url, userdata.server_info.serverurl,false);
                }
            }
            else
            {
                // On a request failure, the raw error text is shown to the user.
                GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                ToastManager.Show(www.error, 2, Color.white, Color.black,
                36, null);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
            StartCoroutine(Login());
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            // currentDeleteUser is set before any answer to the dialog can arrive, so it holds
            // this entry's key when Delete runs.
            DialogManager.ShowAlert("Are you sure you want to delete this user?", () => GameController.Instance.Delete(), "Yes", "Delete", MaterialIconHelper.GetIcon(MaterialIconEnum.DELETE), null, "No");
            GameController.Instance.currentDeleteUser = userdata.user_info.username + userdata.server_info.url;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Grows to 110% on hover. Exit, press and release all return the entry to normal size.
        transform.localScale = Vector3.one * 1.1f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1f;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1f;
    }
}
