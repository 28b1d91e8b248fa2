/*
 * Holds the state the other scripts read and write for the account in use: its cached lists,
 * favourites and guide, the items last picked, and the live and multi-screen player references.
 * Awake publishes the instance and picks up its three sibling components, and Start then opens
 * either the stored accounts or the login panel. GetChannels loads an account from DataHandler,
 * fills any missing part with empty lists, and either refreshes through
 * ScreenHandler.CheckUpdation or installs the guide. CheckRecentWatch and PlayFullScreen start a
 * movie or episode where it stopped, and CallSaveRecentWatchOnBack writes the position back into
 * the favourites file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UMP;

/// <summary>
/// The scene's root: the state that the other scripts share, the current account's data and the
/// players. Reached by every script through GameController.Instance.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and never cleared here; reading it before this component's Awake has run gives
    /// null.
    /// </summary>
    public static GameController Instance;

    /// <summary>
    /// Filled in Awake from the same object, so these three components must share it.
    /// </summary>
    [HideInInspector] public UIController UIControllerInstance;
    [HideInInspector] public ScreenHandler ScreenHandlerInstance;
    [HideInInspector] public APIhandler APIhandlerInstance;

    [Header("CURRENT ACCOUNT")]
    [HideInInspector] public USERDATA CurrentUserData;
    [HideInInspector] public ServerAPIDATA CurrentUserChannels;
    [HideInInspector] public FAVDATA CurrentFavData;
    [HideInInspector] public EPGDATA CurrentEPGData;
    [HideInInspector] public Categories CurrentCategories;
    /// <summary>
    /// The guide entries that ScreenHandler.OpenEpgPanel lists, one row each.
    /// </summary>
    [HideInInspector] public List<programme> EpgProgramme = new List<programme>();

    /// <summary>
    /// GetChannels points the first four of these at CurrentUserChannels' own lists, so they are
    /// the same list objects, not copies; this class does not set the season, channel or episode
    /// lists.
    /// </summary>
    [HideInInspector] public List<Categories> Default_categories_LiveStream = new List<Categories>();
    [HideInInspector] public List<Categories> Default_AvailableMovCat = new List<Categories>();
    [HideInInspector] public List<Categories> Default_AvailableSeriesCat = new List<Categories>();
    [HideInInspector] public List<Categories> Default_AvailableSeasonCat = new List<Categories>();
    [HideInInspector] public List<AvailableChannel> Default_availableChannel = new List<AvailableChannel>();
    [HideInInspector] public List<AvailableChannel_Stream> Default_availableSeries = new List<AvailableChannel_Stream>();
    [HideInInspector] public List<Episode> Default_availableEpisode = new List<Episode>();

    /// <summary>
    /// The items last picked; CheckRecentWatch and CallSaveRecentWatchOnBack read them to build
    /// stream paths and store positions.
    /// </summary>
    [HideInInspector] public AvailableChannel currentAvailableChannel;
    [HideInInspector] public AvailableChannel_Stream currentAvailableSeries;
    [HideInInspector] public Episode currentEpisode;
    [HideInInspector] public Movie_INFO currentMovieInfo;
    [HideInInspector] public int channelIndex, MovieIndex;
    /// <summary>
    /// ScreenHandler.Updation polls IsUpdationCompleted every frame before starting the guide;
    /// IPTVSeriesItems sets blnShowSeriesInfo to true from a tile and to false from its info
    /// button.
    /// </summary>
    [HideInInspector] public bool IsUpdationCompleted, blnShowMovieInfo, blnShowSeriesInfo;
    /// <summary>
    /// currentDeleteUser is the key that Delete removes; CatchupCatName is the heading that
    /// OpenCatchupCategoryListPanel shows.
    /// </summary>
    [HideInInspector] public string CatchupCatName, currentDeleteUser;

    [Header("SETTINGS")]
    public bool blnClientApp;
    public string Expiration = "Expiration : ";
    [HideInInspector] public int intScreenWidth, intScreenHeight;

    [Header("PLAYERS")]
    public UniversalMediaPlayer UMP_Live;
    public GameObject umpPlayerObj_Live;
    public UniversalMediaPlayer UMP_MultiScreen1, UMP_MultiScreen2, UMP_MultiScreen3, UMP_MultiScreen4;

    [Header("MULTI SCREEN")]
    [HideInInspector] public int intMultiScreen;
    [HideInInspector] public string strScreenNo = "";
    public GameObject MultiScreenPanel;
    public GameObject MSProgressBar1, MSProgressBar2, MSProgressBar3, MSProgressBar4;
    public GameObject MSErrorText1, MSErrorText2, MSErrorText3, MSErrorText4;
    public GameObject MSFullScreen1, MSFullScreen2, MSFullScreen3, MSFullScreen4;
    public Text MSChannelName1, MSChannelName2, MSChannelName3, MSChannelName4;
    public Slider MS1LiveSlider, MS2LiveSlider, MS3LiveSlider, MS4LiveSlider;
    public Text MS1NowPlaying, MS2NowPlaying, MS3NowPlaying, MS4NowPlaying;
    public Text MS1nextProgramme, MS2nextProgramme, MS3nextProgramme, MS4nextProgramme;
    public Text MS1NowProgrammeTime, MS2NowProgrammeTime, MS3NowProgrammeTime, MS4NowProgrammeTime;
    public Text MS1NextProgrammeTime, MS2NextProgrammeTime, MS3NextProgrammeTime, MS4NextProgrammeTime;

    void Awake()
    {
        Instance = this;
        UIControllerInstance = GetComponent<UIController>();
        ScreenHandlerInstance = GetComponent<ScreenHandler>();
        APIhandlerInstance = GetComponent<APIhandler>();
    }

    void Start()
    {
        // Any stored account opens the account list; with none, the login panel opens and
        // ManageUserVisibility is passed false.
        if (DataHandler.GetUsersdata().Count > 0)
        {
            ScreenHandlerInstance.ShowManageUser();
        }
        else
        {
            ScreenHandlerInstance.ShowPanel(ScreenHandlerInstance.LoginPanel);
            UIControllerInstance.ManageUserVisibility(false);
        }
    }

    /// <summary>
    /// Makes the account under portal current with its cached lists, favourites and guide; the lists
    /// are fetched when none are cached or isUpdate is set, else the guide is installed.
    /// </summary>
    public void GetChannels(string portal, string url, bool isUpdate)
    {
        // The dictionary indexer throws KeyNotFoundException when no account is stored under
        // portal.
        CurrentUserData = DataHandler.GetUsersdata()[portal];
        ServerAPIDATA cached = DataHandler.GetChannelInfo(portal);
        // With no cache, all eight lists start empty, so later code can read Count and iterate
        // without null checks; cached itself is kept to decide below whether to fetch.
        CurrentUserChannels = cached ?? new ServerAPIDATA
        {
            categories_LiveStream = new List<Categories>(), categories_Movie = new List<Categories>(),
            categories_SeriesStream = new List<Categories>(), categories_Seasons = new List<Categories>(),
            available_channels_LiveStream = new List<AvailableChannel>(), available_channele_Movie = new List<AvailableChannel>(),
            available_channels_SeriesStream = new List<AvailableChannel_Stream>(), available_episodes = new List<Episode>()
        };
        // Favourites and guide get the same kind of empty default when nothing is stored.
        CurrentFavData = DataHandler.GetFavData(portal) ?? new FAVDATA
        {
            FavMovies = new List<AvailableChannel>(), FavSeries = new List<AvailableChannel_Stream>(),
            RecentWatchMovies = new List<RecentWatchMovies>(), RecentWatchEpisode = new List<RecentWatchEpisode>()
        };
        CurrentEPGData = DataHandler.GetEpgData(portal) ?? new EPGDATA { epgProgramme = new List<programme>() };

        Default_categories_LiveStream = CurrentUserChannels.categories_LiveStream;
        Default_AvailableMovCat = CurrentUserChannels.categories_Movie;
        Default_AvailableSeriesCat = CurrentUserChannels.categories_SeriesStream;
        Default_availableSeries = CurrentUserChannels.available_channels_SeriesStream;

        // Dashboard first, then the data: with no cache or with isUpdate set, CheckUpdation(true,
        // true) fetches the lists and then the guide; otherwise only the guide is installed. A
        // first login with nothing cached, for example, fetches everything.
        ScreenHandlerInstance.ShowDashBoard();
        if (cached == null || isUpdate)
            ScreenHandlerInstance.CheckUpdation(true, true);
        else
            APIhandlerInstance.InstallEPG();
    }

    /// <summary>
    /// Plays the current movie or episode full screen from the position saved for it.
    /// </summary>
    public void CheckRecentWatch(string type)
    {
        // Username and password are escaped as path segments, so user a b and password x/y give
        // a%20b/x%2Fy/ and a slash in either cannot add a segment.
        string account = System.Uri.EscapeDataString(CurrentUserData.user_info.username) + "/" + System.Uri.EscapeDataString(CurrentUserData.user_info.password) + "/";
        if (type == "MOVIES")
        {
            RecentWatchMovies recent = CurrentFavData.RecentWatchMovies.Find(x => x.MovieStreamid == currentAvailableChannel.stream_id);
            // The path is serverurl/movie/<account>/<stream_id>.<container_extension>, and a movie
            // with no saved record starts at 0.
            PlayFullScreen(currentAvailableChannel.name, CurrentUserData.server_info.serverurl + "/movie/" + account + currentAvailableChannel.stream_id + "." + currentAvailableChannel.container_extension);
            // Time is set after PlayFullScreen has called Play, and the saved value is cast to
            // long for the player.
            UMP_Live.Time = recent != null ? (long)recent.Movietime : 0;
        }
        else if (type == "EPISODE")
        {
            // Records keep the episode id as an int, so it is compared as text with the string id.
            RecentWatchEpisode recent = CurrentFavData.RecentWatchEpisode.Find(x => x.SeriesStreamid.ToString() == currentEpisode.id);
            PlayFullScreen(currentEpisode.title, CurrentUserData.server_info.serverurl + "/series/" + account + currentEpisode.id + "." + currentEpisode.container_extension);
            UMP_Live.Time = recent != null ? (long)recent.Seriestime : 0;
        }
    }

    /// <summary>
    /// Sets the full-screen layout, shows the player object with the progress bar on and any
    /// earlier error hidden, and only then sets Path and calls Play; movies, episodes and catch-up
    /// programmes all go through here.
    /// </summary>
    public void PlayFullScreen(string name, string path)
    {
        UIControllerInstance.PlayToFullScreenToggle(true);
        umpPlayerObj_Live.SetActive(true);
        UIControllerInstance.PlayerProgressBar.SetActive(true);
        UIControllerInstance.PlayerErrorText.SetActive(false);
        UIControllerInstance.OnPlayerMovieName.text = name;
        UMP_Live.Path = path;
        UMP_Live.Play();
    }

    /// <summary>
    /// Stores the player's position for the episode (episode list open) or the movie that played.
    /// </summary>
    public void CallSaveRecentWatchOnBack()
    {
        // GameObject.Find matches only an active object, so the episode branch runs while the
        // episode panel is open; otherwise the movie branch uses currentAvailableChannel.
        if (GameObject.Find("EpisodePanel"))
        {
            RecentWatchEpisode recent = CurrentFavData.RecentWatchEpisode.Find(x => x.SeriesStreamid.ToString() == currentEpisode.id);
            if (recent == null)
            {
                // int.Parse throws FormatException when the episode id is not a whole number; a
                // record is added once and then updated on later saves.
                recent = new RecentWatchEpisode { SeriesStreamid = int.Parse(currentEpisode.id), Seriesid = currentAvailableSeries.series_id };
                CurrentFavData.RecentWatchEpisode.Add(recent);
            }
            recent.Seriestime = UMP_Live.Time;
        }
        else
        {
            RecentWatchMovies recent = CurrentFavData.RecentWatchMovies.Find(x => x.MovieStreamid == currentAvailableChannel.stream_id);
            if (recent == null)
            {
                recent = new RecentWatchMovies { MovieStreamid = currentAvailableChannel.stream_id };
                CurrentFavData.RecentWatchMovies.Add(recent);
            }
            recent.Movietime = UMP_Live.Time;
        }
        // The whole favourites dictionary is read, this account's entry is replaced under the key
        // of username plus server url, and the dictionary is written back.
        Dictionary<string, FAVDATA> favinfo = DataHandler.GetFavInfo();
        favinfo[CurrentUserData.user_info.username + CurrentUserData.server_info.url] = CurrentFavData;
        DataHandler.SaveFav(favinfo);
    }

    public void Call_MovieInfoGetSuccessfully()
    {
        Info info = currentMovieInfo.info;
        ScreenHandlerInstance.MovieName.text = info.name;
        ScreenHandlerInstance.MovieGenre.text = info.genre;
        ScreenHandlerInstance.MovieRating.text = info.rating;
        // TimeSpan's default text, so 5400 seconds shows as 01:30:00.
        ScreenHandlerInstance.MovieDuration.text = System.TimeSpan.FromSeconds(info.duration_secs).ToString();
        ScreenHandlerInstance.MoviePlot.text = info.plot;
        ScreenHandlerInstance.MovieInfo.SetActive(true);
    }

    public void Call_SeriesInfoGetSuccessfully()
    {
        ScreenHandlerInstance.SeriesName.text = currentAvailableSeries.name;
        ScreenHandlerInstance.SeriesPlot.text = currentAvailableSeries.plot;
        // The season count comes from categories_Seasons, so 3 gives "3 SEASONS".
        UIControllerInstance.SeasonsText.text = CurrentUserChannels.categories_Seasons.Count + " SEASONS";
        ScreenHandlerInstance.SeriesInfo.SetActive(true);
    }

    public void Delete()
    {
        Dictionary<string, USERDATA> info = DataHandler.GetUsersdata();
        // Removing a key that is not stored does nothing; the account list is then rebuilt from
        // the saved data.
        info.Remove(currentDeleteUser);
        DataHandler.SaveUsersdata(info);
        ScreenHandlerInstance.ShowManageUser();
    }

    public void DeleteEpgBinFile()
    {
        // File.Delete does not throw when the file is already gone.
        File.Delete(Path.Combine(Application.persistentDataPath, "EPGDATABASE.bin"));
    }

    /// <summary>
    /// Chooses the split-screen slot that the next channel click plays in.
    /// </summary>
    public void SetMultiScreen(int screen)
    {
        intMultiScreen = screen;
        // ShowDashBoard clears the stored slot back to 0.
        ScreenHandlerInstance.OpenCatergotyListPanel("Live");
    }
}
