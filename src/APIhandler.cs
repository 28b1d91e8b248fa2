/*
 * Talks to a streaming server's HTTP API. It logs a user in, downloads live, movie and series
 * lists with their categories, and fetches movie details, series episodes, the programme guide and
 * catch-up tables. Results are stored on the GameController singleton and through DataHandler.
 * Each request is a coroutine that builds a URL from the server address and escaped credentials,
 * then passes the response to a Process method. A channel refresh fetches six endpoints in a fixed
 * order, streams before categories, and only the series-category step saves data and ends the
 * refresh. The PlayerPrefs key ChannelAutoUpdate holds the last refresh time, which InstallEPG
 * checks.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;
using System;
using MaterialUI;
using System.Xml;
using System.Linq;

public class APIhandler : MonoBehaviour
{
    /// <summary>
    /// Server address used to build request URLs. Login and ChannelAPI overwrite it with the link
    /// they are given, while the movie, episode, guide and catch-up requests take their address
    /// from CreateURL instead.
    /// </summary>
    [Header("URL")]
    [SerializeField, TextArea] string BaseURL;
    [SerializeField] string NETWORKURL;
    /// <summary>
    /// Path and query start placed after the server address for login, movie info and episode
    /// requests. The code appends "username=" directly after it, so its value has to end where a
    /// query parameter can begin, such as after a question mark.
    /// </summary>
    [SerializeField] public string loginApi;
    /// <summary>
    /// Shared prefix for the six channel-refresh requests. The escaped credentials follow it, and
    /// then one of the suffix fields below completes each URL.
    /// </summary>
    [SerializeField] string channelApi;
    /// <summary>
    /// Suffix appended after the credentials in ChannelAPI. Each of the six fields from here down
    /// to series_StreamAPI forms one refresh request.
    /// </summary>
    [SerializeField] string live_categories;
    [SerializeField] string movie_categories;
    [SerializeField] string series_categories;
    [SerializeField] string live_StreamAPI;
    [SerializeField] string movie_StreamAPI;
    [SerializeField] string series_StreamAPI;
    [SerializeField] string Movie_InfoAPI;
    [SerializeField] string Series_EpisodeAPI;
    /// <summary>
    /// Path for the guide request. The credentials follow it directly, as with loginApi.
    /// </summary>
    [SerializeField] string EPG_Api;

    /// <summary>
    /// Last login response parsed by Processjson_login. CreateClientUrl reads its serverurl, which
    /// holds the link the user typed rather than the url the server reported.
    /// </summary>
    public USERDATA logininfo;

    /// <summary>
    /// Progress dialogs are kept as fields because the error branches and the final steps of a
    /// refresh or guide load run later, in other methods, and must be able to hide them.
    /// </summary>
    [HideInInspector] DialogProgress UpdateDialog, EpgLoaderDialog;
    void Start()
    {
    }

    #region Login API
    //Login Code


    public void Login_Method(string userName, string userpassword, string link, string nickName)
    {
        // The button stays disabled until Login has a response. Every branch of Login turns it
        // back on.
        GameController.Instance.UIControllerInstance.LoginBTN.interactable = false;
        StartCoroutine(Login(userName, userpassword, link, nickName));
    }

    /// <summary>
    /// Builds the login URL from the link and the escaped credentials, for example a user "a b" is
    /// sent as "a%20b". It then waits on the legacy WWW request.
    /// </summary>
    IEnumerator Login(string userName, string userPassword, string link, string nickName)
    {
        // Stored before the request is sent, so BaseURL changes even when the login fails.
        BaseURL = link;
        string url = link + "/" + loginApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword);

        using (WWW www = new WWW(url))
        {
            yield return www;

            // A body of exactly "access denied" counts as a failure even without a transport
            // error. Any other body goes on to the error check below.
            if (www.text != "access denied")
            {
                // Only a response with no error reaches JSON parsing. The progress bar is then
                // left for Processjson_login to hide.
                if (string.IsNullOrEmpty(www.error))
                {
                    GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                    Processjson_login(www.text, nickName, link);
                }
                else
                {
                    // On a transport error the button is restored, the progress bar is hidden and
                    // the error text is shown.
                    GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                    GetComponent<UIController>().ProgressBar.SetActive(false);
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        ToastManager.Show(www.error, 2, Color.white, Color.black, 36, null);
                    }
                    else
                    {
                        ToastManager.Show(www.text, 2, Color.white, Color.black, 36, null);
                    }
                }
            }
            else
            {

                // For the "access denied" body, the error text is shown if there is one, otherwise
                // the body itself.
                GameController.Instance.UIControllerInstance.LoginBTN.interactable = true;
                GetComponent<UIController>().ProgressBar.SetActive(false);
                if (!string.IsNullOrEmpty(www.error))
                {
                    ToastManager.Show(www.error, 2, Color.white, Color.black, 36, null);
                }
                else
                {
                    ToastManager.Show(www.text, 2, Color.white, Color.black, 36, null);
                }
            }
        }
    }

    /// <summary>
    /// Parses the login JSON into logininfo and branches on auth, then status. Auth 0 means bad
    /// credentials, "Expired" shows an expiry notice, "Active" stores the user and starts the
    /// channel download, and any other status shows the server's own message. Every branch hides
    /// the progress bar.
    /// </summary>
    void Processjson_login(string jsonString, string nickName, string url)
    {
        logininfo = JsonUtility.FromJson<USERDATA>(jsonString);
        // Auth is tested before status, so a rejected login never reaches the status branches.
        if (logininfo.user_info.auth == 0)
        {
            GetComponent<UIController>().ProgressBar.SetActive(false);
            ToastManager.Show(GetComponent<Language>().LoginInvalidUserPassPopup, 2, Color.white, Color.black, 36, null);
        }
        else
        {
            if (logininfo.user_info.status == "Expired")
            {
                GetComponent<UIController>().ProgressBar.SetActive(false);
                ToastManager.Show(GetComponent<Language>().LoginAccountStatusExpiredPopup, 2, Color.white, Color.black, 36, null);
            }
            else if (logininfo.user_info.status == "Active")
            {
                // An empty or null nickname falls back to the fixed name below.
                if (!string.IsNullOrEmpty(nickName))
                {
                    logininfo.user_info.nickName = nickName;
                }
                else
                    logininfo.user_info.nickName = "Developer";
                // serverurl keeps the link the user entered. It is what CreateClientUrl returns
                // for the channel download started below.
                logininfo.server_info.serverurl = url;
                // Users are stored under username plus the server-reported url, for example
                // "user1" and "host:80" give the key "user1host:80". The same concatenation keys
                // channel, favourite and guide data elsewhere in this class.
                Dictionary<string, USERDATA> info = DataHandler.GetUsersdata();

                // A user already stored keeps the earlier record. The language and sort
                // preferences are reset only when a new user is added, and the dictionary is saved
                // in both cases.
                if (!info.ContainsKey(logininfo.user_info.username + logininfo.server_info.url))
                {
                    info.Add(logininfo.user_info.username + logininfo.server_info.url, logininfo);
                    PlayerPrefs.SetInt("PlayerLanguage", 0);
                    PlayerPrefs.SetInt("SortCahnnelCategory", 0);
                }
                DataHandler.SaveUsersdata(info);
                PlayerPrefs.SetInt("PlayerLoginOnce", 1);

                ToastManager.Show(GetComponent<Language>().LoginUserAddedPopup, 2, Color.white, Color.black, 36, null);
                // GetChannels receives the composite key and the typed link, so the download is
                // tied to this user's stored records.
                GameController.Instance.GetChannels(logininfo.user_info.username + logininfo.server_info.url, CreateClientUrl(), false);

                PlayerPrefs.SetString("Portal", logininfo.user_info.username + logininfo.server_info.url);// Save Last Login UserName
                                                                                                           // Save Last Update Time For first update on one day reset Time
                if (!PlayerPrefs.HasKey("ChannelAutoUpdate"))
                {
                    // Seeding the stamp one day back makes the first InstallEPG check, when auto
                    // update is on, see a full day passed. For example, a login at 10:00 stores
                    // 10:00 of the previous day, so Days is 1 and a refresh runs instead of the
                    // guide load.
                    PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                }

                GetComponent<UIController>().ProgressBar.SetActive(false);
            }
            else
            {
                GetComponent<UIController>().ProgressBar.SetActive(false);
                ToastManager.Show(logininfo.user_info.message, 2, Color.white, Color.black, 36, null);
            }
        }
    }
    #endregion

    //================================================================Login Request====================================================

    #region GetUserChannels API
    //GetUserChannels Code

    public void GetUserChannels(string userName, string userPassword, string baseUrl)
    {
        try
        {
            StartCoroutine(ChannelAPI(userName, userPassword, baseUrl));

        }
        catch (Exception ex)
        {
            ToastManager.Show(ex.Message, 2, Color.white, Color.black, 36, null);
        }
    }

    /// <summary>
    /// Inflates a gzip byte array by reading up to 4096 bytes at a time into a MemoryStream until
    /// Read returns 0. For example, 10,000 inflated bytes may arrive as 4096, 4096 and 1808 before
    /// the final 0. The input must be gzip data, otherwise GZipStream throws.
    /// </summary>
    private static byte[] Decompress(byte[] gzip)
    {
        using (GZipStream stream = new GZipStream(new MemoryStream(gzip),
            CompressionMode.Decompress))
        {
            const int size = 4096;
            byte[] buffer = new byte[size];
            using (MemoryStream memory = new MemoryStream())
            {
                int count = 0;
                do
                {
                    count = stream.Read(buffer, 0, size);
                    if (count > 0)
                    {
                        memory.Write(buffer, 0, count);
                    }
                }
                while (count > 0);
                return memory.ToArray();
            }
        }
    }
    /// <summary>
    /// Runs a full channel refresh. It hides the progress bar, marks the update incomplete and
    /// shows a progress dialog. It then fetches live, movie and series streams, followed by live,
    /// movie and series categories, one request at a time. Each response goes to its own
    /// Processjson_ServerAPI coroutine. The stream branches finish before the next request is sent,
    /// while the category branches spread over frames, and the series-category branch completes the
    /// refresh.
    /// </summary>
    IEnumerator ChannelAPI(string userName, string userPassword, string baseUrl)
    {
        GetComponent<UIController>().ProgressBar.SetActive(false);
        GameController.Instance.IsUpdationCompleted = false;
        UpdateDialog = DialogManager.ShowProgressLinear(GetComponent<Language>().RefreshLoaderPopup, GetComponent<Language>().RefreshLoaderPopupHeader, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false);
        BaseURL = baseUrl;

        // Each URL is the base, channelApi, the escaped credentials and then the list suffix; only
        // the suffix differs between the six.
        string url_live_categories = BaseURL + "/" + channelApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword) + live_categories;
        string url_movie_categories = BaseURL + "/" + channelApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword) + movie_categories;
        string url_series_categories = BaseURL + "/" + channelApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword) + series_categories;

        string url_live_Stream = BaseURL + "/" + channelApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword) + live_StreamAPI;
        string url_movie_Stream = BaseURL + "/" + channelApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword) + movie_StreamAPI;
        string url_series_Stream = BaseURL + "/" + channelApi + "username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(userPassword) + series_StreamAPI;
        //=================== Live Cat and Stream =====================================


        using (UnityWebRequest www1 = UnityWebRequest.Get(url_live_Stream))
        {
            // Streams are requested before categories because the category step passes these lists
            // to each category's Init.
            yield return www1.SendWebRequest();


            // On any failure the dialog is hidden and the update stamp is moved back a day, so the
            // next InstallEPG check with auto update on schedules a refresh again.
            // StopAllCoroutines then stops every coroutine on this component, so the remaining
            // responses are never handled, nothing is saved and IsUpdationCompleted stays false.
            if (www1.isNetworkError || www1.isHttpError)
            {
                UpdateDialog.Hide();
                ToastManager.Show(www1.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www1.error);
                PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                StopAllCoroutines();
            }
            else
            {
                // An empty body starts no processing, so the previous live list stays as it was.
                if (!string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    // Text framed by braces or brackets is parsed as JSON directly. Anything else
                    // is treated as a gzip body, inflated from the raw bytes and read as UTF-8.
                    if ((www1.downloadHandler.text.Trim().StartsWith("{")
                        && www1.downloadHandler.text.Trim().EndsWith("}")) //For object
                        || (www1.downloadHandler.text.Trim().StartsWith("[")
                        && www1.downloadHandler.text.Trim().EndsWith("]"))) //For array
                    {
                        StartCoroutine(Processjson_ServerAPI(www1.downloadHandler.text.Trim(), "Live_Stream"));
                    }
                    else
                    {
                        byte[] b = Decompress(www1.downloadHandler.data);
                        string decompressed = System.Text.Encoding.UTF8.GetString(b);
                        StartCoroutine(Processjson_ServerAPI(decompressed, "Live_Stream"));
                    }
                }
            }
        }//Live_Stream


        using (UnityWebRequest www1 = UnityWebRequest.Get(url_movie_Stream))
        {
            yield return www1.SendWebRequest();


            // A failure here comes after the live list has already been replaced in memory, so
            // live data is new while movies and the rest keep their earlier contents, and none of
            // it is saved.
            if (www1.isNetworkError || www1.isHttpError)
            {
                UpdateDialog.Hide();
                ToastManager.Show(www1.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www1.error);
                PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                StopAllCoroutines();
            }
            else
            {
                // As with live streams, an empty body skips processing and keeps the earlier movie
                // list.
                if (!string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    if ((www1.downloadHandler.text.Trim().StartsWith("{")
                        && www1.downloadHandler.text.Trim().EndsWith("}")) //For object
                        || (www1.downloadHandler.text.Trim().StartsWith("[")
                        && www1.downloadHandler.text.Trim().EndsWith("]"))) //For array
                    {
                        StartCoroutine(Processjson_ServerAPI(www1.downloadHandler.text.Trim(), "Movie_Stream"));
                    }
                    else
                    {
                        byte[] b = Decompress(www1.downloadHandler.data);
                        string decompressed = System.Text.Encoding.UTF8.GetString(b);
                        StartCoroutine(Processjson_ServerAPI(decompressed, "Movie_Stream"));
                    }
                }
            }
        }//Movie_Stream


        using (UnityWebRequest www1 = UnityWebRequest.Get(url_series_Stream))
        {
            yield return www1.SendWebRequest();


            // Failing here leaves live and movie lists replaced in memory, series data unchanged
            // and nothing written to storage.
            if (www1.isNetworkError || www1.isHttpError)
            {
                UpdateDialog.Hide();
                ToastManager.Show(www1.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www1.error);
                PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                StopAllCoroutines();
            }
            else
            {
                if (!string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    if ((www1.downloadHandler.text.Trim().StartsWith("{")
                        && www1.downloadHandler.text.Trim().EndsWith("}")) //For object
                        || (www1.downloadHandler.text.Trim().StartsWith("[")
                        && www1.downloadHandler.text.Trim().EndsWith("]"))) //For array
                    {
                        StartCoroutine(Processjson_ServerAPI(www1.downloadHandler.text.Trim(), "Series_Stream"));
                    }
                    else
                    {
                        byte[] b = Decompress(www1.downloadHandler.data);
                        string decompressed = System.Text.Encoding.UTF8.GetString(b);
                        StartCoroutine(Processjson_ServerAPI(decompressed, "Series_Stream"));
                    }
                }
            }
        }//Series_Stream


        using (UnityWebRequest www1 = UnityWebRequest.Get(url_live_categories))
        {
            yield return www1.SendWebRequest();


            // Failing at a category request leaves all three stream lists replaced in memory but
            // saves nothing, since saving happens only after the series categories.
            if (www1.isNetworkError || www1.isHttpError)
            {
                UpdateDialog.Hide();
                ToastManager.Show(www1.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www1.error);
                PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                StopAllCoroutines();
            }
            else
            {
                if (!string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    if ((www1.downloadHandler.text.Trim().StartsWith("{")
                        && www1.downloadHandler.text.Trim().EndsWith("}")) //For object
                        || (www1.downloadHandler.text.Trim().StartsWith("[")
                        && www1.downloadHandler.text.Trim().EndsWith("]"))) //For array
                    {
                        StartCoroutine(Processjson_ServerAPI(www1.downloadHandler.text.Trim(), "Live_Cat"));
                    }
                    else
                    {
                        byte[] b = Decompress(www1.downloadHandler.data);
                        string decompressed = System.Text.Encoding.UTF8.GetString(b);
                        StartCoroutine(Processjson_ServerAPI(decompressed, "Live_Cat"));
                    }
                }
            }
        }//Live_Cat

        using (UnityWebRequest www1 = UnityWebRequest.Get(url_movie_categories))
        {
            yield return www1.SendWebRequest();


            if (www1.isNetworkError || www1.isHttpError)
            {
                UpdateDialog.Hide();
                ToastManager.Show(www1.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www1.error);
                PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                StopAllCoroutines();
            }
            else
            {
                if (!string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    if ((www1.downloadHandler.text.Trim().StartsWith("{")
                        && www1.downloadHandler.text.Trim().EndsWith("}")) //For object
                        || (www1.downloadHandler.text.Trim().StartsWith("[")
                        && www1.downloadHandler.text.Trim().EndsWith("]"))) //For array
                    {
                        StartCoroutine(Processjson_ServerAPI(www1.downloadHandler.text.Trim(), "Movie_Cat"));
                    }
                    else
                    {
                        byte[] b = Decompress(www1.downloadHandler.data);
                        string decompressed = System.Text.Encoding.UTF8.GetString(b);
                        StartCoroutine(Processjson_ServerAPI(decompressed, "Movie_Cat"));
                    }
                }
            }
        }//Movie_Cat


        using (UnityWebRequest www1 = UnityWebRequest.Get(url_series_categories))
        {
            yield return www1.SendWebRequest();


            if (www1.isNetworkError || www1.isHttpError)
            {
                UpdateDialog.Hide();
                ToastManager.Show(www1.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www1.error);
                PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.AddDays(-1).ToString());
                StopAllCoroutines();
            }
            else
            {
                // Unlike the other five, an empty series-category body is processed as an empty
                // array, so the refresh still reaches its save and completion step. The series
                // categories then hold only the favourites and uncategorised entries.
                if (string.IsNullOrEmpty(www1.downloadHandler.text.Trim()))
                {
                    StartCoroutine(Processjson_ServerAPI("[]", "Series_Cat"));
                }
                else
                {
                    if ((www1.downloadHandler.text.Trim().StartsWith("{")
                        && www1.downloadHandler.text.Trim().EndsWith("}")) //For object
                        || (www1.downloadHandler.text.Trim().StartsWith("[")
                        && www1.downloadHandler.text.Trim().EndsWith("]"))) //For array
                    {
                        StartCoroutine(Processjson_ServerAPI(www1.downloadHandler.text.Trim(), "Series_Cat"));
                    }
                    else
                    {
                        byte[] b = Decompress(www1.downloadHandler.data);
                        string decompressed = System.Text.Encoding.UTF8.GetString(b);
                        StartCoroutine(Processjson_ServerAPI(decompressed, "Series_Cat"));
                    }
                }
            }
        }//Series_Cat
    }

    /// <summary>
    /// Parses one response according to its type tag and replaces the matching list on
    /// GameController.Instance.CurrentUserChannels. The three stream branches do not yield until
    /// they end, so they complete inside StartCoroutine. The category branches yield once per
    /// category. Only Series_Cat falls through to the shared tail, which saves channels, prunes
    /// favourites and recent items, and ends the refresh.
    /// </summary>
    IEnumerator Processjson_ServerAPI(string jsonString, string type)
    {
        if (type == "Live_Stream")
        {
            // The list is cleared before parsing starts, so an exception partway through leaves it
            // partly filled.
            GameController.Instance.CurrentUserChannels.available_channels_LiveStream.Clear();
            var jsonData = JsonMapper.ToObject(jsonString);

            for (int i = 0; i < jsonData.Count; i++)
            {
                AvailableChannel availableChannel = new AvailableChannel();
                // num and tv_archive are cast directly and are expected as JSON numbers. stream_id
                // goes through int.Parse of its text, which accepts both 123 and "123".
                availableChannel.num = (int)jsonData[i]["num"];
                // A JSON null yields a null JsonData here, so each optional field falls back to
                // null or 0.
                if (jsonData[i]["name"] != null)
                {
                    availableChannel.name = jsonData[i]["name"].ToString();
                }
                else
                { availableChannel.name = null; }
                // stream_type is never read from the response and stays null.
                availableChannel.stream_type = null;
                if (jsonData[i]["stream_id"] != null)
                {
                    availableChannel.stream_id = int.Parse(jsonData[i]["stream_id"].ToString());
                }
                else
                { availableChannel.stream_id = 0; }
                if (jsonData[i]["stream_icon"] != null)
                {
                    availableChannel.stream_icon = jsonData[i]["stream_icon"].ToString();
                }
                else
                { availableChannel.stream_icon = null; }
                if (jsonData[i]["epg_channel_id"] != null)
                {
                    availableChannel.epg_channel_id = jsonData[i]["epg_channel_id"].ToString();
                }
                else
                { availableChannel.epg_channel_id = null; }
                // Contains tests the whole response text. The per-item lookup is skipped only when
                // the key appears nowhere in it; if the key appears anywhere, every item is
                // indexed by it.
                if (jsonString.Contains("added"))
                {
                    if (jsonData[i]["added"] != null)
                    { availableChannel.added = jsonData[i]["added"].ToString(); }
                    else
                    { availableChannel.added = null; }
                }
                else
                { availableChannel.added = null; }
                if (jsonData[i]["category_id"] != null)
                {
                    availableChannel.category_id = jsonData[i]["category_id"].ToString();
                }
                else
                { availableChannel.category_id = null; }
                if (jsonString.Contains("custom_sid"))
                {
                    if (jsonData[i]["custom_sid"] != null)
                    { availableChannel.custom_sid = jsonData[i]["custom_sid"].ToString(); }
                    else
                    { availableChannel.custom_sid = null; }
                }
                else
                { availableChannel.custom_sid = null; }
                if (jsonData[i]["tv_archive"] != null)
                {
                    availableChannel.tv_archive = (int)jsonData[i]["tv_archive"];
                }
                else
                { availableChannel.tv_archive = 0; }
                if (jsonData[i]["direct_source"] != null)
                {
                    availableChannel.direct_source = jsonData[i]["direct_source"].ToString();
                }
                else
                { availableChannel.direct_source = null; }

                if (jsonString.Contains("container_extension"))
                {
                    if (jsonData[i]["container_extension"] != null)
                    { availableChannel.container_extension = jsonData[i]["container_extension"].ToString(); }
                    else
                    { availableChannel.container_extension = null; }
                }
                else
                { availableChannel.container_extension = null; }
                // Every parsed item starts with the favourite flag false. Movie and series
                // favourites are put back later from CurrentFavData.
                availableChannel.isFav = false;

                GameController.Instance.CurrentUserChannels.available_channels_LiveStream.Add(availableChannel);
            }
            yield break;
        }

        //=================== Vod and Stream =====================================
        if (type == "Movie_Stream")
        {
            // Movie parsing mirrors the live branch, except that epg_channel_id and tv_archive
            // also sit behind a whole-text check. A response lacking those keys leaves them null
            // and 0.
            GameController.Instance.CurrentUserChannels.available_channele_Movie.Clear();
            var jsonData = JsonMapper.ToObject(jsonString);

            for (int i = 0; i < jsonData.Count; i++)
            {
                AvailableChannel availableChannel = new AvailableChannel();
                availableChannel.num = (int)jsonData[i]["num"];
                if (jsonData[i]["name"] != null)
                {
                    availableChannel.name = jsonData[i]["name"].ToString();
                }
                else
                { availableChannel.name = null; }
                availableChannel.stream_type = null;
                if (jsonData[i]["stream_id"] != null)
                {
                    availableChannel.stream_id = int.Parse(jsonData[i]["stream_id"].ToString());
                }
                else
                { availableChannel.stream_id = 0; }
                if (jsonData[i]["stream_icon"] != null)
                {
                    availableChannel.stream_icon = jsonData[i]["stream_icon"].ToString();
                }
                else
                { availableChannel.stream_icon = null; }
                if (jsonString.Contains("epg_channel_id"))
                {
                    if (jsonData[i]["epg_channel_id"] != null)
                    { availableChannel.epg_channel_id = jsonData[i]["epg_channel_id"].ToString(); }
                    else
                    { availableChannel.epg_channel_id = null; }
                }
                else
                { availableChannel.epg_channel_id = null; }
                if (jsonString.Contains("added"))
                {
                    if (jsonData[i]["added"] != null)
                    { availableChannel.added = jsonData[i]["added"].ToString(); }
                    else
                    { availableChannel.added = null; }
                }
                else
                { availableChannel.added = null; }
                if (jsonData[i]["category_id"] != null)
                {
                    availableChannel.category_id = jsonData[i]["category_id"].ToString();
                }
                else
                { availableChannel.category_id = null; }
                if (jsonString.Contains("custom_sid"))
                {
                    if (jsonData[i]["custom_sid"] != null)
                    { availableChannel.custom_sid = jsonData[i]["custom_sid"].ToString(); }
                    else
                    { availableChannel.custom_sid = null; }
                }
                else
                { availableChannel.custom_sid = null; }
                if (jsonString.Contains("tv_archive"))
                {
                    if (jsonData[i]["tv_archive"] != null)
                    {
                        availableChannel.tv_archive = (int)jsonData[i]["tv_archive"];
                    }
                    else
                    { availableChannel.tv_archive = 0; }
                }
                else
                { availableChannel.tv_archive = 0; }
                if (jsonData[i]["direct_source"] != null)
                {
                    availableChannel.direct_source = jsonData[i]["direct_source"].ToString();
                }
                else
                { availableChannel.direct_source = null; }
                if (jsonString.Contains("container_extension"))
                {
                    if (jsonData[i]["container_extension"] != null)
                    { availableChannel.container_extension = jsonData[i]["container_extension"].ToString(); }
                    else
                    { availableChannel.container_extension = null; }
                }
                else
                { availableChannel.container_extension = null; }
                availableChannel.isFav = false;

                GameController.Instance.CurrentUserChannels.available_channele_Movie.Add(availableChannel);
            }
            yield break;
        }



        //=================== Series and Stream =====================================
        if (type == "Series_Stream")
        {
            GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Clear();
            // Default_availableSeries is cleared here too, and after the loop it is assigned the
            // new series list.
            GameController.Instance.Default_availableSeries.Clear();
            var jsonData = JsonMapper.ToObject(jsonString);

            for (int i = 0; i < jsonData.Count; i++)
            {
                AvailableChannel_Stream availableChannel = new AvailableChannel_Stream();
                // num goes through int.Parse here, accepting numeric or quoted values, while
                // series_id is cast directly from a JSON number.
                availableChannel.num = int.Parse(jsonData[i]["num"].ToString());
                if (jsonData[i]["name"] != null)
                {
                    availableChannel.name = jsonData[i]["name"].ToString();
                }
                else
                { availableChannel.name = null; }
                availableChannel.stream_type = null;
                if (jsonData[i]["series_id"] != null)
                {
                    availableChannel.series_id = (int)jsonData[i]["series_id"];
                }
                else
                { availableChannel.series_id = 0; }
                if (jsonData[i]["cover"] != null)
                {
                    availableChannel.cover = jsonData[i]["cover"].ToString();
                }
                else
                { availableChannel.cover = null; }
                if (jsonData[i]["plot"] != null)
                {
                    availableChannel.plot = jsonData[i]["plot"].ToString();
                }
                else
                { availableChannel.plot = null; }
                if (jsonData[i]["cast"] != null)
                {
                    availableChannel.cast = jsonData[i]["cast"].ToString();
                }
                else
                { availableChannel.cast = null; }
                if (jsonData[i]["director"] != null)
                {
                    availableChannel.director = jsonData[i]["director"].ToString();
                }
                else
                { availableChannel.director = null; }
                if (jsonData[i]["genre"] != null)
                {
                    availableChannel.genre = jsonData[i]["genre"].ToString();
                }
                else
                { availableChannel.genre = null; }
                if (jsonData[i]["releaseDate"] != null)
                {
                    availableChannel.releaseDate = jsonData[i]["releaseDate"].ToString();
                }
                else
                { availableChannel.releaseDate = null; }
                if (jsonData[i]["last_modified"] != null)
                {
                    availableChannel.last_modified = jsonData[i]["last_modified"].ToString();
                }
                else
                { availableChannel.last_modified = null; }
                if (jsonData[i]["rating"] != null)
                {
                    availableChannel.rating = jsonData[i]["rating"].ToString();
                }
                else
                { availableChannel.rating = null; }
                // When the key appears anywhere in the text, every item gets a list holding at
                // most the first backdrop entry. The list is empty if the item's value is null,
                // not an array or an empty array. When the key appears nowhere, the field stays
                // null.
                if (jsonString.Contains("backdrop_path"))
                {
                    availableChannel.backdrop_path = new List<string>();
                    if ((jsonData[i]["backdrop_path"] != null) && (jsonData[i]["backdrop_path"].IsArray && jsonData[i]["backdrop_path"].Count > 0))
                    {
                        availableChannel.backdrop_path.Add(jsonData[i]["backdrop_path"][0].ToString());
                    }
                }
                else
                { availableChannel.backdrop_path = null; }
                if (jsonString.Contains("youtube_trailer"))
                {
                    if (jsonData[i]["youtube_trailer"] != null)
                    { availableChannel.youtube_trailer = jsonData[i]["youtube_trailer"].ToString(); }
                    else
                    { availableChannel.youtube_trailer = null; }
                }
                else
                { availableChannel.youtube_trailer = null; }
                if (jsonString.Contains("episode_run_time"))
                {
                    if (jsonData[i]["episode_run_time"] != null)
                    { availableChannel.episode_run_time = jsonData[i]["episode_run_time"].ToString(); }
                    else
                    { availableChannel.episode_run_time = null; }
                }
                else
                { availableChannel.episode_run_time = null; }
                // Unlike the live and movie branches, category_id is behind the whole-text check
                // here.
                if (jsonString.Contains("category_id"))
                {
                    if (jsonData[i]["category_id"] != null)
                    {
                        availableChannel.category_id = jsonData[i]["category_id"].ToString();
                    }
                    else
                    { availableChannel.category_id = null; }
                }
                else
                { availableChannel.category_id = null; }
                GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Add(availableChannel);
            }
            GameController.Instance.Default_availableSeries = GameController.Instance.CurrentUserChannels.available_channels_SeriesStream;
            yield break;
        }

        //=================== Live Categories =====================================
        if (type == "Live_Cat")
        {
            // The quoted form, category_id followed directly by a colon and a quote with no space,
            // means ids arrive as strings and map straight onto Categories. Otherwise ids are
            // numbers and go through TempLive, for example 7 becomes "7".
            if (jsonString.Contains("category_id\":\""))
            {
                GameController.Instance.CurrentUserChannels.categories_LiveStream = JsonMapper.ToObject<List<Categories>>(jsonString);
            }
            else
            {
                GameController.Instance.CurrentUserChannels.categories_LiveStream.Clear();
                List<TempLive> tempList = JsonMapper.ToObject<List<TempLive>>(jsonString);
                for (int i = 0; i < tempList.Count; i++)
                {
                    Categories cate = new Categories();
                    cate.category_id = tempList[i].category_id.ToString();
                    cate.category_name = tempList[i].category_name;
                    cate.parent_id = tempList[i].parent_id;
                    GameController.Instance.CurrentUserChannels.categories_LiveStream.Add(cate);
                }
            }
            // A FAV category is inserted at index 0 and an UNCATEGORIES category with a null id is
            // appended, so n server categories end up as n + 2 entries.
            Categories favCategory = new Categories("FAV","FAVOURITES",0);
            GameController.Instance.CurrentUserChannels.categories_LiveStream.Insert(0, favCategory);
            GameController.Instance.CurrentUserChannels.categories_LiveStream.Add(new Categories(null, "UNCATEGORIES", 0));
            // Every category, including the two added ones, receives the full live list through
            // Init. The yield after each one spreads the work over frames, one category per frame.
            for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_LiveStream.Count; i++)
            {
                if (i < GameController.Instance.CurrentUserChannels.categories_LiveStream.Count - 1)
                {
                    GameController.Instance.CurrentUserChannels.categories_LiveStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_LiveStream);
                }
                else
                {
                    GameController.Instance.CurrentUserChannels.categories_LiveStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_LiveStream);
                }
                yield return true;
            }
            GameController.Instance.Default_categories_LiveStream = GameController.Instance.CurrentUserChannels.categories_LiveStream;
            yield break;
        }


        //=================== Vod Categories =====================================
        if (type == "Movie_Cat")
        {
            if (jsonString.Contains("category_id\":\""))
            {
                GameController.Instance.CurrentUserChannels.categories_Movie = JsonMapper.ToObject<List<Categories>>(jsonString);
            }
            else
            {
                GameController.Instance.CurrentUserChannels.categories_Movie.Clear();
                List<TempMovSer> tempList = JsonMapper.ToObject<List<TempMovSer>>(jsonString);
                for (int i = 0; i < tempList.Count; i++)
                {
                    Categories cate = new Categories();
                    cate.category_id = tempList[i].category_id.ToString();
                    cate.category_name = tempList[i].category_name;
                    cate.parent_id = tempList[i].parent_id;
                    GameController.Instance.CurrentUserChannels.categories_Movie.Add(cate);
                }
            }
            // Index 0 has to stay the favourites category, because the shared tail appends saved
            // favourite movies to categories_Movie[0].
            Categories favCategory = new Categories("FAV", "FAVOURITES", 0);
            GameController.Instance.CurrentUserChannels.categories_Movie.Insert(0, favCategory);
            GameController.Instance.CurrentUserChannels.categories_Movie.Add(new Categories(null, "UNCATEGORIES", 0));
            for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_Movie.Count; i++)
            {
                if (i < GameController.Instance.CurrentUserChannels.categories_Movie.Count - 1)
                {
                    GameController.Instance.CurrentUserChannels.categories_Movie[i].Init(GameController.Instance.CurrentUserChannels.available_channele_Movie);
                }
                else
                {
                    GameController.Instance.CurrentUserChannels.categories_Movie[i].Init(GameController.Instance.CurrentUserChannels.available_channele_Movie);
                }
                GameController.Instance.CurrentUserChannels.categories_Movie[i].Init(GameController.Instance.CurrentUserChannels.available_channele_Movie);

                yield return true;
            }

            GameController.Instance.Default_AvailableMovCat = GameController.Instance.CurrentUserChannels.categories_Movie;
            yield break;
        }



        //=================== Series Categories =====================================
        if (type == "Series_Cat")
        {
            // Same id-format test as for live and movie categories; TempMovSer handles numeric ids
            // for both movies and series.
            if (jsonString.Contains("category_id\":\""))
            {
                GameController.Instance.CurrentUserChannels.categories_SeriesStream = JsonMapper.ToObject<List<Categories>>(jsonString);
            }
            else
            {
                GameController.Instance.CurrentUserChannels.categories_SeriesStream.Clear();
                List<TempMovSer> tempList = JsonMapper.ToObject<List<TempMovSer>>(jsonString);

                for (int i = 0; i < tempList.Count; i++)
                {
                    Categories cate = new Categories();
                    cate.category_id = tempList[i].category_id.ToString();
                    cate.category_name = tempList[i].category_name;
                    cate.parent_id = tempList[i].parent_id;
                    GameController.Instance.CurrentUserChannels.categories_SeriesStream.Add(cate);
                }
            }
            Categories favCategory = new Categories("FAV", "FAVOURITES",0);
            GameController.Instance.CurrentUserChannels.categories_SeriesStream.Insert(0,favCategory);
            GameController.Instance.CurrentUserChannels.categories_SeriesStream.Add(new Categories(null, "UNCATEGORIES", 0));
            for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_SeriesStream.Count; i++)
            {
                if (i < GameController.Instance.CurrentUserChannels.categories_SeriesStream.Count - 1)
                {
                    GameController.Instance.CurrentUserChannels.categories_SeriesStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_SeriesStream);
                }
                else
                {
                    GameController.Instance.CurrentUserChannels.categories_SeriesStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_SeriesStream);
                }
                GameController.Instance.CurrentUserChannels.categories_SeriesStream[i].Init(GameController.Instance.CurrentUserChannels.available_channels_SeriesStream);

                yield return true;
            }

            // Series_Cat does not end with yield break, so after its last category it continues
            // into the save and completion steps below.
            GameController.Instance.Default_AvailableSeriesCat = GameController.Instance.CurrentUserChannels.categories_SeriesStream;
        }
        yield return new WaitForSeconds(5f);
        // Channel data is stored under the same username-plus-url key as the user record,
        // replacing any earlier entry for that key.
        Dictionary<string, ServerAPIDATA> info = DataHandler.GetChannelInfo();
        if (info.ContainsKey(GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url))
        {
            info[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] = GameController.Instance.CurrentUserChannels;
        }
        else
        {
            info.Add(GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url, GameController.Instance.CurrentUserChannels);
        }

        #region Check If previously fav channel not available now remove fom fav card data
        // Saved favourite movies whose stream_id still exists are re-added to the FAV category at
        // index 0, and missing ones are removed. The i-- keeps the next item from being skipped:
        // in [A, B, C] with B gone, removing B at i = 1 moves C to index 1, which the loop checks
        // next.
        for (int i = 0; i < GameController.Instance.CurrentFavData.FavMovies.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channele_Movie.Find(x => x.stream_id == GameController.Instance.CurrentFavData.FavMovies[i].stream_id) != null)
            {
                GameController.Instance.CurrentUserChannels.categories_Movie[0].availableChannel.Add(GameController.Instance.CurrentFavData.FavMovies[i]);
            }
            else
            {
                GameController.Instance.CurrentFavData.FavMovies.Remove(GameController.Instance.CurrentFavData.FavMovies[i]);
                i--;
            }
        }
        // Series favourites are matched by series_id and pruned the same way, filling
        // categories_SeriesStream[0].
        for (int i = 0; i < GameController.Instance.CurrentFavData.FavSeries.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Find(x => x.series_id == GameController.Instance.CurrentFavData.FavSeries[i].series_id) != null)
            {
                GameController.Instance.CurrentUserChannels.categories_SeriesStream[0].availableChannel_Stream.Add(GameController.Instance.CurrentFavData.FavSeries[i]);
            }
            else
            {
                GameController.Instance.CurrentFavData.FavSeries.Remove(GameController.Instance.CurrentFavData.FavSeries[i]);
                i--;
            }
        }
        #endregion

        #region Check If previously Recent play Movie not available now remove from RecentPlayData
        // Recently watched movies are kept only while their MovieStreamid still matches a movie's
        // stream_id. Nothing is added to a category here.
        for (int i = 0; i < GameController.Instance.CurrentFavData.RecentWatchMovies.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channele_Movie.Find(x => x.stream_id == GameController.Instance.CurrentFavData.RecentWatchMovies[i].MovieStreamid) == null)
            {
                GameController.Instance.CurrentFavData.RecentWatchMovies.Remove(GameController.Instance.CurrentFavData.RecentWatchMovies[i]);
                i--;
            }
        }
        #endregion
        #region Check If previously Recent play Episode's series not available now remove from RecentPlayData
        // Recently watched episodes are kept only while their Seriesid still names a series in the
        // new list.
        for (int i = 0; i < GameController.Instance.CurrentFavData.RecentWatchEpisode.Count; i++)
        {
            if (GameController.Instance.CurrentUserChannels.available_channels_SeriesStream.Find(x => x.series_id == GameController.Instance.CurrentFavData.RecentWatchEpisode[i].Seriesid) == null)
            {
                GameController.Instance.CurrentFavData.RecentWatchEpisode.Remove(GameController.Instance.CurrentFavData.RecentWatchEpisode[i]);
                i--;
            }
        }
        #endregion
        // Both stores are written only after pruning, so the saved favourites match the new lists.
        // The favourites entry is set through the indexer, which adds or replaces.
        DataHandler.SaveUsers_ChannelInfo(info);
        Dictionary<string, FAVDATA> favinfo = DataHandler.GetFavInfo();
        favinfo[GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url] = GameController.Instance.CurrentFavData;
        DataHandler.SaveFav(favinfo);
        // After a one-second pause the dialog closes and the stamp is set to now, so auto update
        // waits another day. IsUpdationCompleted then goes back to true.
        yield return new WaitForSeconds(1f);
        UpdateDialog.Hide();
        ToastManager.Show(GetComponent<Language>().RefreshSuccessToastPopup, 2, Color.white, Color.black, 36, null);
        PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.ToString());
        GameController.Instance.IsUpdationCompleted = true;
    }
    #endregion //================================================================GetUserChannels Request====================================================

    #region Movie info

    //========================Movie Info=====================================================================

    public IEnumerator Movie_Info(string streamId)
    {
        // Requests details for one movie id, with the action appended to loginApi and the
        // credentials. The caller must start this coroutine itself, and CurrentUserData must
        // already hold the active user.
        string baseurl = CreateURL();
        string url = baseurl + "/" + loginApi + "username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "&action=get_vod_info&vod_id=" + streamId;

        using (UnityWebRequest www6 = UnityWebRequest.Get(url))
        {
            yield return www6.SendWebRequest();

            // On failure the progress bar is hidden and the error is shown, and currentMovieInfo
            // keeps its previous value.
            if (www6.isNetworkError || www6.isHttpError)
            {
                GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                ToastManager.Show(www6.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www6.error);
            }
            else
            {
                Processjson_MovieInfo(www6.downloadHandler.text);
            }
        }
    }


    /// <summary>
    /// JsonUtility fills only the Movie_INFO fields that match its serialisable members.
    /// GameController is then notified and the progress bar is hidden.
    /// </summary>
    void Processjson_MovieInfo(string jsonString)
    {
        GameController.Instance.currentMovieInfo = JsonUtility.FromJson<Movie_INFO>(jsonString);
        GameController.Instance.Call_MovieInfoGetSuccessfully();
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);

    }
    #endregion

    #region Series Episode
    public void CallSeriesInfo(string seriesID)
    {
        // Both lists are cleared before the request, so stale episodes are gone even if the
        // request fails.
        GameController.Instance.CurrentUserChannels.available_episodes.Clear();
        GameController.Instance.CurrentUserChannels.categories_Seasons.Clear();
        StartCoroutine(GetEpisode(seriesID));
    }
    //=================================Series Episode================================================================================
    public IEnumerator GetEpisode(string seriesID)
    {
        // Series_EpisodeAPI follows the credentials and the series id comes last, so that field's
        // value ends where the id belongs.
        string baseurl = CreateURL();
        string url = baseurl + "/" + loginApi + "username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + Series_EpisodeAPI + seriesID;

        using (UnityWebRequest www6 = UnityWebRequest.Get(url))
        {
            yield return www6.SendWebRequest();

            if (www6.isNetworkError || www6.isHttpError)
            {
                GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
                ToastManager.Show(www6.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www6.error);
            }
            else
            {
                Processjson_SeriesEpisode(www6.downloadHandler.text);
            }
        }
        // The coroutine only ends ten seconds after the response is handled, which delays anything
        // that yields on it.
        yield return new WaitForSeconds(10f);
    }


    /// <summary>
    /// Builds episodes and season categories from the "episodes" member, whose entries are read by
    /// position; each entry is a group of episodes and adds one season category. A response without
    /// that member leaves both lists empty.
    /// </summary>
    void Processjson_SeriesEpisode(string jsonString)
    {
        GameController.Instance.CurrentUserChannels.available_episodes.Clear();
        GameController.Instance.CurrentUserChannels.categories_Seasons.Clear();
        var jsonData = JsonMapper.ToObject(jsonString);

        if (jsonData.Keys.Contains("episodes"))
        {
            for (int i = 0; i < jsonData["episodes"].Count; i++)
            {
                // The array has one slot per group, and slot i ends up holding the last episode of
                // group i. That episode's season number names the season category, for example
                // season 2 gives id "2" and name "SEASON 2".
                Episode[] episode = new Episode[jsonData["episodes"].Count];
                for (int j = 0; j < jsonData["episodes"][i].Count; j++)
                {
                    Episode availableChannel = new Episode();
                    // As in the stream parser, Contains checks the whole response text, not the
                    // current episode.
                    if (jsonString.Contains("id"))
                    {
                        if (jsonData["episodes"][i][j]["id"] != null)
                        {
                            availableChannel.id = jsonData["episodes"][i][j]["id"].ToString();
                        }
                        else
                            availableChannel.id = null;
                    }
                    else
                        availableChannel.id = null;
                    if (jsonString.Contains("episode_num"))
                    {
                        if (jsonData["episodes"][i][j]["episode_num"] != null)
                        { availableChannel.episode_num = (int)(jsonData["episodes"][i][j]["episode_num"]); }
                        else
                            availableChannel.episode_num = 0;
                    }
                    else
                        availableChannel.episode_num = 0;
                    if (jsonString.Contains("title"))
                    {
                        if (jsonData["episodes"][i][j]["title"] != null)
                        { availableChannel.title = jsonData["episodes"][i][j]["title"].ToString(); }
                        else
                            availableChannel.title = null;
                    }
                    else
                        availableChannel.title = null;
                    if (jsonString.Contains("container_extension"))
                    {
                        if (jsonData["episodes"][i][j]["container_extension"] != null)
                        {
                            availableChannel.container_extension = jsonData["episodes"][i][j]["container_extension"].ToString();
                        }
                        else
                            availableChannel.container_extension = null;
                    }
                    else
                        availableChannel.container_extension = null;
                    if (jsonString.Contains("custom_sid"))
                    {
                        if (jsonData["episodes"][i][j]["custom_sid"] != null)
                        { availableChannel.custom_sid = jsonData["episodes"][i][j]["custom_sid"].ToString(); }
                        else
                            availableChannel.custom_sid = null;
                    }
                    else
                        availableChannel.custom_sid = null;
                    // added is parsed with int.Parse only when it is present and non-empty. Null
                    // or empty text gives 0, and a non-numeric value throws.
                    if (jsonData["episodes"][i][j]["added"] != null && !string.IsNullOrEmpty(jsonData["episodes"][i][j]["added"].ToString()))
                    {
                        if (jsonData["episodes"][i][j]["added"] != null)
                        {
                            availableChannel.added = int.Parse(jsonData["episodes"][i][j]["added"].ToString());
                        }
                        else
                            availableChannel.added = 0;
                    }
                    else
                        availableChannel.added = 0;
                    if (jsonString.Contains("season"))
                    {
                        if (jsonData["episodes"][i][j]["season"] != null)
                        { availableChannel.season = (int)jsonData["episodes"][i][j]["season"]; }
                        else
                            availableChannel.season = 0;
                    }
                    else
                        availableChannel.season = 0;
                    if (jsonString.Contains("direct_source"))
                    {
                        if (jsonData["episodes"][i][j]["direct_source"] != null)
                        { availableChannel.direct_source = jsonData["episodes"][i][j]["direct_source"].ToString(); }
                        else
                            availableChannel.direct_source = null;
                    }
                    else
                        availableChannel.direct_source = null;
                    episode[i] = availableChannel;
                    GameController.Instance.CurrentUserChannels.available_episodes.Add(availableChannel);
                }
                GameController.Instance.CurrentUserChannels.categories_Seasons.Add(new Categories(episode[i].season.ToString(),"SEASON " + episode[i].season.ToString(),0));
            }
        }
        // Each season category receives the full episode list through Init.
        for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_Seasons.Count; i++)
        {
            if (i < GameController.Instance.CurrentUserChannels.categories_Seasons.Count - 1)
            {
                GameController.Instance.CurrentUserChannels.categories_Seasons[i].Init(GameController.Instance.CurrentUserChannels.available_episodes);
            }
            else
            {
                GameController.Instance.CurrentUserChannels.categories_Seasons[i].Init(GameController.Instance.CurrentUserChannels.available_episodes);
            }
            GameController.Instance.CurrentUserChannels.categories_Seasons[i].Init(GameController.Instance.CurrentUserChannels.available_episodes);
        }
        GameController.Instance.Default_AvailableSeasonCat = GameController.Instance.CurrentUserChannels.categories_Seasons;
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(false);
        // With blnShowSeriesInfo set and at least one episode, the episode list panel opens. With
        // it clear, GameController is told the series info is ready. With it set but no episodes,
        // only the progress bar is hidden.
        if (GameController.Instance.blnShowSeriesInfo && GameController.Instance.CurrentUserChannels.available_episodes.Count > 0)
        {
            GameController.Instance.ScreenHandlerInstance.OpenCatergotyListPanel("Episode");
        }
        else
        if (!GameController.Instance.blnShowSeriesInfo)
        {
            GameController.Instance.Call_SeriesInfoGetSuccessfully();
        }
    }
    #endregion

    #region Extra Code


    /// <summary>
    /// Returns the link stored by the latest login handled here, which is used right after login to
    /// start the channel download.
    /// </summary>
    string CreateClientUrl()
    {
        return logininfo.server_info.serverurl;
    }

    // Method for create URL
    string CreateURL()
    {
        // Reads the active user from GameController rather than logininfo, so requests after login
        // follow whichever user is current.
        return GameController.Instance.CurrentUserData.server_info.serverurl;
    }

    void FindNonCategoryChannel(List<AvailableChannel> channels)
    {
        List<AvailableChannel> availableChannels = channels;
        for (int i = 0; i < GameController.Instance.CurrentUserChannels.categories_LiveStream.Count; i++)
        {
            for (int j = 0; j < availableChannels.Count; j++)
            {
                availableChannels.RemoveAt(j);
            }
        }
        GameController.Instance.CurrentUserChannels.categories_LiveStream.Add(new Categories(null, "UNCATEGORIES", 0));
        GameController.Instance.CurrentUserChannels.categories_LiveStream[GameController.Instance.CurrentUserChannels.categories_LiveStream.Count - 1].Init(availableChannels);
    }
    #endregion
    #region EPG

    /// <summary>
    /// Opens the dashboard, then either schedules a channel refresh or loads the guide. With auto
    /// update on, a refresh runs once at least one whole day has passed since ChannelAutoUpdate.
    /// For example, 25 hours gives Days 1 and a refresh, while 23 hours gives 0 and the guide
    /// loads. With auto update off, the guide always loads.
    /// </summary>
    public void InstallEPG()
    {
        GameController.Instance.ScreenHandlerInstance.ShowDashBoard();
        // GetInt returns 0 when the key is missing, so auto update counts as on by default.
        // DateTime.Parse then needs ChannelAutoUpdate to hold a parseable time written with the
        // current culture, as login and refreshes store.
        if (PlayerPrefs.GetInt("PlayerChannelAutoUpdate") == 0)
        {
            //Auto Update On Check If Day Passed Or Not
            if ((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("ChannelAutoUpdate"))).Days >= 1)
            {
                GameController.Instance.ScreenHandlerInstance.CheckUpdation(true, true);
            }
            else
            {
                StartCoroutine(Epg());
            }
        }
        else
        {
            StartCoroutine(Epg());
        }
    }
    //=================================================================EPG API======================================================================================    
    public IEnumerator Epg()
    {
        // The dialog is kept so that Process_Epg or the error branch can close it.
        // DeleteEpgBinFile runs before the download starts, even if the download later fails.
        EpgLoaderDialog = DialogManager.ShowProgressLinear(GetComponent<Language>().EpgLoader, GetComponent<Language>().EpgPopupHeader, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false);
        GameController.Instance.DeleteEpgBinFile();
        string baseurl = CreateURL();
        string url_EPG = baseurl + "/" + EPG_Api + "username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password);

        using (UnityWebRequest www6 = UnityWebRequest.Get(url_EPG))
        {
            yield return www6.SendWebRequest();

            if (www6.isNetworkError || www6.isHttpError)
            {
                EpgLoaderDialog.Hide();
                ToastManager.Show(www6.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www6.error);
            }
            else
            {
                Process_Epg(www6.downloadHandler.text);
            }
        }
    }


    /// <summary>
    /// Turns guide XML with a tv root and programme children into programme entries on
    /// CurrentEPGData, stores them under the user's key, updates the refresh stamp and reports the
    /// count. Any exception is reported instead.
    /// </summary>
    void Process_Epg(string xmlString)
    {
        try
        {
            if (GameController.Instance.CurrentEPGData != null)
            {
                GameController.Instance.CurrentEPGData.epgProgramme.Clear();
            }
            // Text without any closing programme tag skips parsing, and an empty programme list is
            // still saved and reported.
            if (xmlString.Contains("</programme>"))
            {
                // Everything from the last </programme> onward is cut and replaced by a closing
                // programme and tv tag, so any trailing partial element is dropped. For example,
                // "...</programme><programme start=" ends up as "...</programme></tv>".
                xmlString = xmlString.Remove(xmlString.LastIndexOf("</programme>")) + "</programme></tv>";
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the document from fetching external DTDs or entities
                // while it loads.
                doc.XmlResolver = null;
                doc.LoadXml(xmlString);
                // Only programme elements directly under a tv root are selected.
                XmlNodeList programmeNodeList = doc.SelectNodes("tv/programme");


                for (int i = 0; i < programmeNodeList.Count; i++)
                {
                    programme prog = new programme();
                    // channel, start and stop are read as attributes and title as a child element,
                    // so a programme lacking any of them throws and is reported by the catch
                    // below. desc is optional and may be null.
                    prog.channel = programmeNodeList[i].SelectSingleNode("@channel").Value;
                    prog.start = programmeNodeList[i].SelectSingleNode("@start").Value;
                    prog.stop = programmeNodeList[i].SelectSingleNode("@stop").Value;
                    prog.title = programmeNodeList[i].SelectSingleNode("title").InnerText;
                    prog.desc = programmeNodeList[i].SelectSingleNode("desc")?.InnerText;
                    GameController.Instance.CurrentEPGData.epgProgramme.Add(prog);
                }
            }
            // Guide data is filed under the same username-plus-url key as the user's other data.
            Dictionary<string, EPGDATA> epginfo = DataHandler.GetEpgInfo();
            epginfo.Add(GameController.Instance.CurrentUserData.user_info.username + GameController.Instance.CurrentUserData.server_info.url, GameController.Instance.CurrentEPGData);
            DataHandler.SaveEPG(epginfo);
            Debug.Log(GameController.Instance.CurrentEPGData.epgProgramme.Count);
            // A successful guide load also resets the auto-update stamp to now.
            PlayerPrefs.SetString("ChannelAutoUpdate", System.DateTime.Now.ToString());
            EpgLoaderDialog.Hide();
            ToastManager.Show(GetComponent<Language>().EpgSuccessToast + " - " + GameController.Instance.CurrentEPGData.epgProgramme.Count, 2, Color.white, Color.black, 36, null);
        }
        catch (Exception ex)
        {
            // Any exception during parsing or saving is shown with a hint to delete the cache, and
            // the dialog is closed.
            ToastManager.Show(ex.Message + " Please delete cache and try again!", 2, Color.white, Color.black, 36, null);
            EpgLoaderDialog.Hide();
        }
    }
    #endregion
    #region Catchup

    public void InstallCatchup(int streamid, string name)
    {
        // The progress bar shown here is hidden by the error branch below; on success this class
        // leaves it visible.
        GetComponent<UIController>().ProgressBar.SetActive(true);
        StartCoroutine(Catchup(streamid, name));
    }
    public IEnumerator Catchup(int streamid, string name)
    {
        string baseurl = CreateURL();
        // Unlike the other requests, the path is written literally rather than taken from a
        // serialized field, followed by the action and the stream id.
        string url_Catchup = baseurl + "/" + "player_api.php?username=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "&password=" + Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "&action=get_simple_data_table&stream_id=" + streamid.ToString();
        using (WWW www = new WWW(url_Catchup))
        {
            yield return www;
            // On success the raw table text, the stream id and the name go to the screen handler's
            // coroutine.
            if (string.IsNullOrEmpty(www.error))
            {
                StartCoroutine(GameController.Instance.ScreenHandlerInstance.CreateCatchupDateList(www.text, streamid, name));
            }
            else
            {
                ToastManager.Show(www.error, 2, Color.white, Color.black, 36, null);
                Debug.Log(www.error);
                GetComponent<UIController>().ProgressBar.SetActive(false);
            }
        }
    }
    #endregion
}
