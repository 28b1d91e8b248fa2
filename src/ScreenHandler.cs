/*
 * Switches the top-level panels one at a time and rebuilds each list by clearing its children and
 * instantiating a prefab per item from GameController's shared data. Category lists come from the
 * Default_ lists; the channel, movie and series steps hand a category's list to a grid singleton
 * and call Reload, and the search fields refilter on every keystroke. CheckUpdation runs a
 * coroutine that requests the account's lists, waits for IsUpdationCompleted, then starts the
 * guide on APIhandler. Catch-up goes from categories to channels to days to programmes, and each
 * programme row builds its own timeshift path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OneP.Samples;
using UMP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows the panels and fills their lists from the current account's data.
/// </summary>
public class ScreenHandler : MonoBehaviour
{
    [Header("PANELS")]
    public GameObject LoginPanel, ManageUserPanel, DashboardPanel, CatergoryListPanel, MoviePanel, SeriesPanel, EpisodePanel, CatchupPanel;
    public GameObject MovieInfo, SeriesInfo, EpgPanel, PlayerSettingsPanel;

    [Header("LISTS")]
    public GameObject ManageUserList, LiveCategoryList, MovieCategoryList, SeriesCategoryList, SeasonList, EpisodeList;
    public GameObject CatchupCategoryList, CatchupChannelList, CatchupDateList, CatchupProgrammeList, EpgList, TrackList;

    [Header("PREFABS")]
    public GameObject CategoryPrefab, ManageUserPrefab, ListItemPrefab, EpgTemplatePrefab, TrackPrefab;
    public Font EpgFont;

    [Header("INFO")]
    public Text MovieName, MovieGenre, MovieRating, MovieDuration, MoviePlot;
    public Text SeriesName, SeriesPlot;

    [HideInInspector] public List<AvailableChannel> CurrentCatchupCat = new List<AvailableChannel>();

    public void ShowPanel(GameObject panel)
    {
        // Covers eleven panels, the multi-screen one among them. The one equal to panel is shown
        // and all others hidden, so a panel outside this array, or null, hides all eleven;
        // EpgPanel and PlayerSettingsPanel are not included and overlay whatever is open.
        foreach (GameObject p in new GameObject[] { LoginPanel, ManageUserPanel, DashboardPanel, CatergoryListPanel, MoviePanel, SeriesPanel, EpisodePanel, CatchupPanel, MovieInfo, SeriesInfo, GameController.Instance.MultiScreenPanel })
        {
            p.SetActive(p == panel);
        }
    }

    public void ShowDashBoard()
    {
        // Reads CurrentUserData, so it needs an account made current by GetChannels; it also
        // clears the multi-screen slot to 0.
        ShowPanel(DashboardPanel);
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
        GameController.Instance.intMultiScreen = 0;
        GameController.Instance.UIControllerInstance.SetExpDate(GameController.Instance.CurrentUserData.user_info.exp_date);
        GameController.Instance.UIControllerInstance.ManageUserVisibility(true);
    }

    public void ShowManageUser()
    {
        ShowPanel(ManageUserPanel);
        // Cleared and rebuilt from the saved accounts on every call, so a deleted account
        // disappears.
        Clear(ManageUserList);
        foreach (USERDATA user in DataHandler.GetUsersdata().Values)
        {
            Instantiate(ManageUserPrefab, ManageUserList.transform).GetComponent<ManageUser>().Init(user);
        }
    }

    public void OnClickLogin()
    {
        UIController ui = GameController.Instance.UIControllerInstance;
        // Shows the progress bar, then passes the four typed fields to APIhandler.Login_Method.
        ui.ProgressBar.SetActive(true);
        GameController.Instance.APIhandlerInstance.Login_Method(ui.UserName(), ui.Password(), ui.Link(), ui.NickName());
    }

    /// <summary>
    /// Type is "Live", "Movie", "Series", "Episode" or "Catchup"; one category button per category.
    /// </summary>
    public void OpenCatergotyListPanel(string type)
    {
        GameController gc = GameController.Instance;
        // Live and Movie count availableChannel, Series counts availableChannel_Stream and Episode
        // counts availableEpisode; any other type string changes nothing.
        if (type == "Live")
            OpenCategories(CatergoryListPanel, LiveCategoryList, gc.Default_categories_LiveStream, c => c.availableChannel.Count, "LIVE");
        else if (type == "Movie")
            OpenCategories(MoviePanel, MovieCategoryList, gc.Default_AvailableMovCat, c => c.availableChannel.Count, "MOVIE");
        else if (type == "Series")
            OpenCategories(SeriesPanel, SeriesCategoryList, gc.Default_AvailableSeriesCat, c => c.availableChannel_Stream.Count, "SERIES");
        else if (type == "Episode")
        {
            // Clears the previous season's episodes before the seasons are listed.
            Clear(EpisodeList);
            OpenCategories(EpisodePanel, SeasonList, gc.Default_AvailableSeasonCat, c => c.availableEpisode.Count, "EPISODE");
        }
        else if (type == "Catchup")
        {
            ShowPanel(CatchupPanel);
            Clear(CatchupCategoryList);
            foreach (Categories category in gc.Default_categories_LiveStream)
            {
                // Only channels with a nonzero tv_archive count: a category of 10 channels with 3
                // archived gets a button showing 3, and one with none gets no button.
                List<AvailableChannel> archived = category.availableChannel.FindAll(x => x.tv_archive != 0);
                if (archived.Count > 0)
                    Instantiate(CategoryPrefab, CatchupCategoryList.transform).GetComponent<Categorys>().InitCatchup(category.category_name, archived.Count.ToString(), archived);
            }
        }
    }

    void OpenCategories(GameObject panel, GameObject list, List<Categories> categories, Func<Categories, int> count, string type)
    {
        // Shows, clears, then adds one button per category in list order, with its count as text.
        ShowPanel(panel);
        Clear(list);
        foreach (Categories category in categories)
            Instantiate(CategoryPrefab, list.transform).GetComponent<Categorys>().Init(category.category_name, count(category).ToString(), category, type);
    }

    public void OpenChannelListPanel(Categories category)
    {
        // The grid gets the category's own list object, and IPTVInfinityLive.Reload then sets up
        // Count/5+1 rows, so 12 channels give 3 rows.
        SingletonMono<IPTVInfinityLive>.Instance.TLive = category.availableChannel;
        SingletonMono<IPTVInfinityLive>.Instance.Reload();
        GameController.Instance.UIControllerInstance.SetLiveChannelHeading(category.category_name);
    }

    public void CallMovieList(Categories category)
    {
        SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel = category.availableChannel;
        SingletonMono<IPTVInfinityMovie>.Instance.Reload();
        GameController.Instance.UIControllerInstance.MovieChannelheading.text = category.category_name;
    }

    public void CallSeriesList(Categories category)
    {
        SingletonMono<IPTVInfinitySeries>.Instance.TSeries = category.availableChannel_Stream;
        SingletonMono<IPTVInfinitySeries>.Instance.Reload();
        GameController.Instance.UIControllerInstance.SeriesChannelheading.text = category.category_name;
    }

    public void CallEpisodeList(Categories category)
    {
        GameController.Instance.UIControllerInstance.SetEpisodeListheading(category.category_name);
        FillEpisodeList(category.availableEpisode);
    }

    void FillEpisodeList(List<Episode> episodes)
    {
        Clear(EpisodeList);
        foreach (Episode episode in episodes)
        {
            // Each row keeps its episode; a click makes it current, and CheckRecentWatch resumes
            // it from any saved position.
            Episode item = episode;
            AddRow(EpisodeList, item.title, delegate
            {
                GameController.Instance.currentEpisode = item;
                GameController.Instance.CheckRecentWatch("EPISODE");
            });
        }
    }

    /// <summary>
    /// The search field of the list of that type filters it by name as the user types.
    /// </summary>
    public void AddListenerInputfield(string type)
    {
        GameController gc = GameController.Instance;
        UIController ui = gc.UIControllerInstance;
        // Every call adds one more listener and none is removed here, so calling it twice for a
        // type filters twice per keystroke. Live and Movie both filter Default_availableChannel,
        // and the result replaces the grid's list before reloading it.
        if (type == "Live_Stream")
        {
            ui.SearchChannel_Text.onValueChanged.AddListener(delegate (string text)
            {
                SingletonMono<IPTVInfinityLive>.Instance.TLive = gc.Default_availableChannel.FindAll(x => Matches(x.name, text));
                SingletonMono<IPTVInfinityLive>.Instance.Reload();
            });
        }
        else if (type == "Movie_Stream")
        {
            ui.SearchMovInputField.onValueChanged.AddListener(delegate (string text)
            {
                SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel = gc.Default_availableChannel.FindAll(x => Matches(x.name, text));
                SingletonMono<IPTVInfinityMovie>.Instance.Reload();
            });
        }
        else if (type == "Series_Stream")
        {
            ui.SearchSeriesInputField.onValueChanged.AddListener(delegate (string text)
            {
                SingletonMono<IPTVInfinitySeries>.Instance.TSeries = gc.Default_availableSeries.FindAll(x => Matches(x.name, text));
                SingletonMono<IPTVInfinitySeries>.Instance.Reload();
            });
        }
        else if (type == "Episode")
        {
            // The episode and catch-up searches rebuild their plain lists instead of a grid.
            ui.SearchEpisodeInputField.onValueChanged.AddListener(text => FillEpisodeList(gc.Default_availableEpisode.FindAll(x => Matches(x.title, text))));
        }
        else if (type == "CatchupCategory")
        {
            ui.SearchCatchupInputField.onValueChanged.AddListener(text => OpenCatchupCategoryListPanel(CurrentCatchupCat.FindAll(x => Matches(x.name, text))));
        }
    }

    static bool Matches(string name, string text)
    {
        // Case-insensitive substring test: an empty search matches every named item, and an item
        // whose name is null never matches; "news" matches "World News HD".
        return name != null && name.ToLower().Contains(text.ToLower());
    }

    /// <summary>
    /// A frame after a click, the clicked category button is marked and the others of its list not.
    /// </summary>
    public IEnumerator CheckCurrentSelectedCat(GameObject button)
    {
        // Waits one frame before marking; every child under the button's parent must carry a
        // Categorys component.
        yield return null;
        foreach (Transform child in button.transform.parent)
        {
            child.GetComponent<Categorys>().Play = child.gameObject == button;
        }
    }

    /// <summary>
    /// Fetches the lists again for the current account and, once that is done, the guide.
    /// </summary>
    public void CheckUpdation(bool channels, bool epg)
    {
        // The coroutine runs on this component, so it stops if this object is deactivated or
        // destroyed.
        StartCoroutine(Updation(channels, epg));
    }

    IEnumerator Updation(bool channels, bool epg)
    {
        APIhandler api = GameController.Instance.APIhandlerInstance;
        if (channels)
        {
            USERDATA user = GameController.Instance.CurrentUserData;
            api.GetUserChannels(user.user_info.username, user.user_info.password, user.server_info.serverurl);
            // Polls once a frame with no timeout; if the flag never turns true, the guide is never
            // started.
            while (!GameController.Instance.IsUpdationCompleted)
                yield return null;
        }
        if (epg)
            api.StartCoroutine(api.Epg());
    }

    public void OpenCatchupCategoryListPanel(List<AvailableChannel> channels)
    {
        GameController.Instance.UIControllerInstance.CatchupChannelHeading.text = GameController.Instance.CatchupCatName;
        Clear(CatchupChannelList);
        foreach (AvailableChannel channel in channels)
        {
            AvailableChannel item = channel;
            // InstallCatchup gets the channel's stream_id and name.
            AddRow(CatchupChannelList, item.name, () => GameController.Instance.APIhandlerInstance.InstallCatchup(item.stream_id, item.name));
        }
    }

    /// <summary>
    /// One button per day that has archived programmes, named after the day.
    /// </summary>
    public IEnumerator CreateCatchupDateList(string json, int streamid, string name)
    {
        // All the work happens in the first step; like any iterator, nothing runs until it is
        // started, for example with StartCoroutine.
        CATCHUPDATA data = JsonUtility.FromJson<CATCHUPDATA>(json);
        Clear(CatchupDateList);
        Clear(CatchupProgrammeList);
        // Takes only listings with has_archive set and groups them by the first ten characters of
        // start, its yyyy-MM-dd part, in order of first appearance; a start shorter than ten
        // characters throws.
        foreach (IGrouping<string, Catchup> day in data.epg_listings.FindAll(x => x.has_archive != 0).GroupBy(x => x.start.Substring(0, 10)))
        {
            // Invariant culture gives English weekday names, so two days a week apart show the
            // same name.
            string dayName = DateTime.ParseExact(day.Key, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("dddd", CultureInfo.InvariantCulture);
            Instantiate(CategoryPrefab, CatchupDateList.transform).GetComponent<Categorys>().InitCatchupDate(dayName, day.Count().ToString(), day.ToList(), streamid, name);
        }
        // The progress bar is hidden only once the day buttons exist.
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
        yield break;
    }

    /// <summary>
    /// The day's programmes; a click plays one from the archive full screen.
    /// </summary>
    public void OpenCatchupList(List<Catchup> listings, string title, int streamid)
    {
        USERDATA user = GameController.Instance.CurrentUserData;
        GameController.Instance.UIControllerInstance.CatchupHeading.text = title;
        Clear(CatchupProgrammeList);
        foreach (Catchup listing in listings)
        {
            Catchup item = listing;
            DateTime start = DateTime.ParseExact(item.start, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // Whole minutes, truncated, with the timestamps taken as seconds: stop minus start of
            // 5430 gives 90.
            long minutes = (long.Parse(item.stop_timestamp) - long.Parse(item.start_timestamp)) / 60;
            // The path is serverurl/timeshift/<user>/<password>/<minutes>/<start as
            // yyyy-MM-dd:HH-mm>/<streamid>.ts, with user and password escaped; it is built once
            // per row when the list is made.
            string path = user.server_info.serverurl + "/timeshift/" + Uri.EscapeDataString(user.user_info.username) + "/" + Uri.EscapeDataString(user.user_info.password) + "/" + minutes + "/" + start.ToString("yyyy-MM-dd:HH-mm", CultureInfo.InvariantCulture) + "/" + streamid + ".ts";
            AddRow(CatchupProgrammeList, start.ToString("HH:mm") + " " + item.title, () => GameController.Instance.PlayFullScreen(item.title, path));
        }
    }

    public void OpenEpgPanel()
    {
        EpgPanel.SetActive(true);
        Clear(EpgList);
        foreach (programme prog in GameController.Instance.EpgProgramme)
        {
            // Each row reads start - stop and then the title, both times as HH:mm.
            Instantiate(EpgTemplatePrefab, EpgList.transform).GetComponent<EpgTemplate>().Init(LocalTime(prog.start) + " - " + LocalTime(prog.stop) + "  " + prog.title, EpgFont);
        }
    }

    static string LocalTime(string time)
    {
        // The string carries its own offset, so ParseExact converts the time to the machine's
        // local time before HH:mm is taken; a string not in that exact format throws.
        return DateTime.ParseExact(time, "yyyyMMddHHmmss zzz", CultureInfo.InvariantCulture).ToString("HH:mm");
    }

    public void OpenPlayerSettings()
    {
        UniversalMediaPlayer player = GameController.Instance.UMP_Live;
        PlayerSettingsPanel.SetActive(true);
        Clear(TrackList);
        // Subtitle tracks come first, then audio, each with its index in its own array and its
        // kind; with no tracks the list stays empty.
        for (int i = 0; i < player.SpuTracks.Length; i++)
            Instantiate(TrackPrefab, TrackList.transform).GetComponent<SubtitleAudioTrackTemplate>().Init(player.SpuTracks[i].Name, i, "SUB");
        for (int i = 0; i < player.AudioTracks.Length; i++)
            Instantiate(TrackPrefab, TrackList.transform).GetComponent<SubtitleAudioTrackTemplate>().Init(player.AudioTracks[i].Name, i, "AUDIO");
    }

    void AddRow(GameObject list, string text, UnityAction onClick)
    {
        GameObject row = Instantiate(ListItemPrefab, list.transform);
        // The first Text under the row, the Label child of the ListItem prefab, takes the text;
        // the click is added at run time, not as a persistent call.
        row.GetComponentInChildren<Text>().text = text;
        row.GetComponent<Button>().onClick.AddListener(onClick);
    }

    static void Clear(GameObject list)
    {
        // Destroy takes effect at the end of the frame, so the loop over the transform is not
        // disturbed, and the old children stay in it until then.
        foreach (Transform child in list.transform)
            Destroy(child.gameObject);
    }
}
