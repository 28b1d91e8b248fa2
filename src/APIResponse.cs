/*
 * Plain serializable records hold account, server, sort, category, channel, movie, series,
 * episode, EPG and catch-up data, plus per-user favourites and watch positions. DataHandler writes
 * USERDATA, ServerAPIDATA, EPGDATA and FAVDATA with BinaryFormatter, which needs [Serializable] on
 * every class stored inside them, and each of those classes carries it. Categories is the only
 * class with behaviour. After a full list of channels, series or episodes is loaded, a category's
 * Init copies the items that belong to it into that category's own list. The copied items are the
 * same objects as in the full list. TempLive and TempMovSer lack the attribute and hold
 * category_id as an int rather than a string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CATCHUPDATA
{
    public List<Catchup> epg_listings;
}
[Serializable]
public class Catchup
{
    public string id;
    public string epg_id;
    public string title;
    public string lang;
    public string start;
    public string end;
    public string description;
    public string channel_id;
    public string start_timestamp;
    public string stop_timestamp;
    /// <summary>
    /// Kept as ints rather than bools, so code reading these tests numeric values.
    /// </summary>
    public int now_playing;
    public int has_archive;
}



[Serializable]
public class FAVDATA
{
    public List<AvailableChannel> FavMovies;
    public List<AvailableChannel_Stream> FavSeries;
    public List<RecentWatchMovies> RecentWatchMovies;
    public List<RecentWatchEpisode> RecentWatchEpisode;
}
[Serializable]
public class RecentWatchMovies
{
    public int MovieStreamid;
    public float Movietime;
}

[Serializable]
public class RecentWatchEpisode
{
    public int SeriesStreamid;
    public float Seriestime;
    /// <summary>
    /// The episode's series; a file saved before it was kept reads it as 0.
    /// </summary>
    [System.Runtime.Serialization.OptionalField] public int Seriesid;
}

[Serializable]
public class EPGDATA
{
    public List<programme> epgProgramme;
}

[Serializable]
public class programme
{
    public string channel;
    public string start;
    public string stop;
    public string title;
    public string desc;
}

[Serializable]
public class UserInfo
{
    public string nickName;
    public string username;
    public string password;
    public string message;
    public int auth;
    public string status;
    public string exp_date;
    public string is_trial;
    public string active_cons;
    public string created_at;
    public string max_connections;
    public List<string> allowed_output_formats;
}

[Serializable]
public class ServerInfo
{
    public string url;
    public string port;
    public string https_port;
    public string server_protocol;
    public string rtmp_port;
    public string timezone;
    public int timestamp_now;
    public string time_now;
    public bool process;
    public string serverurl;
}

[Serializable]
public class SortData
{
    public int SortChannelCategory;
    public int SortChannels;
    public int SortMovies;
    public int SortSeries;
    public int SortEpisode;
}

[Serializable]
public class USERDATA
{
    public UserInfo user_info;
    public ServerInfo server_info;
    public SortData SortData;
}

[Serializable]
public class ServerAPIDATA
{
    [HideInInspector] public List<Categories> categories_LiveStream;
    [HideInInspector] public List<Categories> categories_Movie;
    [HideInInspector] public List<Categories> categories_SeriesStream;

    [HideInInspector] public List<AvailableChannel> available_channels_LiveStream;
    /// <summary>
    /// Movies share the AvailableChannel type with live channels; only series use
    /// AvailableChannel_Stream.
    /// </summary>
    [HideInInspector] public List<AvailableChannel> available_channele_Movie;
    [HideInInspector] public List<AvailableChannel_Stream> available_channels_SeriesStream;

    /// <summary>
    /// Seasons are held as Categories so Init(List&lt;Episode&gt;) can group episodes under each
    /// one.
    /// </summary>
    [HideInInspector] public List<Categories> categories_Seasons;
    [HideInInspector] public List<Episode> available_episodes;
    

}

[Serializable]
public class AvailableChannel
{
    public int num;
    public string name;
    public string stream_type;
    public int stream_id;
    public string stream_icon;
    public string epg_channel_id;
    public string added;
    public string category_id;
    public string custom_sid;
    public int tv_archive;
    public string direct_source;
    public string container_extension;
    /// <summary>
    /// Starts false; because it is a plain field, a value set at runtime is saved along with the
    /// rest of the object.
    /// </summary>
    public bool isFav = false;
}

[Serializable]
public class AvailableChannel_Stream
{
    public int num;
    public string name;
    public string stream_type;
    public int series_id;
    public string cover;
    public string plot;
    public string cast;
    public string director;
    public string genre;
    public string releaseDate;
    public string last_modified;
    public string rating;
    public List<string> backdrop_path;
    public string youtube_trailer;
    public string episode_run_time;
    public string category_id;
}

[Serializable]
public class Movie
{
    public string category_id;
    public string category_name;
    public int parent_id;
}

[Serializable]
public class Live
{
    public string category_id;
    public string category_name;
    public int parent_id;
}

[Serializable]
public class Categories
{
    public string category_id;
    public string category_name;
    public int parent_id;
    public int id;
    public string name;
    public int season_number; 
    /// <summary>
    /// Start empty, so a category that never ran Init reports zero items rather than null.
    /// </summary>
    public List<AvailableChannel> availableChannel = new List<AvailableChannel>();
    public List<AvailableChannel_Stream> availableChannel_Stream = new List<AvailableChannel_Stream>();
    public List<Episode> availableEpisode = new List<Episode>();

    /// <summary>
    /// Needed because declaring the three-argument constructor removes the implicit parameterless
    /// one.
    /// </summary>
    public Categories()
    {

    }
    public Categories(string category_id, string category_name, int parent_id = 0)
    {
        this.category_id = category_id;
        this.category_name = category_name;
        this.parent_id = parent_id;
    }
    /// <summary>
    /// The Init overloads only pick which list to fill. Each call replaces that list, so the
    /// category reflects the latest full list passed in. The argument must not be null, since
    /// FindAll is called on it.
    /// </summary>
    public void Init(List<AvailableChannel> channels)
    {
        ChannelByCategories(channels);
    }
    public void Init(List<AvailableChannel_Stream> channels)
    {
        ChannelByCategories(channels);
    }
    public void Init(List<Episode> channels)
    {
        ChannelByCategories(channels);
    }
    void ChannelByCategories(List<AvailableChannel> channels)
    {
        // FindAll returns a new list of the matching items in their original order, or an empty
        // list when none match. Comparison is exact and case-sensitive.
        availableChannel = channels.FindAll(x => x.category_id == category_id);
    }
    void ChannelByCategories(List<AvailableChannel_Stream> channels)
    {
        availableChannel_Stream = channels.FindAll(x => x.category_id == category_id);
    }
    void ChannelByCategories(List<Episode> channels)
    {
        // Episodes are grouped by season number as text, so a season category needs its
        // category_id to hold that number. For example, season 2 gives "2", which matches
        // category_id "2" but not "02".
        availableEpisode = channels.FindAll(x => x.season.ToString() == category_id);
    }
}


[Serializable]
public class UserInfos
{
    public string username;
    public string password;
    public int auth;
    public string status;
    public string exp_date;
    public string is_trial;
    public string active_cons;
    public string created_at;
    public string max_connections;
    public List<string> allowed_output_formats;
}

[Serializable]
public class ServerInfos
{
    public string url;
    public string port;
    public string https_port;
    public string server_protocol;
}


[Serializable]
public class Movie_INFO
{
    public Info info;
    public MovieData movie_data;
}

[Serializable]
public class Disposition
{
    public int dub;
    public int original;
    public int comment;
    public int lyrics;
    public int karaoke;
    public int forced;
    public int hearing_impaired;
    public int visual_impaired;
    public int clean_effects;
    public int attached_pic;
    public int timed_thumbnails;
}

[Serializable]
public class Tags
{
    public string language;
    public string handler_name;
}

[Serializable]
public class Video
{
    public int index;
    public string codec_name;
    public string codec_long_name;
    public string profile;
    public string codec_type;
    public string codec_time_base;
    public string codec_tag_string;
    public string codec_tag;
    public int width;
    public int height;
    public int coded_width;
    public int coded_height;
    public int has_b_frames;
    public string sample_aspect_ratio;
    public string display_aspect_ratio;
    public string pix_fmt;
    public int level;
    public string color_range;
    public string color_space;
    public string color_transfer;
    public string color_primaries;
    public string chroma_location;
    public int refs;
    public string is_avc;
    public string nal_length_size;
    public string r_frame_rate;
    public string avg_frame_rate;
    public string time_base;
    public int start_pts;
    public string start_time;
    public int duration_ts;
    public string duration;
    public string bit_rate;
    public string bits_per_raw_sample;
    public string nb_frames;
    public Disposition disposition;
    public Tags tags;
}

[Serializable]
public class Disposition2
{
    public int dub;
    public int original;
    public int comment;
    public int lyrics;
    public int karaoke;
    public int forced;
    public int hearing_impaired;
    public int visual_impaired;
    public int clean_effects;
    public int attached_pic;
    public int timed_thumbnails;
}

[Serializable]
public class Tags2
{
    public string language;
    public string handler_name;
}

[Serializable]
public class Audio
{
    public int index;
    public string codec_name;
    public string codec_long_name;
    public string profile;
    public string codec_type;
    public string codec_time_base;
    public string codec_tag_string;
    public string codec_tag;
    public string sample_fmt;
    public string sample_rate;
    public int channels;
    public string channel_layout;
    public int bits_per_sample;
    public string r_frame_rate;
    public string avg_frame_rate;
    public string time_base;
    public int start_pts;
    public string start_time;
    public int duration_ts;
    public string duration;
    public string bit_rate;
    public string max_bit_rate;
    public string nb_frames;
    public Disposition2 disposition;
    public Tags2 tags;
}
/// <summary>
/// Movie details; duration_secs, bitrate and the ratings are ints, while releasedate and rating
/// stay text.
/// </summary>
[Serializable]
public class Info
{
    public string director;
    public string plot;
    public string cast;
    public string rating;
    public string releasedate;
    public string movie_image;
    public string genre;
    public int duration_secs;
    public Video video;
    public Audio audio;
    public int bitrate;
    public string kinopoisk_url;
    public string name;
    public string o_name;
    public string cover_big;
    public string actors;
    public string description;
    public string age;
    public string rating_mpaa;
    public int rating_kinopoisk;
    public int rating_count_kinopoisk;
    public string country;
    public int episode_run_time;
    public string youtube_trailer;
    public List<string> backdrop_path;
    public int tmdb_id;
}

[Serializable]
public class MovieData
{
    public int stream_id;
    public string name;
    public string added;
    public string category_id;
    public string container_extension;
    /// <summary>
    /// Declared as object, so any value type assigned here must itself be serializable for the
    /// owning object to be saved.
    /// </summary>
    public object custom_sid;
    public string direct_source;
}

[Serializable]
public class Season
{
    public string air_date;
    public int episode_count;
    public int id;
    public string name;
    public string overview;
    public int season_number;
    public string cover;
    public string cover_big;
}

[Serializable]
public class EpisodeInfo
{
    public string name;
    public string cover;
    public string plot;
    public string cast;
    public string director;
    public string genre;
    public string releaseDate;
    public string last_modified;
    public string rating;
    public int rating_5based;
    public List<string> backdrop_path;
    public string youtube_trailer;
    public string episode_run_time;
    public string category_id;
}
[Serializable]
public class Disposition_1
{
    /// <summary>
    /// The @ prefix lets the C# keyword default serve as a field name, so the field is named
    /// default for any serializer that reads field names.
    /// </summary>
    public int @default;
    public int dub;
    public int original;
    public int comment;
    public int lyrics;
    public int karaoke;
    public int forced;
    public int hearing_impaired;
    public int visual_impaired;
    public int clean_effects;
    public int attached_pic;
    public int timed_thumbnails;
}

[Serializable]
public class Tags_1
{
    public string DURATION;
}

[Serializable]
public class Video_1
{
    public int index;
    public string codec_name;
    public string codec_long_name;
    public string profile;
    public string codec_type;
    public string codec_time_base;
    public string codec_tag_string;
    public string codec_tag;
    public int width;
    public int height;
    public int coded_width;
    public int coded_height;
    public int has_b_frames;
    public string sample_aspect_ratio;
    public string display_aspect_ratio;
    public string pix_fmt;
    public int level;
    public string chroma_location;
    public int refs;
    public string quarter_sample;
    public string divx_packed;
    public string r_frame_rate;
    public string avg_frame_rate;
    public string time_base;
    public int start_pts;
    public string start_time;
    public Disposition_1 disposition;
    public Tags tags;
}

[Serializable]
public class Disposition_2
{
    public int @default;
    public int dub;
    public int original;
    public int comment;
    public int lyrics;
    public int karaoke;
    public int forced;
    public int hearing_impaired;
    public int visual_impaired;
    public int clean_effects;
    public int attached_pic;
    public int timed_thumbnails;
}

[Serializable]
public class Tags_2
{
    public string DURATION;
}

[Serializable]
public class Audio_1
{
    public int index;
    public string codec_name;
    public string codec_long_name;
    public string codec_type;
    public string codec_time_base;
    public string codec_tag_string;
    public string codec_tag;
    public string sample_fmt;
    public string sample_rate;
    public int channels;
    public string channel_layout;
    public int bits_per_sample;
    public string r_frame_rate;
    public string avg_frame_rate;
    public string time_base;
    public int start_pts;
    public string start_time;
    public string bit_rate;
    public Disposition_2 disposition;
    public Tags_2 tags;
}

[Serializable]
public class Episode
{
    public string id;
    public int episode_num;
    public string title;
    public string container_extension;
    public Infos info;
    public string custom_sid;
    public int added;
    public int season;
    public string direct_source;
}

[Serializable]
public class Infos
{
    public string movie_image;
    public string plot;
    public string releasedate;
    public double rating;
    public string name;
    public int duration_secs;
    public string duration;
    public int bitrate;
}

[Serializable]
public class SeriesInfo
{
    public Dictionary<string, Episode[]> episodes = new Dictionary<string, Episode[]>();
    public SeriesInfo()
    {

    }
}

public class TempLive
{
    public int category_id;
    public string category_name;
    public int parent_id;

    public TempLive()
    {

    }
}

public class TempMovSer
{
    public int category_id;
    public string category_name;
    public int parent_id;
    public TempMovSer()
    {

    }
}
