/*
 * Covers the live side of the app: channel lists, full-screen playback with now and next, stepping
 * between channels, multi-screen slots, the guide panel, player tools, keyboard focus and hover.
 * Most tests log in and drive the UI, then compare what is shown with values worked out from the
 * panel catalog's day schedules by Schedule, so the expected titles and times follow the real
 * clock. The rule tests skip the UI: Guide installs a made-up programme list around the current
 * time as the game's guide and current category, and StartEpgProcess is called on it directly.
 * Some steps need real time to pass, so they pair Thread.Sleep with Host.Run.
 */
using Panel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Live lists, the player, multi-screen, the guide panel, the player's tools,
/// keyboard focus and hover; rule tests of now/next.
/// </summary>
public class LiveTests : SceneTest
{
    /// <summary>
    /// The programme that the catalog's schedule runs now, its next one, and now's local times.
    /// </summary>
    static (string now, string next, string times, double seconds, double elapsed) Schedule(List<Slot> day)
    {
        DateTime utc = DateTime.UtcNow;
        // Slot starts are UTC times of day, so the playing slot is the last one that started at or
        // before now.
        int i = day.FindLastIndex(s => TimeSpan.Parse(s.Start) <= utc.TimeOfDay);
        DateTime start = DateTime.SpecifyKind(utc.Date + TimeSpan.Parse(day[i].Start), DateTimeKind.Utc);
        // The programme ends at the next slot's start, or at the next midnight for the day's last
        // slot; slots at 00:00, 06:00 and 18:00 give, at 20:00 UTC, a 21600-second programme with
        // 7200 elapsed.
        DateTime stop = i + 1 < day.Count ? DateTime.SpecifyKind(utc.Date + TimeSpan.Parse(day[i + 1].Start), DateTimeKind.Utc) : start.Date.AddDays(1);
        // The modulo makes the last slot's next programme the day's first.
        return (day[i].Title, day[(i + 1) % day.Count].Title, start.ToLocalTime().ToString("HH:mm") + " / " + stop.ToLocalTime().ToString("HH:mm"),
            (stop - start).TotalSeconds, (utc - start).TotalSeconds);
    }

    void PlayNewsOne()
    {
        Login();
        Do("click LIVE TV", "click News", "click NEWS ONE");
    }

    [Fact]
    public void LiveCategoriesShowTheirChannelsFiveARowWithCachedIconsAndSearch()
    {
        Login();
        Do("click LIVE TV");
        Assert.Equal(new[] { "FAVOURITES", "0", "News", "3", "Sports", "3", "Kids", "2", "UNCATEGORIES", "1" }, Texts("LiveCategoryList"));

        Do("click Sports");
        Assert.Equal("Sports", Text("LiveChannelheading"));
        IPTVLiveItems row = GameObject.Find("LiveGrid").GetComponentInChildren<IPTVLiveItems>();
        // A row holds five tiles; Sports has three channels, so the last two are hidden.
        Assert.Equal(new[] { true, true, true, false, false }, new[] { row.item1, row.item2, row.item3, row.item4, row.item5 }.Select(i => i.activeSelf));
        Assert.Equal(new[] { "SPORT ONE", "SPORT TWO", "SPORT EXTRA" }, new[] { row.text1, row.text2, row.text3 }.Select(t => t.text));
        string icon = Game.CurrentCategories.availableChannel[0].stream_icon;
        Assert.True(File.Exists(Path.Combine(data, icon.Replace("/", "").Replace(".", "").Replace(":", "") + ".png")));

        Do("type SearchChannel_Text two");
        row = GameObject.Find("LiveGrid").GetComponentInChildren<IPTVLiveItems>();
        Assert.Equal("SPORT TWO", row.text1.text);
        Assert.False(row.item2.activeSelf);

        // With the panel server gone, the tile must still get its 4-pixel-wide sprite, which can
        // only come from the cached file.
        panel.Dispose();
        Do("click HOME", "click LIVE TV", "click Sports");
        row = GameObject.Find("LiveGrid").GetComponentInChildren<IPTVLiveItems>();
        Assert.Equal(4, row.avatar1.sprite.texture.width);
    }

