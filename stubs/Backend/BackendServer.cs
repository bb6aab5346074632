// Backend replacement (stand-in for the site's server): an HttpListener server on http://localhost:{port}/ for every
// endpoint the app's proxies call (api/*, outage, ResponsibleGaming, messenger tracking) plus /_backend/ admin calls,
// update download and plain pages. Every answer is computed from backend-data.json and from what the request sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    /// <summary>A messenger tracking call (mobilepushdelivered / mobilepushread) as it arrived.</summary>
    public sealed class Delivery
    {
        public DateTime Time { get; set; }
        public string Kind { get; set; }          // PushDelivered or PushRead
        public string RequestId { get; set; }
        public string SecureId { get; set; }      // null when the app sent "null"
        public bool Anonymous { get; set; }
    }

    /// <summary>An api/PlayerAudit call as recorded.</summary>
    public sealed class Audit
    {
        public DateTime Time { get; set; }
        public string Token { get; set; }
        public string SecureId { get; set; }
        public string Code { get; set; }          // EnableBiometrics or DisableBiometrics
        public string DeviceInfo { get; set; }
        public string Message { get; set; }
    }

    public sealed class BackendServer : IDisposable
    {
        sealed class Session { public JObject Player; public string Token; public DateTime Started; }
        sealed class Pending { public JObject Player; public string Code; public DateTime Expires; public int Checks; }
        sealed class Reply { public int Status = 200; public string Type = "application/json"; public byte[] Body; public string Cookie; public int SendMs; }

        static readonly string[] AuditCodes = { "EnableBiometrics", "DisableBiometrics" };
        readonly object _lock = new object();
        readonly JObject _data;
        readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, Pending> _pending = new Dictionary<string, Pending>();
        readonly List<Delivery> _deliveries = new List<Delivery>();
        readonly List<Audit> _audits = new List<Audit>();
        HttpListener _listener;

        public int Port { get; }
        public string BaseUrl { get; }
        /// <summary>Outage state: false makes /outage answer "outage" and the API and pages answer 503.</summary>
        public bool Running { get; set; }
        /// <summary>When true the messenger track endpoints answer 503.</summary>
        public bool MessengerDown { get; set; }
        /// <summary>How long a two-factor code stays valid (seconds); from the data file, can be changed.</summary>
        public int CodeLifetimeSecs { get; set; }
        /// <summary>The last two-factor code sent (as the SMS console line carries it).</summary>
        public string LastCode { get; private set; }
        public bool Listening => _listener != null;
        /// <summary>Where request lines and SMS lines go (console by default; null for silence).</summary>
        public TextWriter Log { get; set; } = Console.Out;

        public IReadOnlyList<Delivery> Deliveries { get { lock (_lock) return _deliveries.ToList(); } }
        public IReadOnlyList<Audit> Audits { get { lock (_lock) return _audits.ToList(); } }

        public BackendServer(string dataFile = null, int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            BaseUrl = $"http://localhost:{port}/";
            var beside = Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location) ?? ".", "backend-data.json");
            string text;
            if (dataFile != null) text = File.ReadAllText(dataFile);
            else if (File.Exists(beside)) text = File.ReadAllText(beside);
            else using (var s = new StreamReader(typeof(BackendServer).Assembly.GetManifestResourceStream("backend-data.json"))) text = s.ReadToEnd();
            _data = JObject.Parse(text.Replace("{base}", BaseUrl));
            Running = (bool?)_data["outage"]?["running"] ?? true;
            CodeLifetimeSecs = (int?)_data["codeLifetimeSecs"] ?? 120;
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_listener != null) return;
                var l = new HttpListener();
                l.Prefixes.Add(BaseUrl);
                l.Prefixes.Add($"http://127.0.0.1:{Port}/");
                l.Start();
                _listener = l;
                Task.Run(() => Loop(l));
            }
        }

        public void Stop()
        {
            HttpListener l;
            lock (_lock) { l = _listener; _listener = null; }
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() => Stop();

        async Task Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        async Task Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            Reply r;
            try
            {
                string body;
                using (var sr = new StreamReader(req.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
                lock (_lock) r = Route(req, body);
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException || e is FormatException)
            {
                r = Text(400, "Bad request: " + e.Message);
            }
            catch (Exception e)
            {
                r = Text(500, "Server error: " + e.Message);
            }
            Log?.WriteLine($"{req.HttpMethod} {req.Url.PathAndQuery} -> {r.Status}");
            try
            {
                res.StatusCode = r.Status;
                res.ContentType = r.Type;
                if (r.Cookie != null) res.AppendHeader("Set-Cookie", r.Cookie + "; Path=/; HttpOnly");
                res.ContentLength64 = r.Body.Length;
                // A body with SendMs goes out in pieces spread over that time, as over a slow network.
                var piece = r.SendMs > 0 ? 8192 : Math.Max(1, r.Body.Length);
                for (int at = 0; req.HttpMethod != "HEAD" && at < r.Body.Length; at += piece)
                {
                    if (at > 0) await Task.Delay(r.SendMs * piece / r.Body.Length);
                    await res.OutputStream.WriteAsync(r.Body, at, Math.Min(piece, r.Body.Length - at));
                }
                res.Close();
            }
            catch (Exception) { try { res.Abort(); } catch (Exception) { } }
        }

        Reply Route(HttpListenerRequest req, string body)
        {
            var path = Regex.Replace(req.Url.AbsolutePath, "/{2,}", "/");
            if (path.Length > 1) path = path.TrimEnd('/');
            var lower = path.ToLowerInvariant();
            var post = req.HttpMethod == "POST";
            var get = req.HttpMethod == "GET" || req.HttpMethod == "HEAD";

            if (lower.StartsWith("/_backend/")) return Admin(lower.Substring(10), req, post);
            var track = Regex.Match(path, "/messenger/api/track/(mobilepushdelivered|mobilepushread)/([^/]+)/([^/]+)/([^/]+)$", RegexOptions.IgnoreCase);
            if (track.Success) return post ? Track(track) : Text(405, "Use POST.");
            if (lower == "/outage") return get ? Outage() : Text(405, "Use GET.");
            if (lower.StartsWith("/download/")) return get ? Download(path.Substring(10)) : Text(405, "Use GET.");
            if (!Running && lower != "/status")
                return lower.StartsWith("/api/") ? Json(new { Message = "The service is under maintenance." }, 503)
                    : Page(503, path, "The service is under maintenance.");
            if (lower.EndsWith("/responsiblegaming/responsiblegamingevent"))
                return post ? ResponsibleGaming(Body(body)) : Text(405, "Use POST.");
            if (lower.StartsWith("/api/")) return post ? Api(lower.Substring(5), Body(body), req) : Text(405, "Use POST.");
            if (lower == "/account/signin") return WebSignIn(post ? HttpUtility.ParseQueryString(body) : req.QueryString);
            if (!get) return Text(405, "Pages answer GET only.");
            var s = Live(req.Cookies["SessionId"]?.Value);
            var note = lower == "/status" ? "Service state: " + (Running ? "running" : "outage") + "."
                : s != null ? "Signed in as " + s.Player["nickname"] + "." : "Not signed in.";
            return Page(200, path, note);
        }

        Reply Api(string action, JObject b, HttpListenerRequest req)
        {
            switch (action)
            {
                case "start": return Start(b);
                case "signin": return SignIn(b);
                case "verify": return Verify(b);
                case "sendauthenticatecode": return SendCode(b, req.Cookies["TwoFactorId"]?.Value);
                case "resendtwofactorcode": return Resend(b, req.Cookies["TwoFactorId"]?.Value);
                case "playeraudit": return PlayerAudit(b);
                case "getfeed": return Json(new { Definition = Catalogue(Live(req.Cookies["SessionId"]?.Value)?.Player) });
                case "signout": return SignOut(b);
                case "resignin": return ReSignIn(b, req.Cookies["SessionId"]?.Value);
                default: return Text(404, "Unknown action: " + action);
            }
        }

        // api/Start {appver, token, lang} -> AppStartResult
        Reply Start(JObject b)
        {
            var app = _data["app"];
            var appver = S(b, "appver");
            JObject update = null;
            if (Numbers(appver).Length > 0 && CompareVersions(appver, (string)app["currentVersion"]) < 0)
                update = new JObject
                {
                    ["Action"] = "Upgrade",
                    ["IsMandatoryUpdate"] = (bool)app["mandatory"] || CompareVersions(appver, (string)app["minimumVersion"]) < 0,
                    ["Data"] = BaseUrl + "download/" + app["updateFile"],
                    ["ReleaseNotes"] = app["releaseNotes"],
                    ["Parameters"] = new JObject { ["version"] = app["currentVersion"], ["size"] = ((long)app["updateSize"]).ToString() }
                };
            var s = Live(S(b, "token"));
            return Json(new
            {
                UpdateAction = update,
                PlayerInfo = s == null ? null : PlayerInfo(s),
                MenuDefinition = _data["menu"],
                PlayerMenuDefinition = _data["playerMenu"],
                HeaderDefinition = _data["header"],
                FooterDefinition = _data["footer"],
                Urls = _data["urls"],
                Message = (string)null,
                Feed = _data["feed"],
                Notifications = Catalogue(s?.Player)
            });
        }

        // api/SignIn {username, password, method} -> SignInResult
        Reply SignIn(JObject b)
        {
            var u = S(b, "username");
            var pw = S(b, "password");
            if (string.IsNullOrWhiteSpace(u) || string.IsNullOrEmpty(pw)) return Failed("Failed", "Enter your user name and password.");
            var p = Check(u, pw);
            if (p == null) return Failed("LoginFailed", "Wrong user name or password.");
            if (!(bool)p["twoFactor"]) return SignedIn(NewSession(p));
            var id = NewId();
            var pend = new Pending { Player = p };
            _pending[id] = pend;
            SendSms(pend);
            var r = Failed("TwoFactorAuthenticationRequired", "A code was sent by SMS to " + Mask((string)p["phone"]) + ".",
                new JObject { ["TwoFactorAuthMethod"] = "SMS", ["TwoFactorCodeExpiresInSecs"] = CodeLifetimeSecs });
            r.Cookie = "TwoFactorId=" + id;
            return r;
        }

        // api/Verify {username, password} -> SignInResult (no session)
        Reply Verify(JObject b)
        {
            var u = S(b, "username");
            var pw = S(b, "password");
            if (string.IsNullOrWhiteSpace(u) || string.IsNullOrEmpty(pw)) return Failed("Failed", "Enter your user name and password.");
            return Check(u, pw) == null ? Failed("LoginFailed", "Wrong user name or password.")
                : Json(new { IsSuccess = true, ResultType = "Success", Message = (string)null });
        }

        // api/SendAuthenticateCode {code} + cookie TwoFactorId -> SignInResult
        Reply SendCode(JObject b, string id)
        {
            var code = S(b, "code")?.Trim();
            if (id == null || !_pending.TryGetValue(id, out var pend)) return Failed("Failed", "No sign-in is waiting for a code. Sign in again.");
            if (DateTime.UtcNow > pend.Expires) return Failed("TwoFactorAuthenticationExpired", "The code has expired. Ask for a new one.");
            var max = (int?)_data["maxCodeChecks"] ?? 5;
            if (pend.Checks >= max) return Failed("TwoFactorAuthenticationMaximumCheckCountReached", "Too many wrong codes. Ask for a new one.");
            if (code != pend.Code)
            {
                pend.Checks++;
                return Failed("TwoFactorAuthenticationCodeNotMatch", $"The code is not right ({max - pend.Checks} tries left).");
            }
            _pending.Remove(id);
            return SignedIn(NewSession(pend.Player));
        }

        // api/ResendTwoFactorCode {username, password} (the app sends nulls) + cookie TwoFactorId -> ResendTwoFactorCodeResult
        Reply Resend(JObject b, string id)
        {
            if (id == null || !_pending.TryGetValue(id, out var pend))
                return Json(new { IsSuccess = false, Message = "No sign-in is waiting for a code. Sign in again." });
            var u = S(b, "username");
            if (u != null && Check(u, S(b, "password")) != pend.Player)
                return Json(new { IsSuccess = false, Message = "Wrong user name or password." });
            SendSms(pend);
            return Json(new { IsSuccess = true, Message = "A new code was sent to " + Mask((string)pend.Player["phone"]) + ".", TwoFactorCodeExpiresInSecs = CodeLifetimeSecs });
        }

        // api/PlayerAudit {PlayerToken, DeviceInfo, Code, Message} -> PlayerAuditResult
        Reply PlayerAudit(JObject b)
        {
            var s = Live(S(b, "PlayerToken"));
            if (s == null) return Json(new { IsSuccess = false, Message = "Unknown or ended session." });
            var c = b.GetValue("Code", StringComparison.OrdinalIgnoreCase);
            string code = c == null ? null
                : c.Type == JTokenType.Integer ? ((int)c >= 0 && (int)c < AuditCodes.Length ? AuditCodes[(int)c] : null)
                : AuditCodes.FirstOrDefault(x => x.Equals((string)c, StringComparison.OrdinalIgnoreCase));
            if (code == null) return Json(new { IsSuccess = false, Message = "Unknown audit code." });
            _audits.Add(new Audit { Time = DateTime.UtcNow, Token = s.Token, SecureId = (string)s.Player["secureId"], Code = code, DeviceInfo = S(b, "DeviceInfo"), Message = S(b, "Message") });
            return Json(new { IsSuccess = true });
        }

        // api/SignOut {PlayerToken} -> SignOutResult
        Reply SignOut(JObject b)
        {
            var token = S(b, "PlayerToken");
            if (Live(token) == null) return Json(new { IsSuccess = false, Message = "Unknown or ended session." });
            _sessions.Remove(token);
            return Json(new { IsSuccess = true });
        }

        // api/ReSignIn {token}; a null token means: the SessionId cookie -> SignInResult
        Reply ReSignIn(JObject b, string cookie)
        {
            var s = Live(S(b, "token") ?? cookie);
            return s == null ? Failed("LoginFailed", "The session has ended. Sign in again.") : SignedIn(s);
        }

        // {BrariFen}ResponsibleGaming/ResponsibleGamingEvent {channel, customerId, language, secureToken} -> ResponsibleGamingResult
        Reply ResponsibleGaming(JObject b)
        {
            var s = Live(S(b, "secureToken"));
            if (s == null) return Json(new { result = 1, resultOk = false, remainingTimeLogin = 0, isSetLimit = false, errorCode = "INVALID_TOKEN", errorMessage = "Unknown or ended session." });
            var cid = S(b, "customerId");
            if (cid != null && cid != (string)s.Player["secureId"])
                return Json(new { result = 2, resultOk = false, remainingTimeLogin = 0, isSetLimit = false, errorCode = "CUSTOMER_MISMATCH", errorMessage = "The customer does not own this session." });
            var limit = (long?)s.Player["remainingLoginMs"] ?? 0;
            var left = limit > 0 ? Math.Max(0, limit - (long)(DateTime.UtcNow - s.Started).TotalMilliseconds) : 0;
            return Json(new { result = 0, resultOk = true, remainingTimeLogin = (int)Math.Min(left, int.MaxValue), isSetLimit = limit > 0, errorCode = (string)null, errorMessage = (string)null });
        }

        // GET {OutageUrl} -> OutageResult
        Reply Outage()
        {
            var o = _data["outage"];
            return Json(new { code = o?["code"], state = Running ? "running" : "outage", partner = new { code = o?["partner"] }, stateUrl = o?["stateUrl"] });
        }

        // POST {MessengerBaseUrl}messenger/api/track/mobilepushdelivered|mobilepushread/{requestId}/{secureId}/{anonymous}
        Reply Track(Match m)
        {
            // A plain-text 503: RestSharp 106 PostAsync<object> then fails to deserialize and throws, so the app queues it.
            if (MessengerDown) return Text(503, "Messenger service unavailable.");
            if (!bool.TryParse(m.Groups[4].Value, out var anonymous)) return Text(400, "anonymous must be true or false.");
            var sid = Uri.UnescapeDataString(m.Groups[3].Value);
            var d = new Delivery
            {
                Time = DateTime.UtcNow,
                Kind = m.Groups[1].Value.ToLowerInvariant() == "mobilepushread" ? "PushRead" : "PushDelivered",
                RequestId = Uri.UnescapeDataString(m.Groups[2].Value),
                SecureId = sid == "null" ? null : sid,
                Anonymous = anonymous
            };
            _deliveries.Add(d);
            return Json(new { recorded = true, id = _deliveries.Count, kind = d.Kind });
        }

        Reply Download(string name)
        {
            var app = _data["app"];
            if (!string.Equals(Uri.UnescapeDataString(name), (string)app["updateFile"], StringComparison.OrdinalIgnoreCase))
                return Text(404, "No such file: " + name);
            // The update file is no real package. Its updateSize bytes are made up on each request
            // by a fixed formula, so a download can be checked for its length and its timing
            // (updateSendMs) but never installs anything.
            var bytes = new byte[(long)app["updateSize"]];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = (byte)((i * 31 + i / 256) & 0xFF);
            return new Reply { Type = "application/vnd.android.package-archive", Body = bytes, SendMs = (int?)app["updateSendMs"] ?? 0 };
        }

        Reply Admin(string what, HttpListenerRequest req, bool post)
        {
            var q = req.QueryString;
            switch (post ? "POST " + what : what)
            {
                case "deliveries": return Json(_deliveries);
                case "audits": return Json(_audits);
                case "sessions": return Json(_sessions.Values.Select(s => new { s.Token, username = s.Player["username"], nickname = s.Player["nickname"], secureId = s.Player["secureId"], s.Started }));
                case "state": return Json(new { Running, MessengerDown, CodeLifetimeSecs, LastCode, sessions = _sessions.Count });
                case "POST outage": Running = bool.Parse(q["running"] ?? "true"); return Json(new { Running });
                case "POST messenger": MessengerDown = bool.Parse(q["down"] ?? "true"); return Json(new { MessengerDown });
                case "POST codelifetime": CodeLifetimeSecs = int.Parse(q["secs"]); return Json(new { CodeLifetimeSecs });
                case "POST version":
                    _data["app"]["currentVersion"] = q["current"];
                    _data["app"]["minimumVersion"] = q["minimum"] ?? (string)_data["app"]["minimumVersion"];
                    return Json(new { current = q["current"], minimum = _data["app"]["minimumVersion"] });
                default: return Text(404, "Admin calls: GET deliveries|audits|sessions|state, POST outage?running=, messenger?down=, codelifetime?secs=, version?current=&minimum=");
            }
        }

        // The page's own sign-in (GET query or POST form username/password): sets the SessionId cookie like the site does.
        Reply WebSignIn(System.Collections.Specialized.NameValueCollection f)
        {
            var p = Check(f["username"], f["password"]);
            if (p == null) return Page(401, "/account/signin", "Wrong user name or password.");
            if ((bool)p["twoFactor"]) return Page(403, "/account/signin", "This player signs in with an SMS code in the app.");
            var r = Page(200, "/account/signin", "Signed in as " + p["nickname"] + ".");
            r.Cookie = "SessionId=" + NewSession(p).Token;
            return r;
        }

        // --- helpers ---

        JObject Check(string username, string password) =>
            _data["players"].Children<JObject>().FirstOrDefault(p =>
                string.Equals((string)p["username"], username, StringComparison.OrdinalIgnoreCase) && (string)p["password"] == password && password != null);

        Session Live(string token) => token != null && _sessions.TryGetValue(token, out var s) ? s : null;

        Session NewSession(JObject p)
        {
            var s = new Session { Player = p, Token = NewId(), Started = DateTime.UtcNow };
            _sessions[s.Token] = s;
            return s;
        }

        /// <summary>
        /// No SMS goes out here. The six-digit code (0 to 999999, zero-padded by "D6", so 42
        /// becomes "000042") is only written to Log and kept in LastCode, where a host or GET
        /// /_backend/state can read it. Each call replaces the previous code, restarts its lifetime
        /// from now and resets the wrong-try count to zero.
        /// </summary>
        void SendSms(Pending pend)
        {
            pend.Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            pend.Expires = DateTime.UtcNow.AddSeconds(CodeLifetimeSecs);
            pend.Checks = 0;
            LastCode = pend.Code;
            Log?.WriteLine($"SMS to {pend.Player["phone"]} ({pend.Player["nickname"]}): code {pend.Code}");
        }

        Reply SignedIn(Session s)
        {
            var r = Json(new
            {
                IsSuccess = true, ResultType = "Success", Message = (string)null, TwoFactorAuthMethod = "None",
                PlayerInfo = PlayerInfo(s), Notifications = Catalogue(s.Player)
            });
            r.Cookie = "SessionId=" + s.Token;
            return r;
        }

        // Fits both SignInPlayerInfo (NickName, SecureId, Token, IsSignedIn) and PlayerInfo (accounts, bonuses, ...).
        object PlayerInfo(Session s)
        {
            var p = s.Player;
            return new
            {
                nickname = p["nickname"], secureId = p["secureId"], token = s.Token, isSignedIn = true,
                accounts = p["accounts"], primaryAccount = p["accounts"]?.First?["account"], bonuses = p["bonuses"],
                notificationCount = p["notificationCount"], isNotificationAvailable = true,
                isMarketingConsent = p["marketingConsent"], loggedTimeSec = (int)(DateTime.UtcNow - s.Started).TotalSeconds
            };
        }

        // The notification catalogue; "{secureId}" topics are the player's own, left out when nobody is signed in.
        JArray Catalogue(JObject player)
        {
            var groups = new JArray();
            foreach (JObject g in _data["notifications"])
            {
                var items = new JArray();
                foreach (JObject it in g["items"])
                {
                    var topic = string.Join(";", ((string)it["topic"] ?? "").Split(';')
                        .Where(t => player != null || !t.Contains("{secureId}"))
                        .Select(t => t.Replace("{secureId}", (string)player?["secureId"])));
                    if (topic.Length == 0) continue;
                    var c = (JObject)it.DeepClone();
                    c["topic"] = topic;
                    items.Add(c);
                }
                if (items.Count > 0) groups.Add(new JObject { ["name"] = g["name"], ["items"] = items });
            }
            return groups;
        }

        static Reply Failed(string type, string message, JObject extra = null)
        {
            var o = new JObject { ["IsSuccess"] = false, ["ResultType"] = type, ["Message"] = message, ["PlayerInfo"] = null };
            if (extra != null) o.Merge(extra);
            return Json(o);
        }

        static JObject Body(string text) => string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);

        static string S(JObject o, string name) => (string)o.GetValue(name, StringComparison.OrdinalIgnoreCase);

        static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        static string Mask(string phone) => Regex.Replace(phone ?? "", @"\d(?=(?:\D*\d){3})", "*");

        static long[] Numbers(string v) => Regex.Matches(v ?? "", @"\d{1,9}").Select(m => long.Parse(m.Value)).ToArray();

        static int CompareVersions(string a, string b)
        {
            long[] x = Numbers(a), y = Numbers(b);
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                var d = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (d != 0) return d;
            }
            return 0;
        }

        static Reply Json(object o, int status = 200) =>
            new Reply { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)) };

        static Reply Text(int status, string text) =>
            new Reply { Status = status, Type = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };

        static Reply Page(int status, string path, string note)
        {
            var p = WebUtility.HtmlEncode(path);
            return new Reply
            {
                Status = status, Type = "text/html; charset=utf-8",
                Body = Encoding.UTF8.GetBytes($"<!DOCTYPE html><html><head><title>{p}</title></head><body><h1>{p}</h1><p>{WebUtility.HtmlEncode(note)}</p></body></html>")
            };
        }
    }
}
