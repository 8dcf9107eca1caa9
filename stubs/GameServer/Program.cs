// Stands in for the game's server (analytics and leaderboard): answers on 127.0.0.1 what
// AnalyticsClient and ScoreClient call; any other call gets 404. The devices and their events
// are kept in the storage file, when one is given, so a restart knows its players.
// Usage: GameServer [port] [storage file] (else GAME_SERVER_PORT, else 0 = a free port; else
// GAME_SERVER_STORE, else memory only); serves until killed.
// Standard output: first "listening http://127.0.0.1:PORT/", then one line a request:
// "METHOD /path?query STATUS", and for a batch the event names after it, comma-separated.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "0");
if (port == 0) {
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
}
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.WriteLine("listening http://127.0.0.1:" + port + "/");

string store = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_STORE");
var stored = new JsonSerializerOptions { IncludeFields = true };
var devices = File.Exists(store) ? JsonSerializer.Deserialize<Dictionary<string, Device>>(File.ReadAllText(store), stored)
    : new Dictionary<string, Device>();
while (true) {
    HttpListenerContext ctx = listener.GetContext();
    HttpListenerRequest req = ctx.Request;
    string[] p = req.Url.AbsolutePath.Trim('/').Split('/');
    bool api = p.Length >= 4 && p[0] == "api" && p[1] == "v1";
    int status = 404;
    string body = "not found", names = "";
    try {
        if (api && p.Length == 4 && p[2] == "register" && req.HttpMethod == "GET") {
            if (!devices.ContainsKey(p[3])) {
                devices[p[3]] = new Device { id = devices.Count + 1 };
                save();
            }
            status = 200;
            body = "registered";
        } else if (api && p.Length == 5 && p[2] == "event" && p[4] == "batch" && req.HttpMethod == "POST") {
            string text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            var events = JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(text)["events"];
            names = " " + string.Join(",", events.Select(e => e.GetValueOrDefault("event_name")));
            if (devices.TryGetValue(p[3], out Device d)) {
                // event_guid marks an event sent again after a failed batch: kept once.
                foreach (var e in events) {
                    if (!e.TryGetValue("event_guid", out string guid) || d.guids.Add(guid)) {
                        d.events.Add(e);
                    }
                }
                save();
                status = 200;
                body = "stored " + events.Count;
            } else {
                status = 403;
                body = "device not registered";
            }
        } else if (api && p.Length == 4 && p[2] == "score" && req.HttpMethod == "GET") {
            body = score(p[3], int.Parse(req.QueryString["count"]), int.Parse(req.QueryString["page"]));
            status = 200;
        }
    } catch (Exception e) {
        status = 400;
        body = e.Message;
    }
    // Logged before answering, so a caller that has the answer finds the line already written.
    Console.WriteLine(req.HttpMethod + " " + req.RawUrl + " " + status + names);
    try {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = status == 200 && p[2] == "score" ? "application/json" : "text/plain";
        ctx.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
        ctx.Response.Close();
    } catch (Exception) {
        // The listener answered itself (e.g. 411 for a POST without a length) or the caller left.
    }
}

// Written after every change, so stopping the stand-in loses nothing.
void save() {
    if (!string.IsNullOrEmpty(store)) {
        File.WriteAllText(store, JsonSerializer.Serialize(devices, stored));
    }
}

// Players not excluded, ranked by score (earlier registration first on a tie). playerPosition is
// -1 for an excluded asker, 0 for one not ranked; page -1 = the asker's page; pages clamp to 1..totalPage.
string score(string uuid, int count, int page) {
    var ranked = devices.Where(kv => !kv.Value.excluded()).OrderByDescending(kv => kv.Value.score())
        .ThenBy(kv => kv.Value.id).Select(kv => kv.Key).ToList();
    int position = devices.TryGetValue(uuid, out Device me) && me.excluded() ? -1 : ranked.IndexOf(uuid) + 1;
    int totalPage = Math.Max(1, (ranked.Count + count - 1) / count);
    if (page == -1) {
        page = position > 0 ? (position - 1) / count + 1 : 1;
    }
    page = Math.Clamp(page, 1, totalPage);
    var profiles = ranked.Skip((page - 1) * count).Take(count).Select((id, i) => {
        Device d = devices[id];
        return new {
            user_id = (long)d.id,
            position = (page - 1) * count + i + 1,
            score = d.score(),
            name = d.latest("username") ?? "",
            imageId = int.TryParse(d.latest("image_id"), out int image) ? image : 61,
            properties = new[] {
                new { key = "Очки", value = d.score().ToString(), type = "int" },
                new { key = "Пройдено квестов", value = d.passedQuests().ToString(), type = "int" }
            }
        };
    }).ToList();
    return JsonSerializer.Serialize(new { totalPlayers = ranked.Count, totalPage, page, playerPosition = position, profiles },
        new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
}

class Device {
    public int id;
    public List<Dictionary<string, string>> events = new List<Dictionary<string, string>>();
    public HashSet<string> guids = new HashSet<string>();

    /// <summary>The newest value (by cdate) of a parameter in the stored events, or null.</summary>
    public string latest(string key) {
        return events.Where(e => e.ContainsKey(key))
            .OrderBy(e => double.Parse(e.GetValueOrDefault("cdate", "0"), CultureInfo.InvariantCulture))
            .LastOrDefault()?[key];
    }

    /// <summary>current_total_score rides on the quest-passed and version_updated events.</summary>
    public int score() {
        return int.TryParse(latest("current_total_score"), out int s) ? s : 0;
    }

    /// <summary>Quests with a quest-passed event (the one carrying "score").</summary>
    public int passedQuests() {
        return events.Where(e => e.ContainsKey("score")).Select(e => e.GetValueOrDefault("questName")).Distinct().Count();
    }

    /// <summary>The game warns at the first INCOME_CHEATING and excludes from the rating on a repeat.</summary>
    public bool excluded() {
        return events.Count(e => e.GetValueOrDefault("event_name") == "INCOME_CHEATING") >= 2;
    }
}
