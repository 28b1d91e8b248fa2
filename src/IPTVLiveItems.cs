/*
 * Fills one recycled row of the live-channel grid with up to five channels from
 * IPTVInfinityLive.TLive, and starts playback when a tile is pressed. Reload shows or hides each
 * tile and starts an icon coroutine that reads a PNG cached under persistentDataPath or downloads
 * the icon with WWW and then caches it. A play button passes its tile offset to SetVid. SetVid
 * makes that channel GameController's current channel, then either plays it full screen or fills
 * the multi-screen slots. Which slots are filled depends on intMultiScreen and the channel indexes
 * saved in PlayerPrefs under MSPath1 to MSPath4. Every stream address comes from
 * CreateLiveVideoURL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OneP.InfinityScrollView;
using UnityEngine.UI;
using OneP.Samples;
using QualaRen;
using DoozyUI;
using System.IO;

#pragma warning disable 108,114

    /// <summary>
    /// One row of the live grid: tile k (0 to 4) of row Index shows TLive[Index * 5 + k].
    /// </summary>
    public class IPTVLiveItems : InfinityBaseItem
    {
        /// <summary>
        /// Placeholder icon, shown while an icon loads, when a channel has no icon, and when a
        /// download fails.
        /// </summary>
        public Sprite spriteDefault;

        /// <summary>
        /// Each tile has a root object that is switched on or off, a name label and an icon image;
        /// the five tile groups are handled the same way.
        /// </summary>
        public GameObject item1;
        public Text text1;
        public Image avatar1;

        public GameObject item2;
        public Text text2;
        public Image avatar2;

        public GameObject item3;
        public Text text3;
        public Image avatar3;

        public GameObject item4;
        public Text text4;
        public Image avatar4;

        public GameObject item5;
        public Text text5;
        public Image avatar5;

        /// <summary>
        /// Copy of IPTVInfinityLive's total item count, refreshed on every Reload and used to
        /// decide which tiles exist.
        /// </summary>
        int total;
        /// <summary>
        /// Called when the scroll view binds this row to row index _index. A tile is shown only if
        /// its flat index is below total and TLive is non-empty. For example, with total 12, row 2
        /// covers indices 10 to 14, so tiles 1 and 2 are shown and tiles 3 to 5 are hidden.
        /// </summary>
        public override void Reload(InfinityScrollView _infinity, int _index)
        {
            base.Reload(_infinity, _index);

            // Pending icon loads from the row's previous index are stopped first, so a late
            // download cannot paint an old channel's icon onto a recycled tile.
            StopAllCoroutines();
            total = SingletonMono<IPTVInfinityLive>.Instance.GetTotalItem();

            // The first tile's flat index is _index * 5, and its name is upper-cased for display.
            if (_index * 5 < total && SingletonMono<IPTVInfinityLive>.Instance.TLive.Count > 0)
            {
            text1.text = SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5].name.ToUpper();
            if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5].stream_icon))
            {
                // The coroutine sets the placeholder first and replaces it once the cached or
                // downloaded image is ready.
                StartCoroutine(GetSprite_ChannelIcon(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5].stream_icon, avatar1));
            }
            else
            {
                avatar1.sprite = spriteDefault;                
            }
            item1.SetActive(true);
            }
            else
            {
                item1.SetActive(false);
            }

            // The same test with offset 1; the blocks for offsets 2, 3 and 4 below follow the same
            // pattern.
            if (_index * 5 + 1 < total && SingletonMono<IPTVInfinityLive>.Instance.TLive.Count > 0)
            {
                text2.text = SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 1].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 1].stream_icon))
                {
                    StartCoroutine(GetSprite_ChannelIcon(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 1].stream_icon, avatar2));
                }
                else
                {
                    avatar2.sprite = spriteDefault;
                }
                item2.SetActive(true);
            }
            else
            {
                item2.SetActive(false);
            }

            if (_index * 5 + 2 < total && SingletonMono<IPTVInfinityLive>.Instance.TLive.Count > 0)
            {
                text3.text = SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 2].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 2].stream_icon))
                {
                    StartCoroutine(GetSprite_ChannelIcon(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 2].stream_icon, avatar3));
                }
                else
                {
                    avatar3.sprite = spriteDefault;
                }
                item3.SetActive(true);
            }
            else
            {
                item3.SetActive(false);
            }

            if (_index * 5 + 3 < total && SingletonMono<IPTVInfinityLive>.Instance.TLive.Count > 0)
            {
                text4.text = SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 3].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 3].stream_icon))
                {
                    StartCoroutine(GetSprite_ChannelIcon(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 3].stream_icon, avatar4));
                }
                else
                {
                    avatar4.sprite = spriteDefault;
                }
                item4.SetActive(true);
            }
            else
            {
                item4.SetActive(false);
            }

            if (_index * 5 + 4 < total && SingletonMono<IPTVInfinityLive>.Instance.TLive.Count > 0)
            {
                text5.text = SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 4].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 4].stream_icon))
                {
                    StartCoroutine(GetSprite_ChannelIcon(SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + 4].stream_icon, avatar5));
                }
                else
                {
                    avatar5.sprite = spriteDefault;
                }
                item5.SetActive(true);
            }
            else
            {
                item5.SetActive(false);
            }
        }

        /// <summary>
        /// Loads an icon into channelimg. If a cached PNG exists for the URL, it is read from disk
        /// in the same frame. Otherwise the URL is fetched with WWW, shown, and handed to
        /// SaveImageInResources so the next load finds it on disk.
        /// </summary>
        IEnumerator GetSprite_ChannelIcon(string url, Image channelimg)
        {
            channelimg.sprite = spriteDefault;
            if (!GetImagesFromResources(url))
            {
                WWW www = new WWW(url);
                yield return www;
                // A failed request or an empty response body leaves the default sprite in place and
                // nothing is cached.
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    // The rect spans the whole downloaded texture, and the pivot (0,0) is the
                    // sprite's bottom-left corner.
                    channelimg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                    channelimg.gameObject.SetActive(true);
                    StartCoroutine(SaveImageInResources(www.texture, url));
                    yield return new WaitForSeconds(0);
                }
                www.Dispose();
                www = null;
            }
            else
            {
                // Rebuilds the same file name that ResolvePath produces, so this branch reads the
                // exact file that GetImagesFromResources found; a change to one set of character
                // removals must be made in both places.
                string fileNameToSearch = url.Replace("/", "");
                fileNameToSearch = fileNameToSearch.Replace(".", "");
                fileNameToSearch = fileNameToSearch.Replace(":", "");
                fileNameToSearch = fileNameToSearch.Replace("=", "");
                fileNameToSearch = fileNameToSearch.Replace("?", "");
                fileNameToSearch = fileNameToSearch + ".png";

                byte[] pngBytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + fileNameToSearch);
                // The 50x50 size is only a starting size; LoadImage resizes the texture to the
                // PNG's own dimensions.
                Texture2D tex = new Texture2D(50, 50);
                tex.LoadImage(pngBytes);
                tex.Apply();

                channelimg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                channelimg.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reports whether a cache file for this URL already exists under persistentDataPath; the
        /// URL is mapped to a file name by ResolvePath.
        /// </summary>
        bool GetImagesFromResources(string fileName)
        {
            if (!File.Exists(ResolvePath(fileName)))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Encodes the downloaded texture to PNG and writes it under the URL's cache name. The
        /// write happens only when no file exists yet, so an existing cache file is never
        /// rewritten.
        /// </summary>
        IEnumerator SaveImageInResources(Texture2D tex, string fileName)
        {
            byte[] bytes = tex.EncodeToPNG();
            if (!File.Exists(ResolvePath(fileName)))
            {
                FileStream dest = File.Open(ResolvePath(fileName), FileMode.OpenOrCreate);

                BinaryWriter writer = new BinaryWriter(dest);

                writer.Write(bytes);
                writer.Close();
                dest.Close();
                yield return new WaitForEndOfFrame();
            }
        }

        string ResolvePath(string fileName)
        {
            fileName = fileName.Replace("/", "");
            fileName = fileName.Replace(".", "");
            fileName = fileName.Replace(":", "");
            fileName = fileName.Replace("=", "");
            fileName = fileName.Replace("?", "");
            return Application.persistentDataPath + "/" + fileName + ".png";
        }

    /// <summary>
    /// Button handlers for the five tiles; each one passes its tile offset (0 to 4) to SetVid.
    /// </summary>
    public void OnPlayButtonClick1()
    {
        StartCoroutine(SetVid(0));
    }

    public void OnPlayButtonClick2()
    {
        StartCoroutine(SetVid(1));
    }

    public void OnPlayButtonClick3()
    {
        StartCoroutine(SetVid(2));
    }

    public void OnPlayButtonClick4()
    {
        StartCoroutine(SetVid(3));
    }
    public void OnPlayButtonClick5()
    {
        StartCoroutine(SetVid(4));
    }

    /// <summary>
    /// Plays the channel on the pressed tile. TLive[Index * 5 + itemNo] becomes GameController's
    /// current channel, and channelIndex is set to its position in the current category's channel
    /// list, which is -1 when the channel is absent, as List.IndexOf returns. With intMultiScreen 0
    /// the channel plays full screen; otherwise the multi-screen panel opens and slots are started.
    /// </summary>
    IEnumerator SetVid(int itemNo)
    {
        AvailableChannel item = SingletonMono<IPTVInfinityLive>.Instance.TLive[Index * 5 + itemNo];

        GameController.Instance.currentAvailableChannel = item;
        GameController.Instance.channelIndex = GameController.Instance.CurrentCategories.availableChannel.IndexOf(item);
        if (GameController.Instance.intMultiScreen == 0)
        {
            // ScreenNo 0 records that the full-screen player is the active one.
            PlayerPrefs.SetInt("ScreenNo", 0);
            GameController.Instance.UIControllerInstance.PlayToFullScreenToggle(true);
            GameController.Instance.umpPlayerObj_Live.SetActive(true);
            GameController.Instance.UIControllerInstance.PlayerProgressBar.SetActive(true);
            GameController.Instance.UIControllerInstance.PlayerErrorText.SetActive(false);
            GameController.Instance.UIControllerInstance.OnPlayerMovieName.text = item.name;
            // In the default format, the "live" api produces a URL with no api segment (see
            // CreateLiveVideoURL).
            GameController.Instance.UMP_Live.Path = CreateLiveVideoURL(item.stream_id.ToString(), "live");
            GameController.Instance.UMP_Live.Play();
            GameController.Instance.GetComponent<VideoPanelChannel>().StartEpgProcess(item);
            GameController.Instance.UMP_Live.intCounter = 0;
            // Full screen plays this channel alone; the split-screen slots below stay as they are.
            yield break;
        }
        else
        {
            // The category list is hidden and the multi-screen panel is shown before any slot
            // starts playing.
            GameController.Instance.ScreenHandlerInstance.CatergoryListPanel.SetActive(false);
            GameController.Instance.MultiScreenPanel.SetActive(true);
        }
        // Slot 1 is started when it is the selected slot or already holds a saved channel. An
        // empty MSPath1 means the slot is free, so the chosen channel takes it and its index in
        // available_channels_LiveStream is saved. Otherwise the saved index is parsed and that
        // channel is replayed. So choosing a channel for slot 3 also restarts slots 1 and 2 if
        // they hold saved channels.
        if (GameController.Instance.intMultiScreen == 1 || !string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath1")))
        {
            // Each slot block overwrites ScreenNo, so it ends as the highest slot started in this
            // call, while strScreenNo gains one digit for every slot started.
            PlayerPrefs.SetInt("ScreenNo", 1);
            GameController.Instance.strScreenNo += "1";
            AvailableChannel channelInfo1;
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath1")))
            {
                channelInfo1 = item;
                PlayerPrefs.SetString("MSPath1", GameController.Instance.CurrentUserChannels.available_channels_LiveStream.IndexOf(item).ToString());
            }
            else
            {
                channelInfo1 = GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath1"))];
            }
            GameController.Instance.MSProgressBar1.SetActive(true);
            GameController.Instance.MSErrorText1.SetActive(false);
            GameController.Instance.MSChannelName1.text = channelInfo1.name;
            GameController.Instance.UMP_MultiScreen1.Path = CreateLiveVideoURL(channelInfo1.stream_id.ToString(), "live");
            GameController.Instance.UMP_MultiScreen1.Play();
            GameController.Instance.GetComponent<VideoPanelChannel>().StartEpgProcess(channelInfo1);
            GameController.Instance.UMP_MultiScreen1.MS1intCounter = 0;
            GameController.Instance.MSFullScreen1.SetActive(true);
        }
        // Slots 2, 3 and 4 repeat slot 1's logic, each with its own MSPath key, player, labels and
        // counter.
        if (GameController.Instance.intMultiScreen == 2 || !string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath2")))
        {
            PlayerPrefs.SetInt("ScreenNo", 2);
            GameController.Instance.strScreenNo += "2";
            AvailableChannel channelInfo2;
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath2")))
            {
                channelInfo2 = item;
                PlayerPrefs.SetString("MSPath2", GameController.Instance.CurrentUserChannels.available_channels_LiveStream.IndexOf(item).ToString());
            }
            else
            {
                channelInfo2 = GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath2"))];
            }
            GameController.Instance.MSProgressBar2.SetActive(true);
            GameController.Instance.MSErrorText2.SetActive(false);
            GameController.Instance.MSChannelName2.text = channelInfo2.name;
            GameController.Instance.UMP_MultiScreen2.Path = CreateLiveVideoURL(channelInfo2.stream_id.ToString(), "live");
            GameController.Instance.UMP_MultiScreen2.Play();
            GameController.Instance.GetComponent<VideoPanelChannel>().StartEpgProcess(channelInfo2);
            GameController.Instance.UMP_MultiScreen2.MS2intCounter = 0;
            GameController.Instance.MSFullScreen2.SetActive(true);
        }
        if (GameController.Instance.intMultiScreen == 3 || !string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath3")))
        {
            PlayerPrefs.SetInt("ScreenNo", 3);
            GameController.Instance.strScreenNo += "3";
            AvailableChannel channelInfo3;
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath3")))
            {
                channelInfo3 = item;
                PlayerPrefs.SetString("MSPath3", GameController.Instance.CurrentUserChannels.available_channels_LiveStream.IndexOf(item).ToString());
            }
            else
            {
                channelInfo3 = GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath3"))];
            }
            GameController.Instance.MSProgressBar3.SetActive(true);
            GameController.Instance.MSErrorText3.SetActive(false);
            GameController.Instance.MSChannelName3.text = channelInfo3.name;
            GameController.Instance.UMP_MultiScreen3.Path = CreateLiveVideoURL(channelInfo3.stream_id.ToString(), "live");
            GameController.Instance.UMP_MultiScreen3.Play();
            GameController.Instance.GetComponent<VideoPanelChannel>().StartEpgProcess(channelInfo3);
            GameController.Instance.UMP_MultiScreen3.MS3intCounter = 0;
            GameController.Instance.MSFullScreen3.SetActive(true);
        }
        if (GameController.Instance.intMultiScreen == 4 || !string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath4")))
        {
            PlayerPrefs.SetInt("ScreenNo", 4);
            GameController.Instance.strScreenNo += "4";
            AvailableChannel channelInfo4;
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("MSPath4")))
            {
                channelInfo4 = item;
                PlayerPrefs.SetString("MSPath4", GameController.Instance.CurrentUserChannels.available_channels_LiveStream.IndexOf(item).ToString());
            }
            else
            {
                channelInfo4 = GameController.Instance.CurrentUserChannels.available_channels_LiveStream[int.Parse(PlayerPrefs.GetString("MSPath4"))];
            }
            GameController.Instance.MSProgressBar4.SetActive(true);
            GameController.Instance.MSErrorText4.SetActive(false);
            GameController.Instance.MSChannelName4.text = channelInfo4.name;
            GameController.Instance.UMP_MultiScreen4.Path = CreateLiveVideoURL(channelInfo4.stream_id.ToString(), "live");
            GameController.Instance.UMP_MultiScreen4.Play();
            GameController.Instance.GetComponent<VideoPanelChannel>().StartEpgProcess(channelInfo4);
            GameController.Instance.UMP_MultiScreen4.MS4intCounter = 0;
            GameController.Instance.MSFullScreen4.SetActive(true);
        }
        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// Builds a stream URL from the server URL, the escaped username and password, and streamID.
    /// With no PlayerSteamFormat saved, the "live" api gives serverurl/user/pass/streamID and any
    /// other api gives serverurl/api/user/pass/streamID.ts. With a saved format, the api segment is
    /// always present and the saved value is appended as the suffix. For example, api "live" with
    /// stream 42 and no saved format gives serverurl/user/pass/42.
    /// </summary>
    string CreateLiveVideoURL(string streamID, string api)
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerSteamFormat")))
        {
            if (api == "live")
            {
                // EscapeDataString percent-encodes characters such as '/' or '@' in the
                // credentials, so each credential stays within one path segment.
                return GameController.Instance.CurrentUserData.server_info.serverurl + "/" + System.Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "/" + System.Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "/" + streamID;
            }
            else
            {
                return GameController.Instance.CurrentUserData.server_info.serverurl + "/" + api + "/" + System.Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "/" + System.Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "/" + streamID + ".ts";
            }
        }
        else
        {
            // The logged copy shows the username and password as *** while the returned URL
            // carries the real escaped values.
            Debug.Log(GameController.Instance.CurrentUserData.server_info.serverurl + "/" + api + "/***/***/" + streamID + PlayerPrefs.GetString("PlayerSteamFormat"));
            return GameController.Instance.CurrentUserData.server_info.serverurl + "/" + api + "/" + System.Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "/" + System.Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "/" + streamID + PlayerPrefs.GetString("PlayerSteamFormat");
        }
    }
}
