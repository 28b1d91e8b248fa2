// The scene: what the Unity scene file would hold (objects, components, serialized values, prefabs,
// the buttons' persistent calls and labels), built in code. No logic of the scripts lives here.
using System;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;

public static class Scene
{
    /// <summary>
    /// Set by Load before any helper runs; Child searches its direct children when no parent is
    /// given, so every Child call without a parent and every two-argument Into depends on Load
    /// having assigned it first.
    /// </summary>
    static GameObject root;

    /// <summary>
    /// Builds the whole object tree in one pass and returns the root. Order matters: Into moves
    /// objects out of root by name, Child throws when a name is not, or no longer, a direct child
    /// of the object it searches, and GameObject.Find for the search fields runs before the panels
    /// and player parts are hidden.
    /// </summary>
    public static GameObject Load()
    {
        // Kept outside root, so no Child lookup ever sees it.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        root = new GameObject("GameController");
        // GameController, added after these, fetches UIController, ScreenHandler and APIhandler
        // with GetComponent on its own object in Awake, so all of them must sit on this one
        // object.
        APIhandler api = root.AddComponent<APIhandler>();
        UIController ui = root.AddComponent<UIController>();
        root.AddComponent<Language>();
        ScreenHandler sh = root.AddComponent<ScreenHandler>();
        VideoPanelChannel video = root.AddComponent<VideoPanelChannel>();
        root.AddComponent<UITabNavigator>();
        GameController gc = root.AddComponent<GameController>();
        // FromJsonOverwrite writes only the fields named in the JSON into the existing APIhandler
        // and leaves its other fields as they are; a key that matches no field name is ignored.
        JsonUtility.FromJsonOverwrite("{\"loginApi\":\"player_api.php?\",\"channelApi\":\"player_api.php?\"," +
            "\"live_categories\":\"&action=get_live_categories\",\"movie_categories\":\"&action=get_vod_categories\"," +
            "\"series_categories\":\"&action=get_series_categories\",\"live_StreamAPI\":\"&action=get_live_streams\"," +
            "\"movie_StreamAPI\":\"&action=get_vod_streams\",\"series_StreamAPI\":\"&action=get_series\"," +
            "\"Series_EpisodeAPI\":\"&action=get_series_info&series_id=\",\"EPG_Api\":\"xmltv.php?\"}", api);

        // One 1x1 sprite shared as the default poster of the live and movie tiles; series rows get
        // null and so keep neither a default sprite nor an avatar.
        Sprite blank = Blank("blank");
        // Index 0 is the muted sprite, which the mute toggles below start with while on.
        ui.imgMuteUnmute = new Sprite[] { Blank("muted"), Blank("unmuted") };
        sh.EpgFont = new Font("Arial");
        // ProgressBar must already be a direct child of root here; it stays there and is hidden
        // near the end of Load.
        Label(Child("ProgressBar"), "Spinner", "LOADING");

        // Login and accounts
        Into(sh.LoginPanel, "UserName_InputField", "Password_InputField", "Link_InputField", "NickName_InputField", "LoginBTN", "ManageUserBTN");
        Label(sh.LoginPanel, "Title", "ADD A PLAYLIST");
        Label(ui.LoginBTN.gameObject, "Label", "LOGIN");
        // The click reaches ScreenHandler.OnClickLogin, which shows the progress bar and passes
        // the four typed fields to APIhandler.Login_Method.
        ui.LoginBTN.onClick.AddPersistentListener(sh.OnClickLogin);
        // Child searches only LoginPanel's direct children, so this has to come after the Into
        // that moved ManageUserBTN there.
        Call(Child("ManageUserBTN", sh.LoginPanel), "ACCOUNTS", sh.ShowManageUser);
        GameObject client = Panel("ClientLogin", sh.LoginPanel);
        // The client login sub-panel starts hidden, and nothing in Load shows it again.
        client.SetActive(false);
        // Into without a source searches root, so these fields move from root into the new
        // sub-panel.
        Into(client, "ClientAnyName_InputField", "ClientUserName_InputField", "ClientPassword_InputField", "toggleCheckbox", "ManageUserBTNClient", "multiDnsToggleGroup");
        Into(sh.ManageUserPanel, "ManageUserList");
        // ADD USER only switches to the login panel; ShowPanel hides the account list along with
        // every other top-level panel.
        Button("ADD USER", sh.ManageUserPanel, () => sh.ShowPanel(sh.LoginPanel));

        // Dashboard
        Into(sh.DashboardPanel, "Dasboard_TimeTxt", "Dasboard_DateTxt", "Dasboard_LoggedInNicKNameTxt", "Dasboard_ExpDateTxt", "btnSwitchUser", "ClientDasboard_LoggedInNicKNameTxt", "FullScreen", "DashboardAboutus");
        // Child looks only under DashboardPanel, so this depends on the Into above having moved
        // the text there.
        Child("ClientDasboard_LoggedInNicKNameTxt", sh.DashboardPanel).SetActive(false);
        // Each string must be one that OpenCatergotyListPanel tests for; any other value makes the
        // button do nothing.
        Button("LIVE TV", sh.DashboardPanel, () => sh.OpenCatergotyListPanel("Live"));
        Button("MOVIES", sh.DashboardPanel, () => sh.OpenCatergotyListPanel("Movie"));
        Button("SERIES", sh.DashboardPanel, () => sh.OpenCatergotyListPanel("Series"));
        Button("CATCH UP", sh.DashboardPanel, () => sh.OpenCatergotyListPanel("Catchup"));
        // Activates the multi-screen panel without ShowPanel, so the dashboard stays active
        // beneath it.
        Button("MULTI SCREEN", sh.DashboardPanel, () => gc.MultiScreenPanel.SetActive(true));
        // The same APIhandler.InstallEPG that GetChannels calls when cached lists exist.
        Button("EPG", sh.DashboardPanel, api.InstallEPG);
        Call(Child("btnSwitchUser", sh.DashboardPanel), "SWITCH USER", sh.ShowManageUser);
        Label(ui.FullScreen.gameObject, "Label", "FULL SCREEN");
        // A delegate without a parameter list fits onValueChanged's bool argument and ignores it;
        // every change calls SetFullScreen.
        ui.FullScreen.onValueChanged.AddPersistentListener(delegate { ui.SetFullScreen(); });
        GameObject about = Child("DashboardAboutus", sh.DashboardPanel);
        about.SetActive(false);
        // ABOUT only shows the hidden about panel; nothing in Load hides it again.
        Button("ABOUT", sh.DashboardPanel, () => about.SetActive(true));
        Button("EMAIL", about, ui.OpenEmailLink);
        Button("FACEBOOK", about, ui.OpenFbLink);
        Button("INSTAGRAM", about, ui.OpenInstaLink);

        // Lists
        sh.CatergoryListPanel.name = "CategoryList";
        Into(sh.CatergoryListPanel, "ChannleListPanelheading", "ChannleList_TimeTxt", "ChannleList_DateTxt", "SortLiveCategoryDropdown", "SearchCatInputfield", "LiveCategoryList", "LiveChannelheading", "SearchChannel_Text");
        // Five tiles per row to match IPTVInfinityLive.Reload, which sets up Count/5+1 rows.
        // Host.Prefab registers the row builder under that name, and the grid's InfinityScrollView
        // gets the result as its row prefab.
        Grid<IPTVInfinityLive>(sh.CatergoryListPanel, "LiveGrid", Host.Prefab("IPTVLiveItems", () => Row<IPTVLiveItems>(5, blank)));
        Into(sh.MoviePanel, "SortMoviesDropdown", "SearchMovCatInputfield", "MovieCategoryList", "MovieChannelheading", "SearchMovInputField");
        Grid<IPTVInfinityMovie>(sh.MoviePanel, "MovieGrid", Host.Prefab("IPTVMovieItems", () => Row<IPTVMovieItems>(4, blank)));
        Into(sh.SeriesPanel, "SortSeriesDropdown", "SearchSeriesCatInputfield", "SeriesCategoryList", "SeriesChannelheading", "SearchSeriesInputField");
        // Four tiles, as IPTVSeriesItems.Reload reads item1 to item4; passing null skips both
        // spriteDefault and the avatar moves.
        Grid<IPTVInfinitySeries>(sh.SeriesPanel, "SeriesGrid", Host.Prefab("IPTVSeriesItems", () => Row<IPTVSeriesItems>(4, null)));
        Into(sh.EpisodePanel, "SortEpisodeDropdown", "SearchEpisodeCatInputfield", "SeasonList", "Episodeheading", "EpisodeChannelheading", "SearchEpisodeInputField", "EpisodeList");
        // Catch-up has three lists, channels, days and programmes, which ScreenHandler's catch-up
        // methods fill in turn.
        Into(sh.CatchupPanel, "SortCatchupDropdown", "SearchCatchupCatInputfield", "CatchupCategoryList", "CatchupChannelHeading", "SearchCatchupInputField", "CatchupChannelList", "CatchupDateList", "CatchupHeading", "CatchupProgrammeList");
        // Each of the five list panels gets its own HOME button back to the dashboard, which also
        // resets the multi-screen slot.
        foreach (GameObject panel in new GameObject[] { sh.CatergoryListPanel, sh.MoviePanel, sh.SeriesPanel, sh.EpisodePanel, sh.CatchupPanel })
            Button("HOME", panel, sh.ShowDashBoard);
        // GameObject.Find returns only active objects, looked up by name anywhere in the scene, so
        // this has to run while these fields and the panels holding them are still active.
        foreach (string field in new string[] { "SearchCatInputfield", "SearchChannel_Text", "SearchMovCatInputfield", "SearchMovInputField", "SearchSeriesCatInputfield", "SearchSeriesInputField", "SearchEpisodeCatInputfield", "SearchEpisodeInputField", "SearchCatchupCatInputfield", "SearchCatchupInputField" })
            GameObject.Find(field).AddComponent<OnFocushandler>();

        // Info panels
        Into(sh.MovieInfo, "MovieName", "MovieGenre", "MovieRating", "MovieDuration", "MoviePlot", "AddFavTextMov", "RemoveFavTextMov");
        // With a null label Call adds no text. The click resumes the current movie through
        // CheckRecentWatch, which reads currentAvailableChannel.
        Call(Panel("WatchButton", sh.MovieInfo), null, () => gc.CheckRecentWatch("MOVIES"));
        // WatchMov moves from root into the WatchButton just made, so its text becomes the
        // button's label.
        Into(Child("WatchButton", sh.MovieInfo), "WatchMov");
        ui.WatchMov.text = "WATCH";
        Button("CLOSE", sh.MovieInfo, () => sh.MovieInfo.SetActive(false));
        Into(sh.SeriesInfo, "SeriesName", "SeriesPlot", "SeasonsText", "AddFavTextSeries", "RemoveFavTextSeries");
        // SEASONS opens the episode panel with Default_AvailableSeasonCat as its season list.
        Button("SEASONS", sh.SeriesInfo, () => sh.OpenCatergotyListPanel("Episode"));
        Button("CLOSE", sh.SeriesInfo, () => sh.SeriesInfo.SetActive(false));

        // Multi-screen
        Button("HOME", gc.MultiScreenPanel, sh.ShowDashBoard);
        // Builds four like screens. The names end in the slot number, so each Into finds that
        // screen's own parts: slot 3, for example, takes UMP_MultiScreen3, MSChannelName3 and
        // MS3LiveSlider.
        for (int i = 1; i <= 4; i++)
        {
            // The for variable is a single variable shared by every pass, so the lambda captures
            // this copy; capturing i would make all four buttons call SetMultiScreen(5).
            int slot = i;
            GameObject screen = Panel("Screen" + i, gc.MultiScreenPanel);
            Button(i.ToString(), screen, () => gc.SetMultiScreen(slot));
            Into(screen, "UMP_MultiScreen" + i, "MSChannelName" + i, "MSProgressBar" + i, "MSErrorText" + i, "MSFullScreen" + i, "MS" + i + "LiveSlider", "MS" + i + "NowPlaying", "MS" + i + "NowProgrammeTime", "MS" + i + "nextProgramme", "MS" + i + "NextProgrammeTime");
            // Each slot's progress bar, error text and full-screen overlay start hidden; Child
            // finds them because the Into above has just moved them under the screen.
            foreach (string hidden in new string[] { "MSProgressBar", "MSErrorText", "MSFullScreen" })
                Child(hidden + i, screen).SetActive(false);
        }

        // Player
        GameObject player = gc.umpPlayerObj_Live;
        // Moves the player's parts from root into umpPlayerObj_Live, the object that
        // PlayFullScreen activates.
        Into(player, "UMP_Live", "PlayerProgressBar", "PlayerErrorText", "playerUpperPanel", "playerToolsPanel", "playerToolsMovies", "playerToolsCatchup", "EpgPanel", "PlayerSettingsPanel");
        // Clicking the video surface calls ShowPlayerTools.
        Call(gc.UMP_Live.gameObject, null, ui.ShowPlayerTools);
        Label(ui.PlayerErrorText, "Label", "UNABLE TO PLAY");
        ui.playerUpperPanel.name = "PlayerUpperPanel";
        Into(ui.playerUpperPanel, "OnPlayerMovieName");
        Button("BACK", ui.playerUpperPanel, () => ui.PlayToFullScreenToggle(false));
        // Both info blocks are filled while still under root; the Into on the next lines moves
        // each one, with its new children, into the tools panel, because Into moves whole
        // subtrees.
        Into(ui.objNowPlaying, "NowPlaying", "NowProgrammeTime");
        Into(ui.objNextPlaying, "nextProgramme", "NextProgrammeTime");
        Into(ui.playerToolsPanel, "objNowPlaying", "objNextPlaying", "LiveSlider", "toggleMuteUnmute", "volLiveSlider");
        Button("PREVIOUS", ui.playerToolsPanel, video.PlayPreviousChannel);
        Button("NEXT", ui.playerToolsPanel, video.PlayNextChannel);
        Button("GUIDE", ui.playerToolsPanel, sh.OpenEpgPanel);
        Button("SETTINGS", ui.playerToolsPanel, sh.OpenPlayerSettings);
        Into(ui.playerToolsMovies, "toggleMuteUnmuteMovies", "volMovieSlider", "MediaPlayedTime", "MediaTotalTime", "MedaiSlider");
        Into(ui.playerToolsCatchup, "toggleMuteUnmuteCatchup", "MediaPlayedTimeCat", "MediaTotalTimeCat", "MedaiSliderCat");
        // All three mute toggles start on with the muted sprite and share one handler, so the
        // live, movie and catch-up tools behave alike.
        foreach (Toggle mute in new Toggle[] { ui.toggleMuteUnmute, ui.toggleMuteUnmuteMovies, ui.toggleMuteUnmuteCatchup })
        {
            mute.isOn = true;
            mute.image.sprite = ui.imgMuteUnmute[0];
            mute.onValueChanged.AddPersistentListener(ui.OnMuteVolumeButtonClick);
        }
        Into(sh.EpgPanel, "EpgList");
        Button("CLOSE GUIDE", sh.EpgPanel, () => sh.EpgPanel.SetActive(false));
        Into(sh.PlayerSettingsPanel, "TrackList");
        Button("CLOSE SETTINGS", sh.PlayerSettingsPanel, () => sh.PlayerSettingsPanel.SetActive(false));
        // Hidden only now, after every lookup. Child walks transforms whatever their active state,
        // but the Find calls above would miss hidden objects.
        foreach (GameObject hidden in new GameObject[] { ui.ProgressBar, player, ui.playerUpperPanel, ui.playerToolsPanel, ui.playerToolsMovies, ui.playerToolsCatchup, sh.EpgPanel, sh.PlayerSettingsPanel })
            hidden.SetActive(false);

        // Prefabs
        sh.CategoryPrefab = Prefab(sh.CategoryPrefab, "Categorys", () =>
        {
            GameObject go = new GameObject("Categorys");
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<Categorys>();
            return go;
        });
        sh.ManageUserPrefab = Prefab(sh.ManageUserPrefab, "ManageUser", () =>
        {
            GameObject go = new GameObject("ManageUser");
            go.AddComponent<Button>();
            go.AddComponent<Language>();
            go.AddComponent<ManageUser>();
            // LoginImage must be a direct child of the new object once its components are added,
            // or Child throws.
            Label(Child("LoginImage", go), "Label", "(last used)");
            // The hover panel comes from OnMouseHandler and starts hidden.
            OnMouseHandler hover = go.AddComponent<OnMouseHandler>();
            Label(hover.MouseHoverPanel, "Label", "RIGHT-CLICK TO DELETE");
            hover.MouseHoverPanel.SetActive(false);
            return go;
        });
        sh.ListItemPrefab = Prefab(sh.ListItemPrefab, "ListItem", () =>
        {
            GameObject go = new GameObject("ListItem");
            go.AddComponent<Button>();
            // An empty label that ScreenHandler.AddRow fills through GetComponentInChildren<Text>.
            Label(go, "Label", "");
            return go;
        });
        sh.EpgTemplatePrefab = Prefab(sh.EpgTemplatePrefab, "EpgTemplate", () =>
        {
            GameObject go = new GameObject("EpgTemplate");
            go.AddComponent<EpgTemplate>();
            return go;
        });
        sh.TrackPrefab = Prefab(sh.TrackPrefab, "SubtitleAudioTrackTemplate", () =>
        {
            GameObject go = new GameObject("SubtitleAudioTrackTemplate");
            // Each track row is a toggle; ScreenHandler.OpenPlayerSettings makes one for every
            // subtitle and audio track.
            go.AddComponent<Toggle>();
            go.AddComponent<SubtitleAudioTrackTemplate>();
            return go;
        });
        return root;
    }

