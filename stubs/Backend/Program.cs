// Replacement of the TelteVio server: the REST API and /Socket that ServiceManager and WebSocketClient call
// (GAPS.md §3), the side Twilio's cloud would use (/twilio/...: device channel and call reports of the Twilio
// stand-in) and the tester webhooks a phone network would call (/webhook/...). Kestrel on the address given
// with --urls; --token-seconds N (capability token lifetime, default 3600). New accounts start with no credit;
// only a test's own call, Server.Build(args, startBalance), gives them some. All state in memory (Store.cs); the
// catalogue comes from catalogue.json.
using System.Globalization;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using TelteVio.Backend;

Server.Build(args).Run();

namespace TelteVio.Backend
{
    public class BuyParams
    {
        public string Number { get; set; }
        public long AreaCode { get; set; }
    }

    public class UpdateParams
    {
        public string PhoneNumber { get; set; }
        public string FriendlyName { get; set; }
        public bool AutomaticRenewal { get; set; }
        public bool AllowIncomingCalls { get; set; }
        public bool DefaultNumber { get; set; }
        public int ColorId { get; set; }
        public int IconId { get; set; }
    }

    public static class Server
    {
        // Relaxed escaping keeps "+" as is: /api/Phone/Caller is read by stripping quotes, not by a JSON parser.
        public static readonly JsonSerializerOptions JsonOptions =
            new() { PropertyNameCaseInsensitive = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static IResult Json(object o, int status = 200) =>
            Results.Content(JsonSerializer.Serialize(o, JsonOptions), "application/json", Encoding.UTF8, status);

        static IResult Ok(object o) => Json(o);

        static IResult Error(int status, string errorId, string description) =>
            Json(new { ErrorId = errorId, Description = description }, status);

        static IResult TokenError(string description) =>
            Json(new Dictionary<string, string> { ["error_description"] = description }, 400);

        static async Task<IFormCollection> Form(HttpContext c) =>
            c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;

        static async Task<T> Body<T>(HttpContext c) where T : class
        {
            try { return await JsonSerializer.DeserializeAsync<T>(c.Request.Body, JsonOptions); }
            catch (JsonException) { return null; }
        }

        static bool ValidEmail(string email) => email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        // Password rule of this replacement: at least 6 characters.
        static bool ValidPassword(string password) => password != null && password.Length >= 6;

        static User Me(HttpContext c) => (User)c.Items["user"];

        static async Task Push(IEnumerable<Conn> conns, Func<Conn, object> message)
        {
            foreach (var conn in conns)
                await conn.Send(message(conn));
        }

        // Reads (and ignores) what the client sends until it closes or the server stops.
        static async Task Drain(HttpContext c, Conn conn)
        {
            var buffer = new byte[1024];
            try
            {
                while ((await conn.Ws.ReceiveAsync(buffer, c.RequestAborted)).MessageType != WebSocketMessageType.Close) { }
            }
            catch (Exception) { }
        }

        static async Task Close(Conn conn)
        {
            try { await conn.Ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None); }
            catch (Exception) { }
        }

        public static WebApplication Build(string[] args, decimal startBalance = 0)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var store = new Store(Path.Combine(AppContext.BaseDirectory, "catalogue.json"),
                startBalance,
                int.Parse(builder.Configuration["token-seconds"] ?? "3600", CultureInfo.InvariantCulture));
            var app = builder.Build();
            var log = app.Logger;

            app.Use(async (c, next) =>
            {
                try { await next(); }
                catch (Exception e) when (!c.Response.HasStarted)
                {
                    await Error(500, "SYSTEM_ERROR", e.Message).ExecuteAsync(c);
                }
            });
            app.UseWebSockets();

            User Bearer(HttpContext c)
            {
                string h = c.Request.Headers.Authorization;
                lock (store.Lock)
                    return store.UserOfAccessToken(h != null && h.StartsWith("Bearer ") ? h.Substring(7) : null);
            }

            Capability Cap(string token, bool live)
            {
                lock (store.Lock)
                    return token != null && store.Capabilities.TryGetValue(token, out var cap) && (!live || cap.Expires > DateTime.UtcNow) ? cap : null;
            }