    [Fact]
    public void AChannelPlaysFullScreenWithNowNextAndStepsWithinItsCategory()
    {
        PlayNewsOne();
        var expected = Schedule(panel.Catalog.Schedules["news1.ex"]);
        Assert.Equal(panel.Url + "/alice/alice123/101", Game.UMP_Live.Path);
        Assert.True(Game.UMP_Live.IsPlaying);
        Assert.True(Shown("umpPlayerObj_Live"));
        Assert.Equal("News One", Game.UIControllerInstance.OnPlayerMovieName.text);
        Assert.Equal(expected.now, Game.UIControllerInstance.NowPlaying.text);
        Assert.Equal(expected.next, Game.UIControllerInstance.nextProgramme.text);
        Assert.Equal(expected.times, Game.UIControllerInstance.NowProgrammeTime.text);
        Slider slider = Game.UIControllerInstance.LiveSlider;
        Assert.Equal(expected.seconds, slider.maxValue, 0);
        // The slider's range is the programme's length and its value the seconds elapsed, allowed
        // 2 seconds either way.
        Assert.InRange(slider.value, expected.elapsed - 2, expected.elapsed + 2);
        float before = slider.value;
        Host.Run(3);
        // Three host seconds must move the slider on by between 2 and 3.
        Assert.InRange(slider.value - before, 2, 3);

        // PREVIOUS on the category's first channel stays on 101 rather than wrapping.
        Do("click UMP_Live", "click PREVIOUS", "wait 0.2");
        Assert.EndsWith("/101", Game.UMP_Live.Path);
        Do("click NEXT", "wait 0.2");
        Assert.EndsWith("/102", Game.UMP_Live.Path);
        Assert.Equal("News Two", Game.UIControllerInstance.OnPlayerMovieName.text);
        Assert.Equal(Schedule(panel.Catalog.Schedules["news2.ex"]).now, Game.UIControllerInstance.NowPlaying.text);
        // News has three channels, so two NEXTs from 102 end on 103, the last one, and NEXT does
        // not wrap.
        Do("click NEXT", "wait 0.2", "click NEXT", "wait 0.2");
        Assert.EndsWith("/103", Game.UMP_Live.Path);
        Do("click PREVIOUS", "wait 0.2");
        Assert.EndsWith("/102", Game.UMP_Live.Path);

        Do("click BACK");
        Assert.False(Shown("umpPlayerObj_Live"));
        Assert.False(Game.UMP_Live.IsPlaying);
        // Leaving the player stops the stream last played, 102.
        Assert.True(Printed("stop: " + panel.Url + "/alice/alice123/102"));
        // From World Report (103), NEXT stays put and PREVIOUS reaches 102.
        Do("click WORLD REPORT", "click NEXT", "wait 0.2", "click PREVIOUS", "wait 0.2");
        Assert.EndsWith("/102", Game.UMP_Live.Path);
    }

    /// <summary>
    /// A guide made for the test around the clock, for one channel in the current category.
    /// </summary>
    AvailableChannel Guide(params (int from, int to, string title)[] programmes)
    {
        // Guide stamps are whole-second UTC times offset from now, as "yyyyMMddHHmmss +0000".
        string At(int seconds) => DateTime.UtcNow.AddSeconds(seconds).ToString("yyyyMMddHHmmss") + " +0000";
        Game.CurrentEPGData = new EPGDATA { epgProgramme = programmes.Select(p => new programme { channel = "t.ex", start = At(p.from), stop = At(p.to), title = p.title, desc = "" }).ToList() };
        AvailableChannel channel = new AvailableChannel { name = "Test", epg_channel_id = "t.ex" };
        // The test channel becomes the only channel, index 0, of a fresh category, so the player's
        // current channel is the one the guide is for.
        Game.CurrentCategories = new Categories("9", "Test");
        Game.CurrentCategories.availableChannel.Add(channel);
        Game.channelIndex = 0;
        return channel;
    }

