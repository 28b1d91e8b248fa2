using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>
/// Log in, saved accounts, the cached lists, the dashboard and the guide.
/// </summary>
public class AccountTests : SceneTest
{
    /// <summary>
    /// The installed guide is expected to hold three entries for every slot of every channel's day
    /// schedule; with two schedules of 4 and 5 slots this gives 3 × 9 = 27.
    /// </summary>
    int GuideCount => 3 * panel.Catalog.Schedules.Values.Sum(day => day.Count);

    [Fact]
    public void LoginAddsTheAccountFetchesTheListsAndInstallsTheGuide()
    {
        Assert.True(Shown("LoginPanel"));
        // A password holding &, a space, # and + checks that it is escaped in the stream address:
        // "p&ss word#1+2" must appear as "p%26ss%20word%231%2B2".
        panel.Catalog.Accounts[0].Password = "p&ss word#1+2";
        // The one-second wait lets the progress dialog open; Host.Run(9) then gives the user,
        // channel and guide downloads time to finish.
        Do("type UserName_InputField alice", "type Password_InputField p&ss word#1+2", "type Link_InputField " + panel.Url, "click LOGIN", "wait 1");
        Assert.True(Shown("DialogProgress"));
        Host.Run(9);

        // The three toasts must come in this order: account saved, lists fetched, guide installed
        // with its entry count.
        Assert.Equal(new[] { "User added successfully", "Channels updated successfully", "EPG installed - " + GuideCount }, Toasts());
        Assert.False(Shown("DialogProgress"));
        Assert.True(Shown("DashboardPanel"));
        Assert.False(Shown("LoginPanel"));
        USERDATA saved = DataHandler.GetUsersdata()["alice127.0.0.1"];
        Assert.Equal(panel.Url, saved.server_info.serverurl);
        Assert.Equal("Developer", saved.user_info.nickName);
        Assert.Equal(GuideCount, DataHandler.GetEpgData("alice127.0.0.1").epgProgramme.Count);
        Do("click LIVE TV", "click News", "click NEWS ONE");
        Assert.Equal(panel.Url + "/alice/p%26ss%20word%231%2B2/101", Game.UMP_Live.Path);
    }

    [Theory]
    [InlineData("alice", "wrong", null, "Invalid username or password")]
    [InlineData("bob", "bob123", null, "Your account has expired")]
    [InlineData("carol", "carol123", null, "Your account has been disabled. Contact support.")]
    [InlineData("alice", "alice123", "http://127.0.0.1:1", "Connection refused")]
    public void ARefusedLoginToastsWhyAndLeavesLoginUsable(string user, string password, string link, string toast)
    {
        // Every row is a login the server or the network refuses; port 1 on the local host has
        // nothing listening, so the last row fails to connect at all.
        Login(user, password, link);

        // Contains rather than Equal, because the text may carry more than the reason, but exactly
        // one toast must appear.
        Assert.Contains(toast, Toasts().Single());
        Assert.True(Game.UIControllerInstance.LoginBTN.interactable);
        Assert.False(Shown("ProgressBar"));
        Assert.True(Shown("LoginPanel"));
        // A refused login must leave nothing saved and the login button usable again.
        Assert.Empty(DataHandler.GetUsersdata());
    }

    [Fact]
    public void SavedAccountsLogInFromTheCacheAndCanBeDeleted()
    {
        panel.Catalog.Accounts[0].Password = "p&ss word#1+2";
        Login("alice", "p&ss word#1+2");
        Restart(true);
        Assert.True(Shown("ManageUserPanel"));
        Assert.True(Shown("Home") && Shown("127.0.0.1") && Shown("alice") && Shown("(last used)"));

        // The cached account still asks the server, so a changed server password makes the saved
        // login fail.
        panel.Catalog.Accounts.Find(a => a.Username == "alice").Password = "changed";
        Do("click alice", "wait 2");
        Assert.Equal(new[] { "Invalid username or password" }, Toasts());

        panel.Catalog.Accounts.Find(a => a.Username == "alice").Password = "p&ss word#1+2";
        Do("click alice", "wait 5");
        Assert.Equal("EPG installed - " + GuideCount, Toasts().Last());
        // A login from the cache installs the guide but does not fetch the lists again; the 9 live
        // channels come from the saved copy.
        Assert.DoesNotContain("Channels updated successfully", Toasts());
        Assert.True(Shown("DashboardPanel"));
        Assert.Equal(9, Game.CurrentUserChannels.available_channels_LiveStream.Count);

        // Right-click asks for confirmation: No keeps the account, Yes removes it, and the list is
        // checked again after one host frame.
        Do("click SWITCH USER", "rclick alice", "click No");
        Assert.True(Shown("alice"));
        Do("rclick alice", "click Yes");
        Host.Frame();
        Assert.False(Shown("alice"));
        Assert.Empty(DataHandler.GetUsersdata());
    }