            // Under the lock: an SMS to a user's line goes to their open app sockets, else to their missed messages.
            // Returns the sockets to push to, or null when the number is no user's line.
            Conn[] DeliverSms(string from, string to, string body, string sid)
            {
                if (to == null || !store.Owners.TryGetValue(to, out var owner))
                    return null;
                if (owner.Sockets.Count == 0)
                    owner.MissedMessages.Add(new Missed { Sid = sid, From = from, To = to, Message = body, TimeUtc = Store.Now() });
                return owner.Sockets.ToArray();
            }

            object SmsRecived(string from, string to, string body, string sid) =>
                new { Type = "SmsRecived", To = to, From = from, Body = body, SmsSid = sid };

            object CallStatus(string status) => new { Type = "CallStatusUpdate", CallStatus = status };

            // ---- Accounts ----

            app.MapPost("/Token", async (HttpContext c) =>
            {
                var f = await Form(c);
                if (f["grant_type"] != "password")
                    return TokenError("The grant type is not supported.");
                lock (store.Lock)
                {
                    if (!store.Users.TryGetValue(f["username"].ToString(), out var u) || u.Password != f["password"])
                        return TokenError("The user name or password is incorrect.");
                    var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
                    var issued = Store.Now();
                    var expires = issued.AddDays(14);
                    store.AccessTokens[token] = (u, expires);
                    return Ok(new Dictionary<string, object>
                    {
                        ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = (long)(expires - issued).TotalSeconds,
                        ["userName"] = u.Email, [".issued"] = issued, [".expires"] = expires
                    });
                }
            });

            app.MapPost("/api/Account/Register", async (HttpContext c) =>
            {
                var f = await Form(c);
                string email = f["Email"], password = f["Password"], confirm = f["ConfirmPassword"];
                if (!ValidEmail(email))
                    return Error(400, "INVALID_VALUE__EMAIL", "The Email field is not a valid e-mail address.");
                if (!ValidPassword(password))
                    return Error(400, "INVALID_VALUE__PASSWORD", "The Password must be at least 6 characters long.");
                if (password != confirm)
                    return Error(400, "INVALID_VALUE__CONFIRMPASSWORD", "The password and confirmation password do not match.");
                lock (store.Lock)
                {
                    if (store.Users.ContainsKey(email))
                        return Error(400, "REGISTRATION_ERROR", $"Name {email} is already taken.");
                    store.Users[email] = new User { Email = email, Password = password, Balance = store.StartBalance };
                }
                return Ok(new { });
            });

            // Answers 200 whether or not the address is known; there is no mail here, so the log says it.
            app.MapPost("/api/Account/ForgotPassword", (HttpContext c) =>
            {
                log.LogInformation("Password reset requested for {Email}", c.Request.Query["email"].ToString());
                return Ok(new { });
            });

            var api = app.MapGroup("/api").AddEndpointFilter(async (f, next) =>
            {
                var u = Bearer(f.HttpContext);
                if (u == null)
                    return Error(401, "AUTHENTICATION_REQUIRED", "Authorization has been denied for this request.");
                f.HttpContext.Items["user"] = u;
                return await next(f);
            });

            // CANT_CHANGE__PASSWORD: the new password equals the current one.
            api.MapPost("/Account/ChangePassword", async (HttpContext c) =>
            {
                var f = await Form(c);
                string oldPassword = f["OldPassword"], newPassword = f["NewPassword"], confirm = f["ConfirmPassword"];
                var u = Me(c);
                lock (store.Lock)
                {
                    if (oldPassword != u.Password)
                        return Error(400, "INVALID_VALUE__OLDPASSWORD", "The current password is incorrect.");
                    if (!ValidPassword(newPassword))
                        return Error(400, "INVALID_VALUE__NEWPASSWORD", "The new password must be at least 6 characters long.");
                    if (newPassword != confirm)
                        return Error(400, "INVALID_VALUE__CONFIRMPASSWORD", "The new password and confirmation password do not match.");
                    if (newPassword == oldPassword)
                        return Error(400, "CANT_CHANGE__PASSWORD", "The new password is the current password.");
                    u.Password = newPassword;
                }
                return Ok(new { });
            });