    [Fact]
    public void NowNextAtTheEdges()
    {
        VideoPanelChannel video = Game.GetComponent<VideoPanelChannel>();
        Game.UIControllerInstance.NowPlaying.text = "before";
        // A guide with only one programme leaves the now-playing text as it was.
        video.StartEpgProcess(Guide((-60, 60, "Only")));
        Assert.Equal("before", Game.UIControllerInstance.NowPlaying.text);

        // A channel with no guide id shows "No EPG found", zero times and hides the now-playing
        // object.
        video.StartEpgProcess(new AvailableChannel { name = "None", epg_channel_id = null });
        Assert.Equal("No EPG found", Game.UIControllerInstance.NowPlaying.text);
        Assert.Equal("00:00/00:00", Game.UIControllerInstance.NowProgrammeTime.text);
        Assert.False(Game.UIControllerInstance.objNowPlaying.activeSelf);

        // Starting within the first 300 ms of a second keeps the whole-second stamps and the check
        // in the same second, so the boundary at 0 falls the same way on every run.
        while (DateTime.UtcNow.Millisecond > 300)
            Thread.Sleep(20);
        // At the shared boundary the programme that ends now, not the one that starts now, is
        // shown as playing.
        video.StartEpgProcess(Guide((-60, 0, "Earlier"), (0, 60, "Later"), (60, 120, "Last")));
        Assert.Equal("Earlier", Game.UIControllerInstance.NowPlaying.text);
        Assert.Equal("Later", Game.UIControllerInstance.nextProgramme.text);

        video.StartEpgProcess(Guide((-600, 2, "Ending"), (2, 600, "Following"), (600, 1200, "Last")));
        Assert.Equal("Ending", Game.UIControllerInstance.NowPlaying.text);
        // The guide's times follow the real clock, so real seconds must pass for "Ending" to
        // finish; Host.Run then gives the player time to refresh.
        Thread.Sleep(3000);
        Host.Run(3);
        Assert.Equal("Following", Game.UIControllerInstance.NowPlaying.text);
        Assert.Equal("Last", Game.UIControllerInstance.nextProgramme.text);
    }

    [Fact]
    public void MultiScreenPlaysEachSlotAndReplaysTheSlotsChosenBefore()
    {
        Login();
        // Slot 2 is chosen before its channel, so News One plays in the second multi-screen player
        // with its own now-playing text.
        Do("click MULTI SCREEN", "click 2", "click News", "click NEWS ONE");
        Assert.True(Shown("MultiScreenPanel"));
        Assert.False(Shown("CategoryList"));
        Assert.Equal(panel.Url + "/alice/alice123/101", Game.UMP_MultiScreen2.Path);
        Assert.Equal("News One", Game.MSChannelName2.text);
        Assert.Equal(Schedule(panel.Catalog.Schedules["news1.ex"]).now, Game.MS2NowPlaying.text);
        Assert.Equal("0", PlayerPrefs.GetString("MSPath2"));

        Host.Output.Clear();
        Do("click 3", "click Sports", "click SPORT ONE");
        Assert.Equal(panel.Url + "/alice/alice123/201", Game.UMP_MultiScreen3.Path);
        Assert.Equal(Schedule(panel.Catalog.Schedules["sport1.ex"]).now, Game.MS3NowPlaying.text);
        // Choosing a channel for slot 3 plays slot 2's stream again, and the live player stays
        // untouched.
        Assert.True(Printed("play: " + panel.Url + "/alice/alice123/101"));
        Assert.Equal(Schedule(panel.Catalog.Schedules["news1.ex"]).now, Game.MS2NowPlaying.text);
        Assert.Null(Game.UMP_Live.Path);

        Host.Output.Clear();
        Do("click HOME", "click LIVE TV", "click News", "click WORLD REPORT");
        // Back on live TV, only the live channel is played, once, and the screen number returns to
        // 0.
        Assert.Equal(new[] { "play: " + panel.Url + "/alice/alice123/103" }, Host.Output.Where(line => line.StartsWith("play: ")));
        Assert.Equal(0, PlayerPrefs.GetInt("ScreenNo"));
    }

    [Fact]
    public void GuideListsThePlayingChannelsProgrammes()
    {
        PlayNewsOne();
        Do("click UMP_Live", "click GUIDE");
        List<string> lines = Texts("EpgList");
        List<Slot> day = panel.Catalog.Schedules["news1.ex"];
        // The guide lists three entries per schedule slot.
        Assert.Equal(3 * day.Count, lines.Count);
        Assert.EndsWith("  " + day[0].Title, lines[0]);
        // Each line begins "HH:mm - " (8 characters), the first at the local time of yesterday's
        // UTC midnight, and ends with two spaces before the title.
        Assert.Equal(DateTime.SpecifyKind(DateTime.UtcNow.Date.AddDays(-1), DateTimeKind.Utc).ToLocalTime().ToString("HH:mm") + " - ", lines[0].Substring(0, 8));
    }

