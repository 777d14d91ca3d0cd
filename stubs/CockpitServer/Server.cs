// A plain stand-in for the game's server: the REST paths the Cockpit client calls, answered from memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CockpitServer
{
    public class Server
    {
        delegate JObject Handler(Match path, JObject body);

        readonly HttpListener listener = new HttpListener();
        JObject data;
        readonly string dataFile;
        DateTime dataTime;
        readonly List<(string Method, Regex Path, bool Auth, Handler Handle)> routes;
        readonly Dictionary<string, int> devices = new Dictionary<string, int>();
        readonly Dictionary<string, int> gameIds = new Dictionary<string, int>();
        Thread loop;

        public int Port { get; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
        public int TokenLifetimeSeconds = 3600;
        // Called with "<METHOD> <path> -> <http code> <status>" after each answer.
        public Action<string> Log;

        // What clients did; guarded by lock(server) while requests are handled.
        public readonly List<string> Requests = new List<string>();             // "METHOD path"
        public readonly Dictionary<string, long> Tokens = new Dictionary<string, long>(); // token → expiry (unix s)
        public readonly Dictionary<int, JObject> Users = new Dictionary<int, JObject>(); // id → last registration/update body
        public readonly List<JObject> LoginLogs = new List<JObject>();          // bodies with "userId", "gameId"
        public readonly List<JObject> PromotionLogs = new List<JObject>();      // bodies with "userId", "gameId"
        public int Registrations { get; private set; }                          // POST rest/users/ answered (new or known device)
        public int TokensIssued { get { lock (this) return Tokens.Count; } }

        public Server(int port) : this(port, (JObject)null) { }

        public Server(int port, string dataFile) : this(port, dataFile == null ? new JObject() : JObject.Parse(File.ReadAllText(dataFile)))
        {
            this.dataFile = dataFile;
            if (dataFile != null) dataTime = File.GetLastWriteTimeUtc(dataFile);
        }

        public Server(int port, JObject data)
        {
            Port = port;
            this.data = data ?? new JObject();
            listener.Prefixes.Add(Url);
            const string user = "^rest/users/(\\d+)/games/(\\d+)/";
            routes = new List<(string, Regex, bool, Handler)>
            {
                ("POST", new Regex("^rest/auth/$"), false, Auth),
                ("GET", new Regex("^rest/games/([^/]+)/$"), true, GameInfo),
                ("POST", new Regex("^rest/users/$"), true, Register),
                ("PUT", new Regex("^rest/users/(\\d+)/$"), true, UpdateUser),
                ("DELETE", new Regex(user + "data/$"), true, DeleteData),
                ("GET", new Regex(user + "parameters/$"), true, (m, b) => ForUser(m, "Game parameters", () => this.data["parameters"] ?? JObject.Parse("{\"releaseManagers\":{\"elements\":[]},\"inGameParameters\":{\"lastUpdated\":\"0\",\"data\":{}}}"))),
                ("POST", new Regex(user + "users-login/$"), true, (m, b) => ForUser(m, "Login logged", () => AddLog(LoginLogs, m, b))),
                ("POST", new Regex(user + "promotions-logs/$"), true, (m, b) => ForUser(m, "Promotion logged", () => AddLog(PromotionLogs, m, b))),
                ("GET", new Regex(user + "promotions/$"), true, (m, b) => ForUser(m, "User promotions",
                    () => this.data["promotions"] ?? new JObject { ["lastUpdated"] = 0, ["elements"] = new JArray() })),
            };
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Serve) { IsBackground = true, Name = "CockpitServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (!listener.IsListening) return;
            listener.Stop();
            listener.Close();
            loop.Join(2000);
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }  // listener stopped
                try { Answer(context); }
                catch (ObjectDisposedException)  // the listener itself already answered 411: a POST/PUT without Content-Length
                {
                    Log?.Invoke(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath.TrimStart('/') + " -> 411 no Content-Length");
                }
                catch (Exception e) { Console.Error.WriteLine("CockpitServer: " + e.Message); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string method = request.HttpMethod, path = request.Url.AbsolutePath.TrimStart('/');
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            int code;
            JObject answer;
            lock (this)
            {
                Reload();
                Requests.Add(method + " " + path);
                answer = Route(method, path, request.Headers["auth"], body, out code);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            var response = context.Response;
            response.StatusCode = code;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
            Log?.Invoke(method + " " + path + " -> " + code + " " + answer["status"]);
        }

        JObject Route(string method, string path, string token, string body, out int code)
        {
            code = 200;
            foreach (var route in routes)
            {
                Match match = route.Path.Match(path);
                if (!match.Success || route.Method != method) continue;
                long expiry;
                if (route.Auth && (token == null || !Tokens.TryGetValue(token, out expiry) || expiry <= Now()))
                {
                    code = 401;
                    return Reply("error", "Invalid token");
                }
                JObject json;
                try { json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body); }
                catch (JsonException)
                {
                    code = 400;
                    return Reply("error", "Invalid JSON body");
                }
                return route.Handle(match, json);
            }
            code = 404;
            return Reply("error", "Not found: " + method + " " + path);
        }

        // Reads the --data file again when it has changed, so what the server hands out can be edited while it runs.
        void Reload()
        {
            if (dataFile == null || File.GetLastWriteTimeUtc(dataFile) == dataTime) return;
            dataTime = File.GetLastWriteTimeUtc(dataFile);
            try { data = JObject.Parse(File.ReadAllText(dataFile)); }
            catch (Exception e) { Console.Error.WriteLine("CockpitServer: " + dataFile + " not read again - " + e.Message); }
        }

        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        static JObject Reply(string status, string message, JToken payload = null)
        {
            return new JObject { ["status"] = status, ["message"] = message, ["data"] = payload ?? JValue.CreateNull() };
        }

        JObject Auth(Match m, JObject body)
        {
            string token = Guid.NewGuid().ToString("N");
            long expiry = Now() + TokenLifetimeSeconds;
            Tokens[token] = expiry;
            return Reply("success", "Token issued", new JObject { ["token"] = token, ["expirationDate"] = expiry });
        }

        JObject GameInfo(Match m, JObject body)
        {
            string name = Uri.UnescapeDataString(m.Groups[1].Value);
            int id;
            if (!gameIds.TryGetValue(name, out id)) gameIds[name] = id = gameIds.Count + 1;
            string appId = "com.example." + Regex.Replace(name.ToLowerInvariant(), "[^a-z0-9]", "");
            var info = new JObject
            {
                ["id"] = id, ["name"] = name, ["displayName"] = name,
                ["acronym"] = Regex.Replace(name, "[^A-Z0-9]", "") is var caps && caps.Length > 0 ? caps : name.ToUpperInvariant(),
                ["orientation"] = "portrait", ["platform"] = "android", ["appId"] = appId,
                ["appAddress"] = appId + "://", ["storeUrl"] = "https://play.google.com/store/apps/details?id=" + appId,
            };
            if (data["games"]?[name] is JObject given) info.Merge(given);
            return Reply("success", "Game found", info);
        }

        JObject Register(Match m, JObject body)
        {
            Registrations++;
            string device = (string)body["deviceIdentifier"];
            if (string.IsNullOrEmpty(device)) return Reply("fail", "Missing deviceIdentifier");
            int id;
            if (devices.TryGetValue(device, out id)) return Reply("fail", "User already exists", new JObject { ["id"] = id });

            id = Users.Count + 1;
            devices[device] = id;
            var user = (JObject)body.DeepClone();
            user["id"] = id;
            Users[id] = user;
            return Reply("success", "User registered", new JObject { ["id"] = id });
        }

        JObject UpdateUser(Match m, JObject body)
        {
            int id = int.Parse(m.Groups[1].Value);
            JObject user;
            if (!Users.TryGetValue(id, out user)) return Reply("fail", "User not found");
            user.Merge(body);
            user["id"] = id;
            return Reply("success", "User updated", user.DeepClone());
        }

        JObject DeleteData(Match m, JObject body)
        {
            return ForUser(m, "User data deleted", () => null);
        }

        // Answers for a path "rest/users/<id>/games/<gid>/…": fail when the user is unknown, else success with what make() gives.
        JObject ForUser(Match m, string message, Func<JToken> make)
        {
            if (!Users.ContainsKey(int.Parse(m.Groups[1].Value))) return Reply("fail", "User not found");
            return Reply("success", message, make()?.DeepClone());
        }

        static JToken AddLog(List<JObject> log, Match m, JObject body)
        {
            var entry = (JObject)body.DeepClone();
            entry["userId"] = int.Parse(m.Groups[1].Value);
            entry["gameId"] = int.Parse(m.Groups[2].Value);
            log.Add(entry);
            return null;
        }
    }
}