            api.MapGet("/Account/Balance", (HttpContext c) =>
            {
                lock (store.Lock)
                    return Ok(new { DollarBalance = Me(c).Balance });
            });

            // A store purchase token cannot be verified here, so every claim is refused and nothing is credited.
            api.MapPost("/Account/ClaimPurchase", async (HttpContext c) =>
            {
                var f = await Form(c);
                if (!store.Catalogue.Products.Contains(f["Product"].ToString()))
                    return Error(400, "UNKNOW_PRODUCT", "Unknown product.");
                return Error(400, "INVALID_TOKEN", "The purchase token cannot be verified.");
            });

            // ---- Phone ----

            // Capability token: base64url of {"client","incoming","outgoing","exp"} (no signature), known to the server.
            api.MapGet("/Phone/Token", (HttpContext c) =>
            {
                string client = c.Request.Query["client"];
                if (string.IsNullOrEmpty(client))
                    return Error(400, "BAD_REQUEST", "client is required.");
                var outgoing = c.Request.Query["allowOutgoing"] != "false";
                var expires = Store.Now().AddSeconds(store.TokenSeconds);
                var payload = JsonSerializer.Serialize(new { client, incoming = true, outgoing, exp = new DateTimeOffset(expires).ToUnixTimeSeconds() }, JsonOptions);
                // Unlike a Twilio capability token, which is a JWT signed with the account's auth
                // token and checked by that signature, this token is a bare base64url JSON
                // payload. It counts as valid only because it is kept in store.Capabilities, so it
                // cannot be checked on its own and is lost when the process stops.
                var token = System.Buffers.Text.Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload));
                var u = Me(c);
                lock (store.Lock)
                {
                    store.Capabilities[token] = new Capability { User = u, Client = client, Outgoing = outgoing, Expires = expires };
                    // SecondsBalance: talk time the balance buys at one cent a minute.
                    return Ok(new { Token = token, ExpireAt = expires, SecondsBalance = (long)(u.Balance * 6000) });
                }
            });

            api.MapPost("/Phone/SendMessage", async (HttpContext c) =>
            {
                var f = await Form(c);
                string from = f["From"], to = f["To"], body = f["Body"];
                var u = Me(c);
                var sid = Store.NewSid("SM");
                Conn[] mine, theirs;
                lock (store.Lock)
                {
                    if (string.IsNullOrEmpty(to) || body == null || !u.Lines.Any(l => l.PhoneNumber == from))
                        return Error(400, "BAD_REQUEST", "From must be one of your lines; To and Body are required.");
                    mine = u.Sockets.ToArray();
                    theirs = DeliverSms(from, to, body, sid) ?? [];
                }
                log.LogInformation("SMS {Sid} {From} -> {To}: {Body}", sid, from, to, body);
                await Push(mine, _ => new { Type = "SmsSent", MessageStatus = "sent", SmsSid = sid });
                await Push(theirs, _ => SmsRecived(from, to, body, sid));
                return Ok(new { SmsSid = sid });
            });

            // The line called by the bearer user's ringing (or answered) incoming call, as a JSON string.
            api.MapGet("/Phone/Caller", (HttpContext c) =>
            {
                lock (store.Lock)
                {
                    var call = store.Calls.Values.FirstOrDefault(x => x.User == Me(c) && x.Incoming);
                    return call == null ? Error(404, "NOT_FOUND", "No incoming call.") : Ok(call.To);
                }
            });

            api.MapGet("/Phone/MissedCalls", (HttpContext c) =>
            {
                lock (store.Lock)
                    return Ok(Me(c).MissedCalls);
            });

            api.MapGet("/Phone/MissedMessages", (HttpContext c) =>
            {
                lock (store.Lock)
                    return Ok(Me(c).MissedMessages);
            });

            Delegate MarkViewed(Func<User, List<Missed>> list) => async (HttpContext c) =>
            {
                var sids = await Body<List<string>>(c);
                if (sids == null)
                    return Error(400, "BAD_REQUEST", "A JSON array of sids is expected.");
                lock (store.Lock)
                    list(Me(c)).RemoveAll(m => sids.Contains(m.Sid));
                return Ok(new { });
            };

            api.MapPost("/Phone/MissedCalls/MarkViewed", MarkViewed(u => u.MissedCalls));
            api.MapPost("/Phone/MissedMessages/MarkViewed", MarkViewed(u => u.MissedMessages));

            // ---- Catalogue ----

            object Mobile(CatNumber n) => new { n.PhoneNumber, n.Capabilities, n.NumberMonthPrice, n.AreaCode };

            api.MapGet("/PhoneNumbers/Country", () =>
                Ok(store.Catalogue.Countries.Select(x => new { x.Description, x.IsoCode, x.Latitude, x.Longitude, x.CountryCode })));

            api.MapGet("/PhoneNumbers/Country/{cc}", (string cc) =>
            {
                var country = store.FindCountry(cc);
                if (country == null)
                    return Error(404, "NOT_FOUND", "Unknown country.");
                lock (store.Lock)
                    return Ok(new
                    {
                        MobileNumbers = store.Free(country.Mobile).Select(Mobile),
                        Areas = country.Areas.Select(a => new { a.Code, a.Description })
                    });
            });

            api.MapGet("/PhoneNumbers/Country/{cc}/Area/{code:int}", (string cc, int code) =>
            {
                var area = store.FindCountry(cc)?.Areas.FirstOrDefault(a => a.Code == code);
                if (area == null)
                    return Error(404, "NOT_FOUND", "Unknown country or area.");
                lock (store.Lock)
                    return Ok(store.Free(area.Numbers).Select(Mobile));
            });

            // Local (landline) numbers of the country whose number contains the Contains form field, if given.
            api.MapPost("/PhoneNumbers/Search/local/{cc}", async (HttpContext c, string cc) =>
            {
                var contains = (await Form(c))["Contains"].ToString();
                var country = store.FindCountry(cc);
                if (country == null)
                    return Error(404, "NOT_FOUND", "Unknown country.");
                lock (store.Lock)
                    return Ok(store.Free(country.Areas.SelectMany(a => a.Numbers))
                        .Where(n => n.PhoneNumber.Contains(contains))
                        .Select(n => new
                        {
                            FriendlyName = n.PhoneNumber, n.PhoneNumber, Lata = "", RateCenter = n.AreaName,
                            country.Latitude, country.Longitude, Region = n.AreaName, PostalCode = "",
                            IsoCountry = country.IsoCode, AddressRequirements = "none", Beta = false, n.Capabilities
                        }));
            });

            // ---- Lines ----

            api.MapGet("/PhoneNumbers", (HttpContext c) =>
            {
                lock (store.Lock)
                    return Ok(Me(c).Lines);
            });

            api.MapPost("/PhoneNumbers/Buy", async (HttpContext c) =>
            {
                var p = await Body<BuyParams>(c);
                if (string.IsNullOrEmpty(p?.Number))
                    return Error(400, "BAD_REQUEST", "Number is required.");
                var u = Me(c);
                lock (store.Lock)
                {
                    var n = store.FindNumber(p.Number);
                    if (n == null || store.Owners.ContainsKey(n.PhoneNumber))
                        return Error(404, "NO_NUMBER_FOUND", "The number is no longer available.");
                    if (u.Balance < n.NumberMonthPrice)
                        return Error(402, "INSUFFICIENT_FUNDS", "Your balance is too low for this number.");
                    u.Balance -= n.NumberMonthPrice;
                    var line = new Line
                    {
                        PhoneNumber = n.PhoneNumber, FriendlyName = "", AutomaticRenewal = true, ValidTo = Store.Now().AddMonths(1),
                        Capabilities = n.Capabilities, Country = n.Country.IsoCode, AreaName = n.AreaName,
                        ColorId = u.Lines.Count % 8, IconId = 0, AllowIncomingCalls = true, DefaultNumber = u.Lines.Count == 0
                    };
                    u.Lines.Add(line);
                    store.Owners[line.PhoneNumber] = u;
                    return Ok(line);
                }
            });

            api.MapPost("/PhoneNumbers/Release", async (HttpContext c) =>
            {
                string number = (await Form(c))["Number"];
                var u = Me(c);
                lock (store.Lock)
                {
                    var line = u.Lines.FirstOrDefault(l => l.PhoneNumber == number);
                    if (line == null)
                        return Error(404, "NOT_FOUND", "The number is not one of your lines.");
                    u.Lines.Remove(line);
                    store.Owners.Remove(number);
                    Store.KeepOneDefault(u);
                    return Ok(new { Number = number });
                }
            });

            // Applies every entry (all or none); the last entry asking for DefaultNumber becomes the only default.
            api.MapPost("/PhoneNumbers/Update", async (HttpContext c) =>
            {
                var list = await Body<List<UpdateParams>>(c);
                if (list == null)
                    return Error(400, "BAD_REQUEST", "A JSON array of number settings is expected.");
                var u = Me(c);
                lock (store.Lock)
                {
                    if (list.Any(p => p == null || p.ColorId < 0 || p.ColorId > 7))
                        return Error(400, "BAD_REQUEST", "ColorId must be 0 to 7.");
                    if (list.Any(p => !u.Lines.Any(l => l.PhoneNumber == p.PhoneNumber)))
                        return Error(404, "NOT_FOUND", "A number is not one of your lines.");
                    Line preferred = null;
                    foreach (var p in list)
                    {
                        var line = u.Lines.First(l => l.PhoneNumber == p.PhoneNumber);
                        line.FriendlyName = p.FriendlyName ?? "";
                        line.AutomaticRenewal = p.AutomaticRenewal;
                        line.AllowIncomingCalls = p.AllowIncomingCalls;
                        line.ColorId = p.ColorId;
                        line.IconId = p.IconId;
                        line.DefaultNumber = p.DefaultNumber;
                        if (p.DefaultNumber)
                            preferred = line;
                    }
                    Store.KeepOneDefault(u, preferred);
                    return Ok(u.Lines);
                }
            });

            // ---- WebSockets: the app's /Socket (bearer) and the Twilio stand-in's device channel ----

            app.Map("/Socket", async (HttpContext c) =>
            {
                var u = Bearer(c);
                if (u == null)
                    return Error(401, "AUTHENTICATION_REQUIRED", "Authorization has been denied for this request.");
                if (!c.WebSockets.IsWebSocketRequest)
                    return Error(400, "BAD_REQUEST", "A WebSocket request is expected.");
                var conn = new Conn { Ws = await c.WebSockets.AcceptWebSocketAsync() };
                lock (store.Lock)
                    u.Sockets.Add(conn);
                await Drain(c, conn);
                lock (store.Lock)
                    u.Sockets.Remove(conn);
                await Close(conn);
                return Results.Empty;
            });

            app.Map("/twilio/device", async (HttpContext c) =>
            {
                var cap = Cap(c.Request.Query["token"], true);
                if (cap == null)
                    return Error(401, "AUTHENTICATION_REQUIRED", "Unknown or expired capability token.");
                if (!c.WebSockets.IsWebSocketRequest)
                    return Error(400, "BAD_REQUEST", "A WebSocket request is expected.");
                var conn = new Conn { Ws = await c.WebSockets.AcceptWebSocketAsync(), Client = cap.Client };
                lock (store.Lock)
                    cap.User.Devices.Add(conn);
                await Drain(c, conn);
                lock (store.Lock)
                    cap.User.Devices.Remove(conn);
                await Close(conn);
                return Results.Empty;
            });

            // ---- Twilio stand-in reports ----

            app.MapPost("/twilio/calls", async (HttpContext c) =>
            {
                var f = await Form(c);
                var cap = Cap(f["Token"], true);
                if (cap == null || !cap.Outgoing)
                    return Error(401, "AUTHENTICATION_REQUIRED", "The capability token does not allow outgoing calls.");
                var call = new Call { Sid = Store.NewSid("CA"), From = f["From"], To = f["To"], State = "in-progress", User = cap.User };
                Conn[] sockets;
                lock (store.Lock)
                {
                    store.Calls[call.Sid] = call;
                    sockets = cap.User.Sockets.ToArray();
                }
                log.LogInformation("Call {Sid} {From} -> {To} placed", call.Sid, call.From, call.To);
                await Push(sockets, _ => CallStatus("in-progress"));
                return Ok(new { CallSid = call.Sid });
            });

            app.MapPost("/twilio/calls/{sid}/status", async (HttpContext c, string sid) =>
            {
                var f = await Form(c);
                string status = f["Status"];
                var cap = Cap(f["Token"], false);
                Conn[] sockets;
                lock (store.Lock)
                {
                    if (!store.Calls.TryGetValue(sid, out var call))
                        return Error(404, "NOT_FOUND", "Unknown call.");
                    if (cap == null || cap.User != call.User)
                        return Error(401, "AUTHENTICATION_REQUIRED", "The capability token does not own this call.");
                    if (status is not ("in-progress" or "completed" or "rejected" or "ignored"))
                        return Error(400, "BAD_REQUEST", "Status must be in-progress, completed, rejected or ignored.");
                    if (status == "in-progress")
                        call.State = status;
                    else
                        store.Calls.Remove(sid);
                    sockets = status is "in-progress" or "completed" ? call.User.Sockets.ToArray() : [];
                }
                log.LogInformation("Call {Sid} {Status}", sid, status);
                await Push(sockets, _ => CallStatus(status));
                return Ok(new { CallSid = sid });
            });

            // ---- Tester webhooks (what the phone network would call) ----

            app.MapPost("/webhook/call", async (HttpContext c) =>
            {
                var f = await Form(c);
                string from = f["From"], to = f["To"];
                var sid = Store.NewSid("CA");
                Conn[] devices;
                lock (store.Lock)
                {
                    if (to == null || !store.Owners.TryGetValue(to, out var owner))
                        return Error(404, "NOT_FOUND", "To is no user's line.");
                    devices = owner.Devices.ToArray();
                    if (devices.Length > 0)
                        store.Calls[sid] = new Call { Sid = sid, From = from, To = to, State = "ringing", Incoming = true, User = owner };
                    else
                        owner.MissedCalls.Add(new Missed { Sid = sid, From = from, To = to, TimeUtc = Store.Now() });
                }
                log.LogInformation("Call {Sid} {From} -> {To} {State}", sid, from, to, devices.Length > 0 ? "ringing" : "missed");
                await Push(devices, d => new { Type = "Incoming", CallSid = sid, From = from, To = "client:" + d.Client });
                return Ok(new { CallSid = sid });
            });

            app.MapPost("/webhook/call/{sid}/hangup", async (string sid) =>
            {
                Conn[] devices = [], sockets = [];
                lock (store.Lock)
                {
                    if (!store.Calls.Remove(sid, out var call))
                        return Error(404, "NOT_FOUND", "Unknown call.");
                    devices = call.User.Devices.ToArray();
                    if (call.State != "ringing")
                        sockets = call.User.Sockets.ToArray();
                }
                await Push(devices, _ => new { Type = "Canceled", CallSid = sid });
                await Push(sockets, _ => CallStatus("completed"));
                return Ok(new { CallSid = sid });
            });

            // Time passing for a line: its paid month is over (ValidTo a day ago), as a month later on the real server.
            app.MapPost("/webhook/expire", async (HttpContext c) =>
            {
                var number = (await Form(c))["Number"].ToString();
                lock (store.Lock)
                {
                    if (!store.Owners.TryGetValue(number, out var owner))
                        return Error(404, "NOT_FOUND", "Number is no user's line.");
                    owner.Lines.First(l => l.PhoneNumber == number).ValidTo = Store.Now().AddDays(-1);
                }
                return Ok(new { Number = number });
            });

            app.MapPost("/webhook/sms", async (HttpContext c) =>
            {
                var f = await Form(c);
                string from = f["From"], to = f["To"], body = f["Body"].ToString();
                var sid = Store.NewSid("SM");
                Conn[] sockets;
                lock (store.Lock)
                    sockets = DeliverSms(from, to, body, sid);
                if (sockets == null)
                    return Error(404, "NOT_FOUND", "To is no user's line.");
                log.LogInformation("SMS {Sid} {From} -> {To}: {Body}", sid, from, to, body);
                await Push(sockets, _ => SmsRecived(from, to, body, sid));
                return Ok(new { SmsSid = sid });
            });

            app.MapFallback(() => Error(404, "NOT_FOUND", "No such endpoint."));
            return app;
        }
    }
}