    [Fact]
    public void PlayerToolsMuteFullScreenAndTracks()
    {
        PlayNewsOne();
        Do("click UMP_Live");
        Assert.True(Shown("PlayerUpperPanel") && Shown("playerToolsPanel"));
        Do("click UMP_Live");
        // A second click on the player hides both panels again.
        Assert.False(Shown("PlayerUpperPanel") || Shown("playerToolsPanel"));
        Do("click UMP_Live", "wait 9");
        Assert.True(Shown("PlayerUpperPanel"));
        Do("wait 2");
        // Shown again, the upper panel is still up after 9 seconds but gone by 11.
        Assert.False(Shown("PlayerUpperPanel"));

        UIController ui = Game.UIControllerInstance;
        Do("click UMP_Live", "click toggleMuteUnmute");
        // Muting swaps the sprite on all three mute toggles, live, movies and catch-up, to the
        // second image.
        Assert.All(new[] { ui.toggleMuteUnmute, ui.toggleMuteUnmuteMovies, ui.toggleMuteUnmuteCatchup }, t => Assert.Same(ui.imgMuteUnmute[1], t.image.sprite));
        Do("click toggleMuteUnmute");
        Assert.Same(ui.imgMuteUnmute[0], ui.toggleMuteUnmuteCatchup.image.sprite);

        Do("click SETTINGS");
        // Settings lists the subtitle tracks and then the audio tracks the player reports:
        // "Disable", then "Disable" and "Track 1".
        Assert.Equal(new[] { "Disable", "Disable", "Track 1" }, Texts("TrackList"));
        Do("click Track 1");
        Assert.Equal("Track 1", Game.UMP_Live.AudioTrack.Name);

        Do("click BACK", "click HOME", "click FULL SCREEN");
        // FULL SCREEN toggles the saved preference between 1 and 0.
        Assert.Equal(1, PlayerPrefs.GetInt("FullScreen"));
        Do("click FULL SCREEN");
        Assert.Equal(0, PlayerPrefs.GetInt("FullScreen"));
    }

    [Fact]
    public void TabMovesTheFocusAndWraps()
    {
        Do("type UserName_InputField alice", "key Tab");
        Assert.Equal("Password_InputField", EventSystem.current.currentSelectedGameObject.name);
        Do("key Tab");
        Assert.Equal("Link_InputField", EventSystem.current.currentSelectedGameObject.name);
        Do("key shift+Tab");
        Assert.Equal("Password_InputField", EventSystem.current.currentSelectedGameObject.name);
        // Four presses from the password field come back round to the user name field.
        Do("key Tab", "key Tab", "key Tab", "key Tab");
        Assert.Equal("UserName_InputField", EventSystem.current.currentSelectedGameObject.name);
    }

    [Fact]
    public void HoverGrowsATileAndFieldsAreEmptiedWhenShown()
    {
        Login();
        Do("click LIVE TV", "click News", "hover NEWS ONE");
        IPTVLiveItems row = GameObject.Find("LiveGrid").GetComponentInChildren<IPTVLiveItems>();
        // Hovering a tile scales it to 1.1 and shows its hover panel; hovering another tile puts
        // the first back to 1.
        Assert.Equal(1.1f, row.item1.transform.localScale.x, 3);
        Assert.True(row.item1.GetComponent<OnMouseHandler>().MouseHoverPanel.activeSelf);
        Do("hover NEWS TWO");
        Assert.Equal(1f, row.item1.transform.localScale.x, 3);
        Assert.False(row.item1.GetComponent<OnMouseHandler>().MouseHoverPanel.activeSelf);

        Do("type SearchChannel_Text one", "click HOME", "click LIVE TV");
        // Reopening the live screen empties the search field.
        Assert.Equal("", Game.UIControllerInstance.SearchChannel_Text.text);
        Do("click HOME", "click SWITCH USER", "hover alice");
        // On the manage-user panel the hover scales the name's parent and shows the delete hint.
        Assert.Equal(1.1f, Host.Find("alice").transform.parent.localScale.x, 3);
        Assert.True(Shown("RIGHT-CLICK TO DELETE"));
    }
}