    /// <summary>
    /// A grid row: n tiles, each a button with its name and poster, a hover panel and, where the row
    /// has them, an info button in the hover panel.
    /// </summary>
    static GameObject Row<T>(int n, Sprite blank) where T : InfinityBaseItem
    {
        // The row object is named after T and is also where Into looks for each tile's text and
        // avatar.
        GameObject go = new GameObject(typeof(T).Name);
        T row = go.AddComponent<T>();
        Type type = typeof(T);
        // spriteDefault is looked up by name, so only rows given a sprite need that field.
        if (blank != null)
            type.GetField("spriteDefault").SetValue(row, blank);
        // Worked for IPTVSeriesItems with n = 4: item1 to item4 are read from the component and
        // text1 to text4 move under them. OnPlayButtonClick1 to 4 and OnInfoButtonClick1 to 4 are
        // found, so each tile gets an INFO button.
        for (int i = 1; i <= n; i++)
        {
            // itemN must be a public field already holding an object, and textN and avatarN must
            // be direct children of the row object.
            GameObject item = (GameObject)type.GetField("item" + i).GetValue(row);
            Into(item, go, "text" + i);
            if (blank != null)
                Into(item, go, "avatar" + i);
            System.Reflection.MethodInfo play = type.GetMethod("OnPlayButtonClick" + i);
            // play is declared inside the loop, so each closure keeps its own method; Invoke with
            // null passes no arguments, matching the parameterless OnPlayButtonClickN methods.
            item.AddComponent<Button>().onClick.AddPersistentListener(() => play.Invoke(row, null));
            OnMouseHandler hover = item.AddComponent<OnMouseHandler>();
            hover.MouseHoverPanel.SetActive(false);
            // GetMethod returns null when T has no such public method, and then no INFO button is
            // made.
            System.Reflection.MethodInfo info = type.GetMethod("OnInfoButtonClick" + i);
            if (info != null)
                Button("INFO", hover.MouseHoverPanel, () => info.Invoke(row, null));
        }
        return go;
    }

