/*
 * Plays live TV channels and keeps a now/next programme guide display and progress sliders in step
 * with the clock. PlayNextChannel and PlayPreviousChannel move GameController's shared
 * channelIndex through the current category's channel list, then SetNextVideo builds the stream
 * URL, restarts the UMP_Live player and starts SetEpg for the chosen channel. SetEpg filters the
 * guide entries for that channel, finds the programme airing now and the one after it, and writes
 * titles, times and slider ranges to the main player UI and to the multi-screen slot picked by the
 * "ScreenNo" preference. StartEpgProcess adds a one-second repeating tick (SetEpgSeek or one of
 * its MS variants) that advances a slider and calls SetEpg again once it reaches the programme's
 * length. Shared state lives on GameController.Instance and in PlayerPrefs; this component keeps
 * only the selected channel and scratch time strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MaterialUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Unity component whose methods are called by UI events and by Invoke timers; it reads and
/// writes the GameController singleton rather than holding its own copy of the channel list or
/// guide data.
/// </summary>
public class VideoPanelChannel : MonoBehaviour {
    private AvailableChannel mChannelMS1;
    private AvailableChannel mChannelMS2;

    private AvailableChannel mChannelMS3;

    private AvailableChannel mChannelMS4;

    /// <summary>
    /// Channel being played in the main player; set by PlayNextChannel, PlayPreviousChannel and
    /// SetEpgSeek, and read by SetNextVideo after its one-frame wait.
    /// </summary>
    private AvailableChannel mChannel;
    /// <summary>
    /// Scratch strings for SetEpg, cleared and refilled on every loop pass: first the raw 14-digit
    /// yyyyMMddHHmmss text of a guide entry, then the same value rewritten as "yyyy/MM/dd HH:mm:ss"
    /// for parsing.
    /// </summary>
    private string strCurStopTime;
    private string strCurStartTime;
    /// <summary>
    /// Offset part of the current entry's start text, the piece after the space, such as "+0100";
    /// it is used for both the current and the next programme.
    /// </summary>
    private string strCurStartTimeSpan;
    private string strNextStopTime;
    private string strNextStartTime;

    /// <summary>
    /// Moves to the following channel in the current category by first raising the shared index and
    /// then undoing that if it runs past the end, so the index is never left out of range by this
    /// method.
    /// </summary>
    public void PlayNextChannel() {
        GameController.Instance.channelIndex = GameController.Instance.channelIndex + 1;
        // With 5 channels and the index at 4, the index becomes 5, 5 is not less than Count 5, and
        // the else branch puts it back to 4, so the last channel keeps playing and nothing
        // restarts.
        if (GameController.Instance.CurrentCategories.availableChannel.Count >
            GameController.Instance.channelIndex) {
            mChannel = GameController.Instance.CurrentCategories.availableChannel[GameController.Instance.channelIndex];
            StartCoroutine(SetNextVideo());
        }
        else {
            GameController.Instance.channelIndex = GameController.Instance.channelIndex - 1;
        }
    }

    /// <summary>
    /// Mirror of PlayNextChannel: lowers the index and restores it if it drops below zero, so at
    /// index 0 the call does nothing.
    /// </summary>
    public void PlayPreviousChannel() {
        GameController.Instance.channelIndex = GameController.Instance.channelIndex - 1;
        if (GameController.Instance.channelIndex < 0) {
            GameController.Instance.channelIndex = GameController.Instance.channelIndex + 1;
        }
        else {
            // Indexing here cannot go out of range from below, but it relies on the index being
            // within Count from earlier calls.
            mChannel = GameController.Instance.CurrentCategories
                .availableChannel[GameController.Instance.channelIndex];
            StartCoroutine(SetNextVideo());
        }
    }

    /// <summary>
    /// Switches the player to mChannel; it is started as a coroutine so the actual change happens
    /// at the end of the current frame.
    /// </summary>
    private IEnumerator SetNextVideo() {
        // mChannel is read only after this wait, so whichever channel was stored last before the
        // frame ends is the one that plays.
        yield return new WaitForEndOfFrame();
        // Re-syncs the shared index from the channel object itself; if the channel is no longer in
        // the list, IndexOf gives −1 and the next PlayNextChannel lands on index 0.
        GameController.Instance.channelIndex =
            GameController.Instance.CurrentCategories.availableChannel.IndexOf(mChannel);

        // Stops every coroutine on this component, such as an earlier SetNextVideo or SetEpg still
        // pending, before new ones start; it does not cancel the InvokeRepeating timers set up by
        // StartEpgProcess.
        StopAllCoroutines();
        // Shows the loading indicator and hides any earlier error text before the new stream
        // starts.
        GameController.Instance.UIControllerInstance.PlayerProgressBar.SetActive(true);
        GameController.Instance.UIControllerInstance.PlayerErrorText.SetActive(false);
        // Builds the stream address for the "live" API from the channel's stream_id; see
        // CreateLiveVideoURL for the two URL shapes.
        GameController.Instance.UMP_Live.Path = CreateLiveVideoURL(mChannel.stream_id.ToString(), "live");
        GameController.Instance.UMP_Live.intCounter = 0;
        GameController.Instance.UMP_Live.Play();
        GameController.Instance.UIControllerInstance.OnPlayerMovieName.text = mChannel.name;
        // Loads guide data for the new channel; SetEpg does all its work before its only yield, so
        // the labels update as soon as this coroutine is started.
        StartCoroutine(SetEpg(mChannel));
    }
    

    /// <summary>
    /// One-second tick for the main player, started by StartEpgProcess when ScreenNo is 0. The
    /// slider value counts seconds since the programme began and maxValue is the programme length,
    /// as set by SetEpg.
    /// </summary>
    public void SetEpgSeek() {
        // A value of zero is left alone, so a slider that SetEpg did not set, for example when no
        // guide entry is airing, is not advanced.
        if (GameController.Instance.UIControllerInstance.LiveSlider.value > 0) {
            GameController.Instance.UIControllerInstance.LiveSlider.value =
                GameController.Instance.UIControllerInstance.LiveSlider.value + 1;
        }

        // Unity's Slider clamps value to maxValue, so the tick that pushes past the end leaves
        // value equal to maxValue and this check starts the guide reload for the next programme.
        if (GameController.Instance.UIControllerInstance.LiveSlider.value >=
            GameController.Instance.UIControllerInstance.LiveSlider.maxValue) {
            // Takes the channel again from the shared index rather than reusing mChannel, so a
            // channel change made elsewhere through channelIndex is picked up.
            mChannel =
                GameController.Instance.CurrentCategories.availableChannel[
                    GameController.Instance.channelIndex];
            StartCoroutine(SetEpg(mChannel));
        }
    }

    /// <summary>
    /// Same tick as SetEpgSeek for multi-screen slot 1, using MS1LiveSlider; the channel comes from
    /// the user's live-stream list at the index saved as text under the "MSPath1" preference.
    /// </summary>
    public void SetEpgSeekMS1() {
        if (GameController.Instance.MS1LiveSlider.value > 0) {
            GameController.Instance.MS1LiveSlider.value = GameController.Instance.MS1LiveSlider.value + 1;
        }

        if (GameController.Instance.MS1LiveSlider.value >= GameController.Instance.MS1LiveSlider.maxValue) {
            // int.Parse throws if "MSPath1" is missing or not a whole number, and that exception
            // is not caught here, unlike the ones inside SetEpg.
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[
                int.Parse(PlayerPrefs.GetString("MSPath1"))]));
        }
    }

    /// <summary>
    /// Slot 2 version of SetEpgSeekMS1, using MS2LiveSlider and the "MSPath2" preference.
    /// </summary>
    public void SetEpgSeekMS2() {
        if (GameController.Instance.MS2LiveSlider.value > 0) {
            GameController.Instance.MS2LiveSlider.value = GameController.Instance.MS2LiveSlider.value + 1;
        }

        if (GameController.Instance.MS2LiveSlider.value >= GameController.Instance.MS2LiveSlider.maxValue) {
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[
                int.Parse(PlayerPrefs.GetString("MSPath2"))]));
        }
    }

    /// <summary>
    /// Slot 3 version of SetEpgSeekMS1, using MS3LiveSlider and the "MSPath3" preference.
    /// </summary>
    public void SetEpgSeekMS3() {
        if (GameController.Instance.MS3LiveSlider.value > 0) {
            GameController.Instance.MS3LiveSlider.value = GameController.Instance.MS3LiveSlider.value + 1;
        }

        if (GameController.Instance.MS3LiveSlider.value >= GameController.Instance.MS3LiveSlider.maxValue) {
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[
                int.Parse(PlayerPrefs.GetString("MSPath3"))]));
        }
    }

    /// <summary>
    /// Slot 4 version of SetEpgSeekMS1, using MS4LiveSlider and the "MSPath4" preference.
    /// </summary>
    public void SetEpgSeekMS4() {
        if (GameController.Instance.MS4LiveSlider.value > 0) {
            GameController.Instance.MS4LiveSlider.value = GameController.Instance.MS4LiveSlider.value + 1;
        }

        if (GameController.Instance.MS4LiveSlider.value >= GameController.Instance.MS4LiveSlider.maxValue) {
            StartCoroutine(SetEpg(GameController.Instance.CurrentUserChannels.available_channels_LiveStream[
                int.Parse(PlayerPrefs.GetString("MSPath4"))]));
        }
    }

    /// <summary>
    /// Loads the guide for the given channel once, then starts the one-second tick matching the
    /// active screen. The parameter hides the mChannel field, which this method does not change.
    /// </summary>
    public void StartEpgProcess(AvailableChannel mChannel) {
        StartCoroutine(SetEpg(mChannel));
        // ScreenNo 0 means the main player and 1 to 4 mean the multi-screen slots; any other value
        // loads the guide once but starts no tick.
        if (PlayerPrefs.GetInt("ScreenNo") == 0) {
            // InvokeRepeating looks the method up by its name string, so renaming SetEpgSeek or
            // its MS variants stops the tick without a compile error; each call adds another
            // timer, and nothing in this class cancels them.
            InvokeRepeating("SetEpgSeek", 0f, 1f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 1) {
            InvokeRepeating("SetEpgSeekMS1", 0f, 1f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
            InvokeRepeating("SetEpgSeekMS2", 0f, 1f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
            InvokeRepeating("SetEpgSeekMS3", 0f, 1f);
        }
        else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
            InvokeRepeating("SetEpgSeekMS4", 0f, 1f);
        }
    }

    /// <summary>
    /// Fills the now/next guide labels and sets the sliders for one channel. The whole body runs
    /// before the single yield at the end, so the caller sees the result as soon as StartCoroutine
    /// returns.
    /// </summary>
    private IEnumerator SetEpg(AvailableChannel mChannel) {
        // C# does not allow yield return inside a try block that has a catch clause, which is why
        // the only yield sits after this block.
        try {
            // Clears the shared guide list and resets the main slider and the active slot's
            // slider, so a failed lookup does not leave the previous channel's progress showing.
            GameController.Instance.EpgProgramme.Clear();
            GameController.Instance.UIControllerInstance.LiveSlider.value = 0;
            if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                GameController.Instance.MS1LiveSlider.value = 0;
            }
            else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                GameController.Instance.MS2LiveSlider.value = 0;
            }
            else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                GameController.Instance.MS3LiveSlider.value = 0;
            }
            else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                GameController.Instance.MS4LiveSlider.value = 0;
            }

            // FindAll returns a new list that replaces the shared one; entries match when their
            // channel equals the channel's epg_channel_id, and the order of the guide data is
            // kept.
            GameController.Instance.EpgProgramme =
                GameController.Instance.CurrentEPGData.epgProgramme.FindAll(x =>
                    x.channel == mChannel.epg_channel_id);

            if (GameController.Instance.EpgProgramme.Count > 0) {
                // Pairs each entry i with entry i+1, which is shown as "next". The last entry is
                // only ever used as "next" and is never tested as the current programme, and with
                // exactly one match the loop does not run at all, so the labels keep their earlier
                // text.
                for (var i = 0; i < GameController.Instance.EpgProgramme.Count - 1; i++) {
                    strCurStartTime = "";
                    strCurStopTime = "";
                    strNextStartTime = "";
                    strNextStopTime = "";
                    // Guide times are expected as "yyyyMMddHHmmss +hhmm"; Split(' ')[0] takes the
                    // timestamp and [1] the offset, and text without a space throws, which lands
                    // in the catch below.
                    strCurStartTime = GameController.Instance.EpgProgramme[i].start.Split(' ')[0];
                    strCurStopTime = GameController.Instance.EpgProgramme[i].stop.Split(' ')[0];

                    // get time span
                    strCurStartTimeSpan = GameController.Instance.EpgProgramme[i].start.Split(' ')[1];
                    // The offset text is split into sign+hours (first 3 chars) and minutes (next
                    // 2), the minutes taking the sign too. "+0100" gives "+01" → 1 hour and "00" →
                    // 0 minutes; "-0330" gives −3 hours and −30 minutes.
                    var timeSpan = new TimeSpan(int.Parse(strCurStartTimeSpan.Substring(0, 3)),
                        int.Parse(strCurStartTimeSpan.Substring(0, 1) + strCurStartTimeSpan.Substring(3, 2)), 0);

                    // The next programme's times are read here but are only reformatted once entry
                    // i turns out to be airing now.
                    strNextStartTime = GameController.Instance.EpgProgramme[i + 1].start.Split(' ')[0];
                    strNextStopTime = GameController.Instance.EpgProgramme[i + 1].stop.Split(' ')[0];

                    // Current UTC time plus the guide offset gives the current time in the guide's
                    // own clock, formatted the same way. Because the digits run from year down to
                    // second, comparing them as numbers orders them the same way as the times.
                    if (double.Parse(strCurStartTime) <= double.Parse((DateTime.UtcNow + timeSpan).ToString("yyyyMMddHHmmss"))) {
                        // Both ends are inclusive, so at the exact moment one programme ends and
                        // the next begins, the earlier entry is the one chosen.
                        if (double.Parse(strCurStopTime) >= double.Parse((DateTime.UtcNow + timeSpan).ToString("yyyyMMddHHmmss"))) {
                            // Turns the 14 digits into "yyyy/MM/dd HH:mm:ss" so Convert.ToDateTime
                            // can parse them; that call uses the current culture's date rules.
                            strCurStartTime = strCurStartTime.Substring(0, 4) + "/" +
                                              strCurStartTime.Substring(4, 2) + "/" +
                                              strCurStartTime.Substring(6, 2) + " " +
                                              strCurStartTime.Substring(8, 2) + ":" +
                                              strCurStartTime.Substring(10, 2) + ":" +
                                              strCurStartTime.Substring(12, 2);
                            strCurStopTime = strCurStopTime.Substring(0, 4) + "/" +
                                              strCurStopTime.Substring(4, 2) + "/" +
                                              strCurStopTime.Substring(6, 2) + " " +
                                              strCurStopTime.Substring(8, 2) + ":" +
                                              strCurStopTime.Substring(10, 2) + ":" +
                                              strCurStopTime.Substring(12, 2);

                            strNextStartTime = strNextStartTime.Substring(0, 4) + "/" +
                                               strNextStartTime.Substring(4, 2) + "/" +
                                               strNextStartTime.Substring(6, 2) + " " +
                                               strNextStartTime.Substring(8, 2) + ":" +
                                               strNextStartTime.Substring(10, 2) + ":" +
                                               strNextStartTime.Substring(12, 2);
                            strNextStopTime = strNextStopTime.Substring(0, 4) + "/" +
                                              strNextStopTime.Substring(4, 2) + "/" +
                                              strNextStopTime.Substring(6, 2) + " " +
                                              strNextStopTime.Substring(8, 2) + ":" +
                                              strNextStopTime.Substring(10, 2) + ":" +
                                              strNextStopTime.Substring(12, 2);

                            // An airing entry with no title is shown as having no guide, and its
                            // time label and the now-playing panel are hidden.
                            if (string.IsNullOrEmpty(GameController.Instance.EpgProgramme[i].title)) {
                                GameController.Instance.UIControllerInstance.NowPlaying.text =
                                    "No EPG found";
                                GameController.Instance.UIControllerInstance.NowProgrammeTime.text =
                                    "00:00/00:00";

                                GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(false);

                                // Only the slot chosen by ScreenNo is updated; the other slots
                                // keep whatever they last showed.
                                if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                                    GameController.Instance.MS1NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS1NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                                    GameController.Instance.MS2NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS2NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                                    GameController.Instance.MS3NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS3NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                                    GameController.Instance.MS4NowPlaying.text = "No EPG found";
                                    GameController.Instance.MS4NowProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(false);
                                }
                            }
                            else {
                                GameController.Instance.UIControllerInstance.NowPlaying.text =
                                    GameController.Instance.EpgProgramme[i].title;

                                // This moves guide wall-clock time to device local time by adding
                                // (local offset − guide offset). With a guide offset of +01:00 on
                                // a device at +03:00, the difference is 2h, so a 12:00 start is
                                // shown as 14:00.
                                var startDt = Convert.ToDateTime(strCurStartTime)
                                    .Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) - timeSpan);
                                var endDt = Convert.ToDateTime(strCurStopTime)
                                    .Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) - timeSpan);
                                GameController.Instance.UIControllerInstance.NowProgrammeTime.text =
                                    startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(true);


                                // Slider range is the programme length in seconds; a programme
                                // shown as 14:00 / 15:00 gives maxValue 3600.
                                var timeSpanEpg =
                                    (endDt - startDt)
                                    .TotalSeconds;
                                GameController.Instance.UIControllerInstance.LiveSlider.maxValue =
                                    Convert.ToSingle(timeSpanEpg);

                                // Elapsed seconds since the start, both in device local time; at
                                // 14:20 for that programme the value is 1200, and the one-second
                                // tick then adds 1 per call until it reaches 3600.
                                var timeSpanCurrent = (DateTime.Now -
                                                       startDt).TotalSeconds;
                                GameController.Instance.UIControllerInstance.LiveSlider.value =
                                    Convert.ToSingle(timeSpanCurrent);

                                // The slot slider gets the same range and position as the main
                                // slider, so both advance in step with their own ticks.
                                if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                                    GameController.Instance.MS1NowPlaying.text =
                                        GameController.Instance.EpgProgramme[i].title;
                                    GameController.Instance.MS1NowProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS1LiveSlider.maxValue =
                                        Convert.ToSingle(timeSpanEpg);
                                    GameController.Instance.MS1LiveSlider.value =
                                        Convert.ToSingle(timeSpanCurrent);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                                    GameController.Instance.MS2NowPlaying.text =
                                        GameController.Instance.EpgProgramme[i].title;
                                    GameController.Instance.MS2NowProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS2LiveSlider.maxValue =
                                        Convert.ToSingle(timeSpanEpg);
                                    GameController.Instance.MS2LiveSlider.value =
                                        Convert.ToSingle(timeSpanCurrent);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                                    GameController.Instance.MS3NowPlaying.text =
                                        GameController.Instance.EpgProgramme[i].title;
                                    GameController.Instance.MS3NowProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS3LiveSlider.maxValue =
                                        Convert.ToSingle(timeSpanEpg);
                                    GameController.Instance.MS3LiveSlider.value =
                                        Convert.ToSingle(timeSpanCurrent);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                                    GameController.Instance.MS4NowPlaying.text =
                                        GameController.Instance.EpgProgramme[i].title;
                                    GameController.Instance.MS4NowProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(true);
                                    GameController.Instance.MS4LiveSlider.maxValue =
                                        Convert.ToSingle(timeSpanEpg);
                                    GameController.Instance.MS4LiveSlider.value =
                                        Convert.ToSingle(timeSpanCurrent);
                                }
                            }


                            // Same handling for the following entry, but without sliders, since
                            // progress only applies to the programme airing now.
                            if (string.IsNullOrEmpty(GameController.Instance.EpgProgramme[i + 1].title)) {
                                GameController.Instance.UIControllerInstance.nextProgramme.text =
                                    "No EPG found";
                                GameController.Instance.UIControllerInstance.NextProgrammeTime.text =
                                    "00:00/00:00";

                                GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(false);

                                if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                                    GameController.Instance.MS1nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS1NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                                    GameController.Instance.MS2nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS2NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                                    GameController.Instance.MS3nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS3NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(false);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                                    GameController.Instance.MS4nextProgramme.text = "No EPG found";
                                    GameController.Instance.MS4NextProgrammeTime.text = "00:00/00:00";
                                    GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(false);
                                }
                            }
                            else {
                                GameController.Instance.UIControllerInstance.nextProgramme.text =
                                    GameController.Instance.EpgProgramme[i + 1].title;

                                // The next programme's times use the current entry's offset and
                                // the same local-time shift as above.
                                var startDt = Convert.ToDateTime(strNextStartTime)
                                    .Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) - timeSpan);
                                var endDt = Convert.ToDateTime(strNextStopTime)
                                    .Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) - timeSpan);

                                GameController.Instance.UIControllerInstance.NextProgrammeTime.text =
                                    startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(true);
                                if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                                    GameController.Instance.MS1nextProgramme.text =
                                        GameController.Instance.EpgProgramme[i + 1].title;
                                    GameController.Instance.MS1NextProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(true);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                                    GameController.Instance.MS2nextProgramme.text =
                                        GameController.Instance.EpgProgramme[i + 1].title;
                                    GameController.Instance.MS2NextProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(true);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                                    GameController.Instance.MS3nextProgramme.text =
                                        GameController.Instance.EpgProgramme[i + 1].title;
                                    GameController.Instance.MS3NextProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(true);
                                }
                                else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                                    GameController.Instance.MS4nextProgramme.text =
                                        GameController.Instance.EpgProgramme[i + 1].title;
                                    GameController.Instance.MS4NextProgrammeTime.text =
                                        startDt.ToString("HH:mm") + " / " + endDt.ToString("HH:mm");
                                    GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(true);
                                }
                            }

                            // Leaves the loop once the airing programme is found, which also skips
                            // the reset block below for this pass.
                            break;
                        }
                    }

                    // Reached on every pass whose entry is not airing now. A later match
                    // overwrites this text and breaks, so the "No EPG found" state is what remains
                    // only when no tested entry is airing.
                    GameController.Instance.UIControllerInstance.NowPlaying.text =
                        "No EPG found";
                    GameController.Instance.UIControllerInstance.NowProgrammeTime.text =
                        "00:00/00:00";
                    GameController.Instance.UIControllerInstance.nextProgramme.text =
                        "No EPG found";
                    GameController.Instance.UIControllerInstance.NextProgrammeTime.text =
                        "00:00/00:00";

                    GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(false);
                    GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(false);
                    if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                        GameController.Instance.MS1NowPlaying.text = "No EPG found";
                        GameController.Instance.MS1NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS1nextProgramme.text = "No EPG found";
                        GameController.Instance.MS1NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(false);
                    }
                    else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                        GameController.Instance.MS2NowPlaying.text = "No EPG found";
                        GameController.Instance.MS2NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS2nextProgramme.text = "No EPG found";
                        GameController.Instance.MS2NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(false);
                    }
                    else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                        GameController.Instance.MS3NowPlaying.text = "No EPG found";
                        GameController.Instance.MS3NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS3nextProgramme.text = "No EPG found";
                        GameController.Instance.MS3NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(false);
                    }
                    else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                        GameController.Instance.MS4NowPlaying.text = "No EPG found";
                        GameController.Instance.MS4NowProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS4nextProgramme.text = "No EPG found";
                        GameController.Instance.MS4NextProgrammeTime.text = "00:00/00:00";
                        GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(false);
                        GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(false);
                    }
                }
            }
            else {
                // No guide entries match this channel at all: both labels show "No EPG found" and
                // the now and next panels are hidden for the main UI and the active slot.
                GameController.Instance.UIControllerInstance.NowPlaying.text =
                    "No EPG found";
                GameController.Instance.UIControllerInstance.NowProgrammeTime.text =
                    "00:00/00:00";
                GameController.Instance.UIControllerInstance.nextProgramme.text =
                    "No EPG found";
                GameController.Instance.UIControllerInstance.NextProgrammeTime.text =
                    "00:00/00:00";
                GameController.Instance.UIControllerInstance.objNowPlaying.SetActive(false);
                GameController.Instance.UIControllerInstance.objNextPlaying.SetActive(false);
                if (PlayerPrefs.GetInt("ScreenNo") == 1) {
                    GameController.Instance.MS1NowPlaying.text = "No EPG found";
                    GameController.Instance.MS1NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS1nextProgramme.text = "No EPG found";
                    GameController.Instance.MS1NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS1NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS1NextProgrammeTime.gameObject.SetActive(false);
                }
                else if (PlayerPrefs.GetInt("ScreenNo") == 2) {
                    GameController.Instance.MS2NowPlaying.text = "No EPG found";
                    GameController.Instance.MS2NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS2nextProgramme.text = "No EPG found";
                    GameController.Instance.MS2NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS2NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS2NextProgrammeTime.gameObject.SetActive(false);
                }
                else if (PlayerPrefs.GetInt("ScreenNo") == 3) {
                    GameController.Instance.MS3NowPlaying.text = "No EPG found";
                    GameController.Instance.MS3NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS3nextProgramme.text = "No EPG found";
                    GameController.Instance.MS3NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS3NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS3NextProgrammeTime.gameObject.SetActive(false);
                }
                else if (PlayerPrefs.GetInt("ScreenNo") == 4) {
                    GameController.Instance.MS4NowPlaying.text = "No EPG found";
                    GameController.Instance.MS4NowProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS4nextProgramme.text = "No EPG found";
                    GameController.Instance.MS4NextProgrammeTime.text = "00:00/00:00";
                    GameController.Instance.MS4NowProgrammeTime.gameObject.SetActive(false);
                    GameController.Instance.MS4NextProgrammeTime.gameObject.SetActive(false);
                }
            }
        }
        catch (Exception e) {
            // Any parse, index or lookup failure inside the block is shown to the user as a toast
            // with the exception message; labels already written before the failure keep their new
            // values.
            ToastManager.Show(e.Message, 2f, Color.white, Color.black, 36, null);
        }

        // A zero-second wait that ends the coroutine on the following frame; all visible work has
        // already been done by this point.
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Builds the stream address from the logged-in user's server URL and credentials. Username and
    /// password are escaped with Uri.EscapeDataString, while the server URL and stream ID are added
    /// unchanged.
    /// </summary>
    private string CreateLiveVideoURL(string streamID, string api) {
        // With no "PlayerSteamFormat" preference set, the address has no API segment and no
        // suffix: serverurl/username/password/streamID.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerSteamFormat"))) {
            // The logged address replaces the password with "***"; the returned one contains the
            // escaped password.
            Debug.Log(GameController.Instance.CurrentUserData.server_info.serverurl + "/" +
                      GameController.Instance.CurrentUserData.user_info.username + "/" +
                      "***" + "/" +
                      streamID);
            return GameController.Instance.CurrentUserData.server_info.serverurl + "/" +
                   Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "/" +
                   Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "/" +
                   streamID;
        }

        // With a format set, the API segment goes after the server URL and the format text is
        // appended directly to the stream ID, for example serverurl/live/user/pass/42 followed by
        // a suffix such as ".ts" with no separator added.
        Debug.Log(GameController.Instance.CurrentUserData.server_info.serverurl + "/" +
                  api + "/" +
                  GameController.Instance.CurrentUserData.user_info.username + "/" +
                  "***" + "/" +
                  streamID + PlayerPrefs.GetString("PlayerSteamFormat"));
        return GameController.Instance.CurrentUserData.server_info.serverurl + "/" +
               api + "/" +
               Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.username) + "/" +
               Uri.EscapeDataString(GameController.Instance.CurrentUserData.user_info.password) + "/" +
               streamID + PlayerPrefs.GetString("PlayerSteamFormat");
    }
}