    [Fact]
    public void ListsAreCachedWithFavouritesFirstAndUncategorisedLast()
    {
        // The seeded favourites mix ids that the catalog has (1003, 1002, 50102) with ids it lacks
        // (9999, 9998, 9997); after the lists are cached only the first kind may remain.
        DataHandler.SaveFav(new Dictionary<string, FAVDATA>
        {
            ["alice127.0.0.1"] = new FAVDATA
            {
                FavMovies = new List<AvailableChannel> { new AvailableChannel { stream_id = 1003, name = "Iron Bridge" }, new AvailableChannel { stream_id = 9999 } },
                FavSeries = new List<AvailableChannel_Stream> { new AvailableChannel_Stream { series_id = 9999 } },
                RecentWatchMovies = new List<RecentWatchMovies> { new RecentWatchMovies { MovieStreamid = 1002, Movietime = 5000 }, new RecentWatchMovies { MovieStreamid = 9998 } },
                RecentWatchEpisode = new List<RecentWatchEpisode> { new RecentWatchEpisode { SeriesStreamid = 50102, Seriesid = 501 }, new RecentWatchEpisode { SeriesStreamid = 9997, Seriesid = 9999 } }
            }
        });
        panel.Catalog.Series.ForEach(s => s.EpisodeRunTime = null);
        Login();

        ServerAPIDATA cached = DataHandler.GetChannelInfo("alice127.0.0.1");
        // FAVOURITES is always first and UNCATEGORIES last, so index 1 is News and index 4 holds
        // the one channel without a category.
        Assert.Equal(new[] { "FAVOURITES", "News", "Sports", "Kids", "UNCATEGORIES" }, cached.categories_LiveStream.Select(c => c.category_name));
        Assert.Equal(new[] { "News One", "News Two", "World Report" }, cached.categories_LiveStream[1].availableChannel.Select(c => c.name));
        Assert.Equal("Info Channel", cached.categories_LiveStream[4].availableChannel.Single().name);
        Assert.Equal(new[] { "FAVOURITES", "Action", "Drama", "UNCATEGORIES" }, cached.categories_Movie.Select(c => c.category_name));
        // Index 2 is Drama, which must hold movies 1004 and 1005 in that order.
        Assert.Equal(new[] { 1004, 1005 }, cached.categories_Movie[2].availableChannel.Select(c => c.stream_id));
        Assert.Equal(new[] { "Harbor Watch" }, cached.categories_SeriesStream[1].availableChannel_Stream.Select(c => c.name));
        FAVDATA fav = DataHandler.GetFavData("alice127.0.0.1");
        Assert.Equal(new[] { 1003 }, fav.FavMovies.Select(m => m.stream_id));
        Assert.Empty(fav.FavSeries);
        Assert.Equal(new[] { 1002 }, fav.RecentWatchMovies.Select(m => m.MovieStreamid));
        Assert.Equal(new[] { 50102 }, fav.RecentWatchEpisode.Select(e => e.SeriesStreamid));
        // The live user's lists carry the pruned favourites too, in their FAVOURITES category.
        Assert.Equal(new[] { 1003 }, Game.CurrentUserChannels.categories_Movie[0].availableChannel.Select(m => m.stream_id));
    }

