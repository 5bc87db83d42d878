// Replacement of the TelteVio server: its in-memory state (accounts, tokens, catalogue, lines, calls,
// missed items, open sockets). Every member is used under Store.Lock; socket sends happen outside it.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelteVio.Backend
{
    public class Caps
    {
        public bool Voice { get; set; }
        public bool SMS { get; set; }
        public bool MMS { get; set; }
    }

    // A number of the catalogue (catalogue.json); AreaCode, AreaName and Country are filled on load.
    public class CatNumber
    {
        public string PhoneNumber { get; set; }
        public Caps Capabilities { get; set; }
        public decimal NumberMonthPrice { get; set; }
        public long AreaCode;
        public string AreaName;
        public Country Country;
    }

    public class Area
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public List<CatNumber> Numbers { get; set; } = new();
    }

    public class Country
    {
        public string Description { get; set; }
        public string IsoCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string CountryCode { get; set; }
        public List<CatNumber> Mobile { get; set; } = new();
        public List<Area> Areas { get; set; } = new();
    }

    public class Catalogue
    {
        public List<string> Products { get; set; } = new();
        public List<Country> Countries { get; set; } = new();
    }

    // A bought line, serialised as the app's Number object.
    public class Line
    {
        public string PhoneNumber { get; set; }
        public string FriendlyName { get; set; }
        public bool AutomaticRenewal { get; set; }
        public DateTime ValidTo { get; set; }
        public Caps Capabilities { get; set; }
        public string Country { get; set; }
        public string AreaName { get; set; }
        public int ColorId { get; set; }
        public int IconId { get; set; }
        public bool AllowIncomingCalls { get; set; }
        public bool DefaultNumber { get; set; }
    }

    public class Missed
    {
        public string Sid { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Message { get; set; }
        public DateTime TimeUtc { get; set; }
    }

    public class Call
    {
        public string Sid, From, To, State;
        public bool Incoming;
        public User User;
    }

    public class Capability
    {
        public User User;
        public string Client;
        public bool Outgoing;
        public DateTime Expires;
    }

    // One open WebSocket; sends are serialised because a WebSocket allows one send at a time.
    public class Conn
    {
        public WebSocket Ws;
        public string Client;
        readonly SemaphoreSlim _gate = new(1, 1);

        public async Task Send(object message)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message, Server.JsonOptions));
            await _gate.WaitAsync();
            try { await Ws.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { }
            finally { _gate.Release(); }
        }
    }

    public class User
    {
        public string Email, Password;
        public decimal Balance;
        public List<Line> Lines = new();
        public List<Missed> MissedCalls = new(), MissedMessages = new();
        public List<Conn> Sockets = new(), Devices = new();
    }

    public class Store
    {
        public readonly object Lock = new();
        public readonly Catalogue Catalogue;
        public readonly decimal StartBalance;
        public readonly int TokenSeconds;
        public readonly Dictionary<string, User> Users = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, (User User, DateTime Expires)> AccessTokens = new();
        public readonly Dictionary<string, Capability> Capabilities = new();
        public readonly Dictionary<string, User> Owners = new();   // line number → owner
        public readonly Dictionary<string, Call> Calls = new();

        public Store(string cataloguePath, decimal startBalance, int tokenSeconds)
        {
            Catalogue = JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(cataloguePath));
            foreach (var c in Catalogue.Countries)
            {
                foreach (var n in c.Mobile)
                    (n.Country, n.AreaName) = (c, c.Description);
                foreach (var a in c.Areas)
                    foreach (var n in a.Numbers)
                        (n.Country, n.AreaCode, n.AreaName) = (c, a.Code, a.Description);
            }
            StartBalance = startBalance;
            TokenSeconds = tokenSeconds;
        }

        public static string NewSid(string prefix) => prefix + Guid.NewGuid().ToString("N");

        public static DateTime Now()
        {
            var t = DateTime.UtcNow;
            return new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        }

        public Country FindCountry(string iso) =>
            Catalogue.Countries.FirstOrDefault(c => string.Equals(c.IsoCode, iso, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<CatNumber> Free(IEnumerable<CatNumber> numbers) => numbers.Where(n => !Owners.ContainsKey(n.PhoneNumber));

        public CatNumber FindNumber(string phoneNumber) =>
            Catalogue.Countries.SelectMany(c => c.Mobile.Concat(c.Areas.SelectMany(a => a.Numbers)))
                .FirstOrDefault(n => n.PhoneNumber == phoneNumber);

        public User UserOfAccessToken(string token) =>
            token != null && AccessTokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow ? t.User : null;

        // Exactly one default line while the user has lines: keeps the first default, else makes the first line default.
        public static void KeepOneDefault(User u, Line preferred = null)
        {
            var keep = preferred ?? u.Lines.FirstOrDefault(l => l.DefaultNumber) ?? u.Lines.FirstOrDefault();
            foreach (var l in u.Lines)
                l.DefaultNumber = l == keep;
        }
    }
}
