/*
 * Holds references to the app's login, dashboard, list and player UI, and connects them to the
 * shared GameController instance. Login getters read from either the client form or the standard
 * form, depending on GameController.Instance.blnClientApp. Player methods switch between
 * fullscreen and a saved window size, and stop the live player on exit. They also show the player
 * tool panels, which an idle timer hides again after a few seconds. Other methods format the
 * expiry date, keep the mute icons in step, store the fullscreen preference and open contact
 * links.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    [SerializeField] public InputField SearchCatInputfield, SearchChannel_Text;

    [SerializeField] public InputField UserName_InputField, Password_InputField;
    [SerializeField] public InputField ClientAnyName_InputField, ClientUserName_InputField, ClientPassword_InputField;
    [SerializeField] public Toggle toggleCheckbox;

    [SerializeField] public InputField Link_InputField, NickName_InputField;

    [SerializeField] Text LiveChannelheading, Episodeheading;
    [SerializeField] GameObject ManageUserBTN, ManageUserBTNClient;

    [SerializeField] public Button LoginBTN;

    // Dropdown values
    [SerializeField] public Dropdown SortLiveCategoryDropdown;

    //#########################################################################
    [Header("DasboardPanel")]
    // Top Panel
    [SerializeField] Text Dasboard_TimeTxt;
    [SerializeField] Text Dasboard_DateTxt, Dasboard_LoggedInNicKNameTxt, Dasboard_ExpDateTxt;
    [SerializeField] GameObject btnSwitchUser, ClientDasboard_LoggedInNicKNameTxt;
    [SerializeField] GameObject DashboardAboutus;


    //#########################################################################

    [Header("CategoryListPanel")]
    //Top Panel
    [SerializeField] Text ChannleListPanelheading;
    [SerializeField] Text ChannleList_TimeTxt, ChannleList_DateTxt;
    //#########################################################################

    [Header("MOVIES")]
    // Dropdown values
    [SerializeField] public Dropdown SortMoviesDropdown;
    //Top Panel
    [SerializeField] public InputField SearchMovCatInputfield, SearchMovInputField;
    [SerializeField] public Text MovieChannelheading;
    //#########################################################################

    [Header("SERIES")]
    // Dropdown values
    [SerializeField] public Dropdown SortSeriesDropdown;
    //Top Panel
    [SerializeField] public InputField SearchSeriesCatInputfield, SearchSeriesInputField;
    [SerializeField] public Text SeriesChannelheading;
    //#########################################################################

    [Header("EPISODE")]
    // Dropdown values
    [SerializeField] public Dropdown SortEpisodeDropdown;
    //Top Panel
    [SerializeField] public InputField SearchEpisodeCatInputfield, SearchEpisodeInputField;
    [SerializeField] public Text EpisodeChannelheading;

    //#########################################################################
    [Header("CATCHUP")]
    // Dropdown values
    [SerializeField] public Dropdown SortCatchupDropdown;
    //Top Panel
    [SerializeField] public InputField SearchCatchupCatInputfield, SearchCatchupInputField;
    [SerializeField] public Text CatchupHeading, CatchupChannelHeading;


    //#########################################################################

    [Header("PLAYER PANEL")]
    [SerializeField] public GameObject playerUpperPanel, playerToolsPanel;
    [SerializeField] public GameObject playerToolsMovies;
    [SerializeField] public GameObject playerToolsCatchup;
    // EPG Panel
    [SerializeField] public Text NowPlaying, nextProgramme; // Now and Next Playing Programme
    [SerializeField] public Text NowProgrammeTime, NextProgrammeTime;
    [SerializeField] public Slider LiveSlider;
    [SerializeField] public GameObject objNowPlaying, objNextPlaying;
    //Player Panel
    [SerializeField] public GameObject PlayerErrorText;
    [SerializeField] public GameObject PlayerProgressBar;
    [SerializeField] public Text OnPlayerMovieName;

    /// <summary>
    /// Index 0 is shown on all three mute toggles when muted (toggle on) and index 1 when unmuted,
    /// so the array needs at least two entries.
    /// </summary>
    [SerializeField] public Sprite[] imgMuteUnmute;
    [SerializeField] public Toggle toggleMuteUnmute;
    [SerializeField] public Slider volLiveSlider; // Volume Slider

    [SerializeField] public Toggle toggleMuteUnmuteMovies;
    [SerializeField] public Slider volMovieSlider; // Volume Slider

    [SerializeField] public Text MediaPlayedTime, MediaTotalTime;
    [SerializeField] public Slider MedaiSlider;

    [SerializeField] public Text MediaPlayedTimeCat, MediaTotalTimeCat;
    [SerializeField] public Slider MedaiSliderCat;
    [SerializeField] public Toggle toggleMuteUnmuteCatchup;

    //#########################################################################

    [Header("OTHERS")]
    // Others
    [SerializeField] public Text SeasonsText, AddFavTextSeries, RemoveFavTextSeries, AddFavTextMov, RemoveFavTextMov, WatchMov;
    [SerializeField] public Toggle FullScreen;

    [SerializeField] public ToggleGroup multiDnsToggleGroup;
    [SerializeField] public Toggle[] multiDnsToggle;

    [SerializeField] public GameObject ProgressBar;

    /// <summary>
    /// Counts the ticks of the repeating DisblePlayerToolPanel call since the tool panels were last
    /// shown.
    /// </summary>
    [HideInInspector] int intIdleTicks;

    //#########################################################################

    // Start is called before the first frame update
    void Start()
    {
        // Focuses the client nickname field on start, so the client login form can be typed into
        // straight away.
        if (GameController.Instance.blnClientApp)
            ClientAnyName_InputField.ActivateInputField();
    }

    // Update is called once per frame
    void Update()
    {
        //Dashboard
        Dasboard_TimeTxt.text = System.DateTime.Now.ToString("HH:mm");
    }

    public string UserName()
    {
        // Each login getter reads the client form when blnClientApp is set and the standard form
        // otherwise.
        if (GameController.Instance.blnClientApp)
            return ClientUserName_InputField.text;
        else
            return UserName_InputField.text;
    }

    public string Password()
    {
        if (GameController.Instance.blnClientApp)
            return ClientPassword_InputField.text;
        else
            return Password_InputField.text;
    }

    public string Link()
    {
        // The standard app uses the typed link, while the client app ignores the link field and
        // picks the server from the active toggle in multiDnsToggleGroup.
        if (!GameController.Instance.blnClientApp)
            return Link_InputField.text;

        // Only a toggle whose GameObject is named "1" yields the built-in server address, and any
        // other active toggle yields an empty string.
        if (multiDnsToggleGroup.ActiveToggles().FirstOrDefault().gameObject.name == "1")
            return "http://stream-server.example";
        else
            return "";
    }

    public string NickName()
    {
        return (GameController.Instance.blnClientApp == true) ? ClientAnyName_InputField.text : NickName_InputField.text;
    }

    public void SetExpDate(string exp = null)
    {
        // A null or empty value means no expiry, so "Unlimited" is shown after the Expiration
        // prefix.
        if (string.IsNullOrEmpty(exp))
        {
            exp = "Unlimited";
            Dasboard_ExpDateTxt.text = GameController.Instance.Expiration + exp;
        }
        else
        {
            // Otherwise exp is read as Unix seconds; for example "86400" is one day after the 1970
            // epoch and shows as "January 02,1970" in time zones at or ahead of UTC.
            double doubleData = Double.Parse(exp);
            Dasboard_ExpDateTxt.text = GameController.Instance.Expiration + UnixTimeStampToDateTime(doubleData).ToString("MMMM dd,yyyy");
        }
    }

    public void SetLiveChannelHeading(string name)
    {
        LiveChannelheading.text = name;
    }

    public void SetEpisodeListheading(string name)
    {
        Episodeheading.text = name;
    }

    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // Starts from the Unix epoch in UTC, adds the seconds and then converts to the machine's
        // local time, so the same stamp can show a different date in different time zones.
        System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dateTime;
    }

    public void ManageUserVisibility(bool flag)
    {
        ManageUserBTN.SetActive(flag);
        ManageUserBTNClient.SetActive(flag);
    }

    public void PlayToFullScreenToggle(bool isFullScreen)
    {
        if (isFullScreen)
        {
            // The window size is saved before going fullscreen so that leaving fullscreen can
            // restore it, while fullscreen itself uses the monitor's current resolution.
            GameController.Instance.intScreenHeight = Screen.height;
            GameController.Instance.intScreenWidth = Screen.width;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        }
        else
        {
            // Leaving fullscreen also leaves the player: it restores the saved size, hides the
            // player panels and stops playback.
            Screen.fullScreen = false;
            Screen.SetResolution(GameController.Instance.intScreenWidth, GameController.Instance.intScreenHeight, false);
            // Half a second later CancelInvokePlayer cancels any pending Reconnect calls on the
            // live player.
            Invoke("CancelInvokePlayer", 0.5f);

            GameObject MovieObj = GameObject.Find("MovieInfo");
            GameObject MoviePanel = GameObject.Find("MoviePanel");
            GameObject EpisodePanel = GameObject.Find("EpisodePanel");

            // GameObject.Find only returns active objects, so recent-watch progress is saved only
            // when a movie or episode screen is currently showing.
            if (MovieObj || EpisodePanel || MoviePanel)
                GameController.Instance.CallSaveRecentWatchOnBack();

            GameController.Instance.umpPlayerObj_Live.SetActive(false);
            GameController.Instance.ScreenHandlerInstance.EpgPanel.SetActive(false);
            GameController.Instance.ScreenHandlerInstance.PlayerSettingsPanel.SetActive(false);

            GameController.Instance.UMP_Live.Stop();
        }
    }
    void CancelInvokePlayer()
    {
        GameController.Instance.UMP_Live.CancelInvoke("Reconnect");
    }
    public void ShowPlayerTools()
    {
        // Works as a toggle: an active upper panel means the tools are showing, so every tool
        // panel is hidden and the idle timer is stopped.
        if (GameObject.Find("PlayerUpperPanel"))
        {
            CancelInvoke("DisblePlayerToolPanel");
            playerToolsPanel.SetActive(false);
            playerToolsMovies.SetActive(false);
            playerUpperPanel.SetActive(false);
            playerToolsCatchup.SetActive(false);
        }
        else
        {
            GameObject CategoryList = GameObject.Find("CategoryList");
            GameObject CatchupPanel = GameObject.Find("CatchupPanel");

            // Picks the tool set from the screen behind the player: live categories, then catchup,
            // with the movie tools for anything else.
            if (CategoryList)
                playerToolsPanel.SetActive(true);
            else if (CatchupPanel)
                playerToolsCatchup.SetActive(true);
            else
                playerToolsMovies.SetActive(true);

            playerUpperPanel.SetActive(true);
            InvokeToolPanel();
        }
    }

    public void InvokeToolPanel()
    {
        // The first tick runs 5 seconds later and then once per second, and resetting the counter
        // restarts the countdown.
        InvokeRepeating("DisblePlayerToolPanel", 5.0f, 1f);
        intIdleTicks = 0;
    }

    public void DisblePlayerToolPanel()
    {
        intIdleTicks++;
        // The panels hide on the sixth tick, about 10 seconds after InvokeToolPanel, given its 5
        // second delay and 1 second interval.
        if (intIdleTicks > 5)
        {
            CancelInvoke("DisblePlayerToolPanel");
            playerToolsPanel.SetActive(false);
            playerUpperPanel.SetActive(false);
            playerToolsMovies.SetActive(false);
            playerToolsCatchup.SetActive(false);
        }
    }

    public void OnMuteVolumeButtonClick(bool newValue)
    {
        // All three player variants share one mute state, so their icons are updated together.
        if (newValue)
        {
            toggleMuteUnmute.GetComponent<Image>().sprite = imgMuteUnmute[0];
            toggleMuteUnmuteMovies.GetComponent<Image>().sprite = imgMuteUnmute[0];
            toggleMuteUnmuteCatchup.GetComponent<Image>().sprite = imgMuteUnmute[0];
        }
        else
        {
            toggleMuteUnmute.GetComponent<Image>().sprite = imgMuteUnmute[1];
            toggleMuteUnmuteMovies.GetComponent<Image>().sprite = imgMuteUnmute[1];
            toggleMuteUnmuteCatchup.GetComponent<Image>().sprite = imgMuteUnmute[1];
        }
    }

    public void SetFullScreen()
    {
        // Stores the preference as 1 or 0 under the FullScreen key in PlayerPrefs.
        if (FullScreen.isOn)
            PlayerPrefs.SetInt("FullScreen", 1);
        else
            PlayerPrefs.SetInt("FullScreen", 0);
    }

    public void OpenEmailLink()
    {
        // Opens the support address in the system's default mail handler.
        Application.OpenURL("mailto:support@player.example");
    }

    public void OpenFbLink()
    {
        // Opens a fixed social media page in the default browser, as OpenInstaLink does for a
        // second page.
        Application.OpenURL("https://www.facebook.com/exampleplayer/");
    }

    public void OpenInstaLink()
    {
        Application.OpenURL("https://www.instagram.com/exampleplayer/");
    }
}
