/*
 * End-to-end tests that drive the example's scene through text commands, such as typing, clicking
 * and waiting, and then read back the visible texts and the player's state. Each test logs in
 * against the panel server, browses a category, narrows it with a search, opens the info panel and
 * plays a title. It then leaves the player, reads the resume position stored through DataHandler
 * and checks that playing the title again starts from about that position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Movies and series, their info, playing and resuming.
/// </summary>
public class VodTests : SceneTest
{
    [Fact]
    public void MoviesShowTheirDetailsPlayAndResume()
    {
        // Seeded before login under the username followed by the server URL, the same key
        // SceneTest.Key forms, so the seeded favourite appears as soon as the user logs in.
        DataHandler.SaveFav(new Dictionary<string, FAVDATA>
        {
            ["alice127.0.0.1"] = new FAVDATA
            {
                FavMovies = new List<AvailableChannel> { new AvailableChannel { stream_id = 1004, name = "Quiet River", container_extension = "mp4" } },
                FavSeries = new List<AvailableChannel_Stream>(), RecentWatchMovies = new List<RecentWatchMovies>(), RecentWatchEpisode = new List<RecentWatchEpisode>()
            }
        });
        Login();
        Do("click MOVIES");
        // Each category name is followed by its count, so the one seeded favourite shows as
        // FAVOURITES 1.
        Assert.Equal(new[] { "FAVOURITES", "1", "Action", "3", "Drama", "2", "UNCATEGORIES", "0" }, Texts("MovieCategoryList"));
        Do("click Action");
        Assert.Equal(new[] { "FAST LANE", "NIGHT CHASE", "IRON BRIDGE" }, Texts("MovieGrid"));
        // The search narrows only the open Action category, and the lowercase "chase" still
        // matches "NIGHT CHASE".
        Do("type SearchMovInputField chase");
        Assert.Equal(new[] { "NIGHT CHASE" }, Texts("MovieGrid"));

        Do("hover NIGHT CHASE", "click INFO", "wait 1");
        Assert.True(Shown("MovieInfo"));
        var movie = panel.Catalog.Movies.Find(m => m.StreamId == 1002);
        // Genre and plot come from the panel's catalog, while the rating and duration are compared
        // with fixed texts.
        Assert.Equal(new[] { "Night Chase", movie.Genre, "6.8", "01:38:00", movie.Plot }, new[] { "MovieName", "MovieGenre", "MovieRating", "MovieDuration", "MoviePlot" }.Select(Text));

        Do("click WATCH", "wait 5", "click UMP_Live");
        // The stream path is built from the panel URL, the user's credentials, the stream id and
        // the movie's own container extension.
        Assert.Equal(panel.Url + "/movie/alice/alice123/1002.mkv", Game.UMP_Live.Path);
        Assert.True(Shown("playerToolsMovies"));
        Do("click BACK");
        // Leaving with BACK stores the position, and the five-second wait puts it between 5000 and
        // 5300.
        float saved = DataHandler.GetFavData("alice127.0.0.1").RecentWatchMovies.Single(r => r.MovieStreamid == 1002).Movietime;
        Assert.InRange(saved, 5000, 5300);
        Do("click CLOSE", "click NIGHT CHASE");
        // Opening the movie again resumes within 100 of the stored position.
        Assert.InRange(Game.UMP_Live.Time, saved, saved + 100);

        Do("click UMP_Live", "click BACK", "click FAVOURITES", "click QUIET RIVER");
        Assert.Equal(panel.Url + "/movie/alice/alice123/1004.mp4", Game.UMP_Live.Path);
        // The favourite has no stored position, so it starts near zero and uses its own mp4
        // extension.
        Assert.InRange(Game.UMP_Live.Time, 0, 100);
    }

    [Fact]
    public void SeriesOpenTheirSeasonsAndEpisodesPlayAndResume()
    {
        Login();
        Do("click SERIES");
        Assert.Equal(new[] { "FAVOURITES", "0", "Crime", "1", "Comedy", "1", "UNCATEGORIES", "0" }, Texts("SeriesCategoryList"));
        Do("click Comedy", "type SearchSeriesInputField harbor");
        // Harbor Watch belongs to Crime, so searching for it inside Comedy finds nothing.
        Assert.Empty(Texts("SeriesGrid"));
        Do("click Crime", "type SearchSeriesInputField harbor");
        Assert.Equal(new[] { "HARBOR WATCH" }, Texts("SeriesGrid"));

        Do("hover HARBOR WATCH", "click INFO", "wait 1");
        Assert.True(Shown("SeriesInfo"));
        Assert.Equal("Harbor Watch", Text("SeriesName"));
        Assert.Equal(panel.Catalog.Series[0].Plot, Text("SeriesPlot"));
        Assert.Equal("2 SEASONS", Text("SeasonsText"));
        Do("click CLOSE", "click HARBOR WATCH", "wait 1");
        Assert.True(Shown("EpisodePanel"));
        // Each season is followed by its episode count.
        Assert.Equal(new[] { "SEASON 1", "3", "SEASON 2", "2" }, Texts("SeasonList"));

        Do("click SEASON 1");
        Assert.Equal("SEASON 1", Text("Episodeheading"));
        Assert.Equal(new[] { "The Pier", "Low Tide", "Fog Horn" }, Texts("EpisodeList"));
        Do("type SearchEpisodeInputField tide");
        Assert.Equal(new[] { "Low Tide" }, Texts("EpisodeList"));
        Do("click Low Tide", "wait 4");
        Assert.Equal(panel.Url + "/series/alice/alice123/50102.mp4", Game.UMP_Live.Path);
        Do("click UMP_Live", "click BACK");
        float saved = DataHandler.GetFavData("alice127.0.0.1").RecentWatchEpisode.Single(r => r.SeriesStreamid == 50102).Seriestime;
        Assert.InRange(saved, 4000, 4300);
        // After this update check and eight seconds of host time, the episode must still resume
        // from the stored position.
        Game.ScreenHandlerInstance.CheckUpdation(true, false);
        Host.Run(8);
        Do("click Low Tide");
        Assert.InRange(Game.UMP_Live.Time, saved, saved + 100);
    }
}
