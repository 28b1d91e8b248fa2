// Stand-in for a commercial IPTV panel (player_api.php / xmltv.php): answers computed from catalog.json and the clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Panel
{
    /// <summary>
    /// Serves a fake IPTV panel over HttpListener on loopback. Start loads the catalog, picks a
    /// free port when given 0 by briefly binding a TcpListener, and runs Loop, which hands each
    /// request to Handle on its own task. Answer serves PNG files from the images folder and
    /// answers xmltv.php and the player_api.php actions; the guide and every action except the bare
    /// login need a matching username and password. Programme listings repeat each channel's daily
    /// slot list over days counted from the current UTC date, each slot ending where the next
    /// begins. An exception while answering becomes a 500 carrying its message.
    /// </summary>
    public class PanelServer : IDisposable
    {
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        // The series list leaves out what a series has none of (a catalog value of null).
        static readonly JsonSerializerOptions JsonOutSeries = new JsonSerializerOptions(JsonOut) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] ListActions = { "get_live_categories", "get_vod_categories", "get_series_categories", "get_live_streams", "get_vod_streams", "get_series" };
        readonly HttpListener listener = new HttpListener();
        string imageDir;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        public Catalog Catalog { get; set; }
        public bool Gzip { get; set; }
        public bool NumberCategoryIds { get; set; }

        public static PanelServer Start(int port = 0, string catalogPath = null)
        {
            string dir = Path.GetDirectoryName(typeof(PanelServer).Assembly.Location);
            PanelServer server = new PanelServer();
            server.Catalog = Catalog.Load(catalogPath ?? Path.Combine(dir, "catalog.json"));
            server.imageDir = Path.Combine(dir, "images");
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server.Port = port;
            server.listener.Prefixes.Add(server.Url + "/");
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            (int status, string type, byte[] body) reply;
            try
            {
                reply = Answer(context.Request);
            }
            catch (Exception ex)
            {
                reply = (500, "text/plain", Encoding.ASCII.GetBytes(ex.Message));
            }
            try
            {
                context.Response.StatusCode = reply.status;
                context.Response.ContentType = reply.type;
                context.Response.ContentLength64 = reply.body.Length;
                context.Response.OutputStream.Write(reply.body, 0, reply.body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        static (int, string, byte[]) Status(int status)
        {
            return (status, "text/plain", new byte[0]);
        }

        (int, string, byte[]) Answer(HttpListenerRequest request)
        {
            Catalog c = Catalog;
            string path = request.Url.AbsolutePath.TrimStart('/');
            var q = request.QueryString;
            if (path.StartsWith("images/"))
            {
                string file = Path.Combine(imageDir, Path.GetFileName(path));
                return path.EndsWith(".png") && File.Exists(file) ? (200, "image/png", File.ReadAllBytes(file)) : Status(404);
            }
            Account account = c.Accounts.Find(a => a.Username == q["username"] && a.Password == q["password"]);
            if (path == "xmltv.php")
            {
                return account == null ? Status(401) : (200, "application/xml", Encoding.UTF8.GetBytes(Xmltv(c)));
            }
            if (path != "player_api.php")
            {
                return Status(404);
            }
            string action = q["action"];
            if (action == null)
            {
                return Json(account == null ? new { user_info = new { auth = 0 } } : Login(account));
            }
            if (account == null)
            {
                return Status(401);
            }
            object answer;
            switch (action)
            {
                case "get_live_categories": answer = Categories(c.LiveCategories); break;
                case "get_vod_categories": answer = Categories(c.VodCategories); break;
                case "get_series_categories": answer = Categories(c.SeriesCategories); break;
                case "get_live_streams": answer = c.Channels.Select((ch, i) => LiveStream(ch, i)); break;
                case "get_vod_streams": answer = c.Movies.Select((m, i) => VodStream(m, i)); break;
                case "get_series": answer = c.Series.Select((s, i) => SeriesItem(s, i + 1)); break;
                case "get_vod_info": answer = c.Movies.Where(m => m.StreamId.ToString() == q["vod_id"]).Select(VodInfo).FirstOrDefault(); break;
                case "get_series_info": answer = c.Series.Where(s => s.SeriesId.ToString() == q["series_id"]).Select(SeriesInfo).FirstOrDefault(); break;
                case "get_simple_data_table": answer = c.Channels.Where(ch => ch.StreamId.ToString() == q["stream_id"]).Select(ch => Listings(c, ch)).FirstOrDefault(); break;
                default: return Status(400);
            }
            if (answer == null)
            {
                return Status(404);
            }
            (int, string, byte[]) reply = Json(answer, action == "get_series" ? JsonOutSeries : JsonOut);
            if (Gzip && ListActions.Contains(action))
            {
                MemoryStream packed = new MemoryStream();
                using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress))
                {
                    zip.Write(reply.Item3, 0, reply.Item3.Length);
                }
                reply.Item3 = packed.ToArray();
            }
            return reply;
        }

        static (int, string, byte[]) Json(object answer, JsonSerializerOptions options = null)
        {
            return (200, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, options ?? JsonOut)));
        }

        static long Unix(DateTime utc)
        {
            return new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeSeconds();
        }

        static string Clock(int seconds)
        {
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss", Inv);
        }

        string Image(string name)
        {
            return Url + "/images/" + name + ".png";
        }

        object Login(Account a)
        {
            DateTime now = DateTime.UtcNow;
            string status = a.Disabled ? "Disabled" : a.ExpDate != null && long.Parse(a.ExpDate, Inv) < Unix(now) ? "Expired" : "Active";
            return new
            {
                user_info = new
                {
                    username = a.Username, password = a.Password, message = a.Message, auth = 1, status, exp_date = a.ExpDate,
                    is_trial = "0", active_cons = "0", created_at = a.CreatedAt, max_connections = "1", allowed_output_formats = new[] { "m3u8", "ts" }
                },
                server_info = new
                {
                    url = "127.0.0.1", port = Port.ToString(Inv), https_port = "", server_protocol = "http", rtmp_port = "", timezone = "UTC",
                    timestamp_now = Unix(now), time_now = now.ToString("yyyy-MM-dd HH:mm:ss", Inv), process = true
                }
            };
        }

        IEnumerable<object> Categories(List<Category> list)
        {
            return list.Select(x => NumberCategoryIds
                ? (object)new { category_id = int.Parse(x.Id, Inv), category_name = x.Name, parent_id = 0 }
                : new { category_id = x.Id, category_name = x.Name, parent_id = 0 });
        }

        object LiveStream(Channel ch, int i)
        {
            return new
            {
                num = i + 1, name = ch.Name, stream_type = "live", stream_id = ch.StreamId, stream_icon = Image(ch.Icon), epg_channel_id = ch.EpgId,
                added = ch.Added, category_id = ch.CategoryId, custom_sid = "", tv_archive = ch.ArchiveDays > 0 ? 1 : 0, direct_source = "",
                tv_archive_duration = ch.ArchiveDays
            };
        }

        object VodStream(MovieEntry m, int i)
        {
            return new
            {
                num = i + 1, name = m.Name, stream_type = "movie", stream_id = m.StreamId, stream_icon = Image(m.Icon), rating = m.Rating,
                added = m.Added, category_id = m.CategoryId, container_extension = m.ContainerExtension, custom_sid = "", direct_source = ""
            };
        }

        object SeriesItem(SeriesEntry s, int num)
        {
            return new
            {
                num, name = s.Name, series_id = s.SeriesId, cover = Image(s.Cover), plot = s.Plot, cast = s.Cast, director = s.Director,
                genre = s.Genre, releaseDate = s.ReleaseDate, last_modified = s.Added, rating = s.Rating,
                rating_5based = (int)Math.Round(double.Parse(s.Rating, Inv) / 2), backdrop_path = new string[0], youtube_trailer = "",
                episode_run_time = s.EpisodeRunTime, category_id = s.CategoryId
            };
        }

        object VodInfo(MovieEntry m)
        {
            return new
            {
                info = new
                {
                    name = m.Name, o_name = m.Name, plot = m.Plot, description = m.Plot, genre = m.Genre, director = m.Director, cast = m.Cast,
                    actors = m.Cast, rating = m.Rating, releasedate = m.ReleaseDate, duration = Clock(m.DurationSecs), duration_secs = m.DurationSecs,
                    movie_image = Image(m.Icon), cover_big = Image(m.Icon), country = m.Country, backdrop_path = new string[0], youtube_trailer = "",
                    episode_run_time = m.DurationSecs / 60, tmdb_id = 0, bitrate = 0
                },
                movie_data = new
                {
                    stream_id = m.StreamId, name = m.Name, added = m.Added, category_id = m.CategoryId,
                    container_extension = m.ContainerExtension, custom_sid = "", direct_source = ""
                }
            };
        }

        object SeriesInfo(SeriesEntry s)
        {
            return new
            {
                seasons = s.Seasons.Select(se => new
                {
                    air_date = se.AirDate, episode_count = se.Episodes.Count, id = s.SeriesId * 10 + se.SeasonNumber, name = se.Name,
                    overview = se.Overview, season_number = se.SeasonNumber, cover = Image(s.Cover), cover_big = Image(s.Cover)
                }),
                info = SeriesItem(s, 0),
                episodes = s.Seasons.ToDictionary(se => se.SeasonNumber.ToString(Inv), se => se.Episodes.Select(e => new
                {
                    id = e.Id, episode_num = e.EpisodeNum, title = e.Title, container_extension = e.ContainerExtension,
                    info = new
                    {
                        movie_image = Image(s.Cover), plot = e.Plot, releasedate = e.ReleaseDate, rating = e.Rating, name = e.Title,
                        duration_secs = e.DurationSecs, duration = Clock(e.DurationSecs), bitrate = 0
                    },
                    custom_sid = "", added = s.Added, season = se.SeasonNumber, direct_source = ""
                }))
            };
        }

        // The programmes of the days [first, first + days) from the channel's daily schedule; each runs until the next starts.
        static IEnumerable<(DateTime start, DateTime stop, Slot slot)> Programmes(Catalog c, string epgId, DateTime first, int days)
        {
            List<Slot> day;
            if (epgId == null || !c.Schedules.TryGetValue(epgId, out day) || day.Count == 0)
            {
                yield break;
            }
            for (DateTime date = first; date < first.AddDays(days); date = date.AddDays(1))
            {
                for (int i = 0; i < day.Count; i++)
                {
                    DateTime stop = i + 1 < day.Count ? date + TimeSpan.Parse(day[i + 1].Start, Inv) : date.AddDays(1) + TimeSpan.Parse(day[0].Start, Inv);
                    yield return (date + TimeSpan.Parse(day[i].Start, Inv), stop, day[i]);
                }
            }
        }

        object Listings(Catalog c, Channel ch)
        {
            DateTime now = DateTime.UtcNow;
            return new
            {
                epg_listings = Programmes(c, ch.EpgId, now.Date.AddDays(-ch.ArchiveDays), ch.ArchiveDays + 1).Select(p => new
                {
                    id = ch.StreamId.ToString(Inv) + Unix(p.start).ToString(Inv), epg_id = ch.StreamId.ToString(Inv), title = p.slot.Title, lang = "en",
                    start = p.start.ToString("yyyy-MM-dd HH:mm:ss", Inv), end = p.stop.ToString("yyyy-MM-dd HH:mm:ss", Inv), description = p.slot.Desc,
                    channel_id = ch.EpgId, start_timestamp = Unix(p.start).ToString(Inv), stop_timestamp = Unix(p.stop).ToString(Inv),
                    now_playing = p.start <= now && now < p.stop ? 1 : 0, has_archive = ch.ArchiveDays > 0 && p.stop <= now ? 1 : 0
                })
            };
        }

        static string Xmltv(Catalog c)
        {
            List<Channel> guide = c.Channels.Where(ch => ch.EpgId != null).GroupBy(ch => ch.EpgId).Select(g => g.First()).ToList();
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<tv generator-info-name=\"panel\">\n");
            foreach (Channel ch in guide)
            {
                xml.Append("<channel id=\"" + SecurityElement.Escape(ch.EpgId) + "\"><display-name>" + SecurityElement.Escape(ch.Name) + "</display-name></channel>\n");
            }
            foreach (Channel ch in guide)
            {
                foreach (var p in Programmes(c, ch.EpgId, DateTime.UtcNow.Date.AddDays(-1), 3))
                {
                    xml.Append("<programme start=\"" + p.start.ToString("yyyyMMddHHmmss", Inv) + " +0000\" stop=\"" + p.stop.ToString("yyyyMMddHHmmss", Inv)
                        + " +0000\" channel=\"" + SecurityElement.Escape(ch.EpgId) + "\"><title>" + SecurityElement.Escape(p.slot.Title)
                        + "</title>" + (p.slot.Desc == null ? "" : "<desc>" + SecurityElement.Escape(p.slot.Desc) + "</desc>") + "</programme>\n");
                }
            }
            return xml.Append("</tv>\n").ToString();
        }
    }

    // The panel's data as loaded from catalog.json (snake_case keys); tests may change it while the server runs.
    public class Catalog
    {
        public List<Account> Accounts = new List<Account>();
        public List<Category> LiveCategories = new List<Category>();
        public List<Category> VodCategories = new List<Category>();
        public List<Category> SeriesCategories = new List<Category>();
        public List<Channel> Channels = new List<Channel>();
        public Dictionary<string, List<Slot>> Schedules = new Dictionary<string, List<Slot>>();
        public List<MovieEntry> Movies = new List<MovieEntry>();
        public List<SeriesEntry> Series = new List<SeriesEntry>();

        public static Catalog Load(string path)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
            return JsonSerializer.Deserialize<Catalog>(File.ReadAllText(path), options);
        }
    }

    public class Account
    {
        public string Username, Password, Message, ExpDate, CreatedAt;
        public bool Disabled;
    }

    public class Category
    {
        public string Id, Name;
    }

    public class Channel
    {
        public int StreamId, ArchiveDays;
        public string Name, CategoryId, EpgId, Icon, Added;
    }

    // One programme of a daily schedule: start "HH:mm" (UTC), running until the next one starts.
    public class Slot
    {
        public string Start, Title, Desc;
    }

    public class MovieEntry
    {
        public int StreamId, DurationSecs;
        public string Name, CategoryId, ContainerExtension, Icon, Added, Genre, Rating, Plot, Director, Cast, ReleaseDate, Country;
    }

    public class SeriesEntry
    {
        public int SeriesId;
        public string Name, CategoryId, Cover, Added, Genre, Rating, EpisodeRunTime, Plot, Director, Cast, ReleaseDate;
        public List<SeasonEntry> Seasons = new List<SeasonEntry>();
    }

    public class SeasonEntry
    {
        public int SeasonNumber;
        public string Name, AirDate, Overview;
        public List<EpisodeEntry> Episodes = new List<EpisodeEntry>();
    }

    public class EpisodeEntry
    {
        public int EpisodeNum, DurationSecs;
        public double Rating;
        public string Id, Title, ContainerExtension, Plot, ReleaseDate;
    }
}