    /// <summary>
    /// Each row flips both panel options, so both the gzip body and the numeric category ids are
    /// tried once.
    /// </summary>
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void GzipBodiesAndNumberCategoryIdsGiveTheSameLists(bool gzip, bool numberIds)
    {
        panel.Gzip = gzip;
        panel.NumberCategoryIds = numberIds;
        // An accented channel name checks that the body is read as UTF-8 whether or not it came
        // compressed.
        panel.Catalog.Channels[0].Name = "Nouvelles Été";
        Login();

        Assert.Equal("Channels updated successfully", Toasts()[1]);
        // Counts in category order with the empty FAVOURITES first; they add up to the 9 live
        // channels.
        Assert.Equal(new[] { 0, 3, 3, 2, 1 }, Game.CurrentUserChannels.categories_LiveStream.Select(c => c.availableChannel.Count));
        Assert.Equal(new[] { 0, 3, 2, 0 }, Game.CurrentUserChannels.categories_Movie.Select(c => c.availableChannel.Count));
        // The category id must reach the lists as the string "1" even when the panel sends it as a
        // number.
        Assert.Equal("1", Game.CurrentUserChannels.categories_LiveStream[1].category_id);
        Assert.Equal("Nouvelles Été", Game.CurrentUserChannels.available_channels_LiveStream[0].name);
    }

    [Fact]
    public void ALaterDayFetchesAgainAndAFailedFetchLeavesTheUpdateDue()
    {
        Login();
        Restart(true);
        // A stamp two days old makes the daily update due on the next login from the cache.
        PlayerPrefs.SetString("ChannelAutoUpdate", DateTime.Now.AddDays(-2).ToString());
        // The catalog had 5 movies (3 Action, 2 Drama); after removing one the re-fetched cache
        // must hold 4.
        panel.Catalog.Movies.RemoveAt(0);
        Do("click alice", "wait 10");
        Assert.Contains("Channels updated successfully", Toasts());
        Assert.Equal(4, DataHandler.GetChannelInfo("alice127.0.0.1").available_channele_Movie.Count);

        panel.Catalog.Accounts.Find(a => a.Username == "alice").Password = "changed";
        // The update is started directly with a password the server now rejects, so the fetch
        // fails with 401.
        Game.ScreenHandlerInstance.CheckUpdation(true, true);
        Host.Run(2);
        Assert.Equal("401 Unauthorized", Toasts().Last());
        Assert.False(Shown("DialogProgress"));
        // A failed fetch must not move the stamp forward: it stays more than 23 hours old, so the
        // update is still due.
        Assert.True(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("ChannelAutoUpdate")) > TimeSpan.FromHours(23));
    }

    [Fact]
    public void DashboardShowsTheClockAndExpiryAndSwitchesUser()
    {
        Login("dave", "dave123");
        // The clock may show the previous minute when the minute turns between drawing it and this
        // check.
        Assert.Contains(Text("Dasboard_TimeTxt"), new[] { DateTime.Now.ToString("HH:mm"), DateTime.Now.AddMinutes(-1).ToString("HH:mm") });
        Assert.Equal("Expiration : Unlimited", Text("Dasboard_ExpDateTxt"));

        Do("click SWITCH USER");
        Assert.True(Shown("ManageUserPanel") && Shown("dave"));
        Do("click ADD USER");
        Login();
        // Adding a second user replaces the dashboard details: alice's expiry stamp 1924992000
        // shows as a formatted date.
        Assert.Equal("Expiration : " + UIController.UnixTimeStampToDateTime(1924992000).ToString("MMMM dd,yyyy"), Text("Dasboard_ExpDateTxt"));
    }

    [Fact]
    public void EpgButtonInstallsTheGuideAgain()
    {
        Login();
        // With the saved guide file gone and one programme lacking a description, the EPG button
        // must install the full guide again.
        File.Delete(Path.Combine(data, "EPGDATABASE.bin"));
        panel.Catalog.Schedules["news1.ex"][1].Desc = null;
        Host.Output.Clear();
        Do("click EPG", "wait 3");

        Assert.Equal(new[] { "EPG installed - " + GuideCount }, Toasts());
        List<programme> guide = DataHandler.GetEpgData("alice127.0.0.1").epgProgramme;
        Assert.Equal(GuideCount, guide.Count);
        // The first news1.ex entry of the new guide carries the title of that schedule's first
        // slot.
        Assert.Equal(panel.Catalog.Schedules["news1.ex"][0].Title, guide.First(p => p.channel == "news1.ex").title);
    }
}
