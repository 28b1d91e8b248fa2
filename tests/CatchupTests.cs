/*
 * Exercises the catch-up screens and the about links of the app by driving the UI against the
 * local panel server. Catch-up goes from category to channel to archive day to programme, and the
 * chosen programme must become a timeshift address on the live player. A second test feeds the day
 * builder hand-made listing JSON directly through a coroutine to check which programmes count
 * towards a day. The last test reads the host's printed "open:" lines to see which addresses the
 * about buttons open.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Catch-up from the archive, and the about links.
/// </summary>
public class CatchupTests : SceneTest
{
    [Fact]
    public void CatchupPlaysAnArchivedProgramme()
    {
        Login();
        Do("click CATCH UP");
        // The list alternates each category name with its channel count.
        Assert.Equal(new[] { "News", "2", "Sports", "1" }, Texts("CatchupCategoryList"));
        Do("click News");
        Assert.Equal("News", Text("CatchupChannelHeading"));
        Assert.Equal(new[] { "News One", "News Two" }, Texts("CatchupChannelList"));
        Do("type SearchCatchupInputField two");
        Assert.Equal(new[] { "News Two" }, Texts("CatchupChannelList"));

        Do("click News Two", "wait 1");
        List<string> days = Texts("CatchupDateList");
        // Archive days start two days back from today's UTC date, named in the invariant culture
        // to match the list.
        string first = DateTime.UtcNow.Date.AddDays(-2).ToString("dddd", CultureInfo.InvariantCulture);
        Assert.Equal(first, days[0]);
        int count = int.Parse(days[1]);
        // The day's count must equal the number of slots in that channel's day schedule.
        Assert.Equal(panel.Catalog.Schedules["news2.ex"].Count, count);

        Do("click " + first);
        Assert.Equal("News Two | " + first, Text("CatchupHeading"));
        List<string> programmes = Texts("CatchupProgrammeList");
        Assert.Equal(count, programmes.Count);
        Do("click " + programmes[0]);
        // The first programme starts at midnight UTC, so its start is that date with ":00-00" for
        // hour and minute.
        string start = DateTime.UtcNow.Date.AddDays(-2).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ":00-00";
        // The duration in minutes is the second slot's start, since the first runs from midnight
        // until it; a second slot starting at "01:30" gives 90.
        int minutes = (int)TimeSpan.Parse(panel.Catalog.Schedules["news2.ex"][1].Start).TotalMinutes;
        // Timeshift address: user, password, duration in minutes, start, then the stream id 102
        // with ".ts".
        Assert.Equal(panel.Url + "/timeshift/alice/alice123/" + minutes + "/" + start + "/102.ts", Game.UMP_Live.Path);
        Do("click UMP_Live");
        Assert.True(Shown("playerToolsCatchup"));
    }

    [Fact]
    public void OnlyArchivedProgrammesMakeCatchupDays()
    {
        // One listing whose start date decides its day; archive and now are written as the
        // has_archive and now_playing flags.
        string Listing(string start, int archive, int now) =>
            "{\"id\":\"1\",\"epg_id\":\"1\",\"title\":\"T" + start + "\",\"lang\":\"en\",\"start\":\"" + start + ":00\",\"end\":\"\",\"description\":\"\",\"channel_id\":\"x\"," +
            "\"start_timestamp\":\"0\",\"stop_timestamp\":\"600\",\"now_playing\":" + now + ",\"has_archive\":" + archive + "}";
        ScreenHandler screens = Game.ScreenHandlerInstance;
        screens.CatchupPanel.SetActive(true);
        // 12 December 2026 is a Saturday: it has one archived listing, Sunday has one archived and
        // one playing, and the 14th has neither.
        string json = "{\"epg_listings\":[" + Listing("2026-12-12 10:00", 1, 0) + "," + Listing("2026-12-12 11:00", 0, 0) + "," +
            Listing("2026-12-13 10:00", 1, 0) + "," + Listing("2026-12-13 11:00", 0, 1) + "," + Listing("2026-12-14 10:00", 0, 0) + "]}";
        Game.StartCoroutine(screens.CreateCatchupDateList(json, 7, "X"));
        Host.Frame();
        // Sunday counts 1, so a listing playing now without an archive is not counted, and a day
        // with no archived listing gets no entry.
        Assert.Equal(new[] { "Saturday", "1", "Sunday", "1" }, Texts("CatchupDateList"));

        Game.StartCoroutine(screens.CreateCatchupDateList("{\"epg_listings\":[" + Listing("2026-12-14 10:00", 0, 1) + "]}", 7, "X"));
        Host.Frame();
        // A lone playing listing without an archive leaves the day list empty.
        Assert.Empty(Texts("CatchupDateList"));
    }

    [Fact]
    public void AboutLinksOpenTheirAddresses()
    {
        Login();
        Do("click ABOUT", "click EMAIL", "click FACEBOOK", "click INSTAGRAM");
        // Only the "open:" lines are compared, and they must come in the order of the clicks.
        Assert.Equal(new[] { "open: mailto:support@player.example", "open: https://www.facebook.com/exampleplayer/", "open: https://www.instagram.com/exampleplayer/" },
            Host.Output.Where(line => line.StartsWith("open: ")));
    }
}