    /// <summary>
    /// Makes a named child of the panel that holds a ScrollRect, an InfinityScrollView given the
    /// row prefab, and the grid script T, for example IPTVInfinityLive, whose Reload calls the
    /// scroll view's Setup.
    /// </summary>
    static void Grid<T>(GameObject panel, string name, GameObject rowPrefab) where T : MonoBehaviour
    {
        GameObject grid = Panel(name, panel);
        grid.AddComponent<ScrollRect>();
        grid.AddComponent<InfinityScrollView>().prefab = rowPrefab;
        grid.AddComponent<T>();
    }

    /// <summary>
    /// Unity defers Object.Destroy to the end of the frame; the returned object replaces the
    /// field's value.
    /// </summary>
    static GameObject Prefab(GameObject placeholder, string name, Func<GameObject> build)
    {
        UnityEngine.Object.Destroy(placeholder);
        return Host.Prefab(name, build);
    }

    /// <summary>
    /// A 1x1 texture with a rect over the whole texture and a pivot at its bottom-left corner; only
    /// the name tells these sprites apart.
    /// </summary>
    static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Every UI object made here gets its name from this call, and those names are what Child and
    /// Find look up later.
    /// </summary>
    static GameObject Panel(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// For example, Label(go, "Label", "LOGIN") puts a child named Label, showing LOGIN, under go.
    /// </summary>
    static Text Label(GameObject parent, string name, string text)
    {
        Text label = Panel(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The label is both the child's name and its text, so two buttons with one label under the
    /// same parent share a name, and Child returns the first of them.
    /// </summary>
    static void Button(string label, GameObject parent, UnityAction call)
    {
        Call(Panel(label, parent), label, call);
    }

    /// <summary>
    /// Makes an object a button with that label and persistent call.
    /// </summary>
    static void Call(GameObject go, string label, UnityAction call)
    {
        // The listener is always added; a null label only skips the text, as for WatchButton and
        // the video surface.
        go.AddComponent<Button>().onClick.AddPersistentListener(call);
        if (label != null)
            Label(go, "Label", label);
    }

    /// <summary>
    /// Checks direct children only and returns the first match in sibling order; it throws
    /// ArgumentException with the missing name instead of returning null.
    /// </summary>
    static GameObject Child(string name, GameObject parent = null)
    {
        foreach (Transform child in (parent ?? root).transform)
        {
            if (child.name == name)
                return child.gameObject;
        }
        throw new ArgumentException("no " + name);
    }

    static void Into(GameObject panel, params string[] names)
    {
        Into(panel, root, names);
    }

    /// <summary>
    /// Each name is looked up in from and reparented under panel with its whole subtree; after the
    /// move it is gone from from, so moving the same name twice throws.
    /// </summary>
    static void Into(GameObject panel, GameObject from, params string[] names)
    {
        foreach (string name in names)
            Child(name, from).transform.SetParent(panel.transform);
    }
}
