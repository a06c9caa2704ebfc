// Stand-in for the game's servers (not here): the state they keep, held in memory and written to the data file as
// JSON so that a later start finds it. Saves, decks and battle records are kept as the JSON the game sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
    public class State
    {
        public Config Config = new Config();
        public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();   // by lower-case name
        public Dictionary<string, string> Sessions = new Dictionary<string, string>();      // token -> account key
        public List<Mail> Mail = new List<Mail>();
        public Dictionary<string, List<Post>> Chat = new Dictionary<string, List<Post>>();   // room -> posts
        public List<Duel> Duels = new List<Duel>();
        public List<Crew> Crews = new List<Crew>();
        public Dictionary<string, Tourney> Tourneys = new Dictionary<string, Tourney>();     // by schedule index
        public long NextId = 1;
    }

    // Settings an operator would set; written with the state so they can be edited in the data file.
    public class Config
    {
        public string Motd = "";
        public string MinVersion = "";                 // clients older than this are asked to update ("" = any)
        public DateTime SeasonStart;                   // arena and crew seasons run SeasonDays from here
        public int SeasonDays = 28;
        public int CrewBattleSeconds = 43200;          // as CrewSceneManager.crewBattlesTime
        public DateTime TourneyStart;                  // tourney n runs TourneyHours from TourneyStart + n * TourneyHours
        public int TourneyHours = 72;
        public List<int> TourneyTypes = new List<int> { 1 };   // TourneyData IDs, taken in turn
    }

    public class Account
    {
        public string Name, PasswordHash, Salt, Email, Alias = "";
        public bool Banned;
        public string LinkCode, LinkedTo, RecoveryCode;
        public DateTime Created, LastSeen;
        public JsonNode Save;                          // the player record; null until new_user
        public int Elo = 400;
        public JsonNode Defense, Gauntlet, Battle, DraftBuild;
        public Charge Charge;
        public int CrewId, CrewPriv, CrewWin, CrewLose, CrewOffWin, CrewOffLose, CrewDefWin, CrewDefLose;
    }

    public class Charge { public int Amount, State; public string Product, Price; }

    public class Mail
    {
        public long Id;
        public string To, From, FromAlias, Sent, Opened, Type, Title, Msg, Items;
    }

    public class Post { public long Id; public string Name, Alias, Time; public JsonNode Body; }

    public class Duel
    {
        public long Id;
        public string Attacker, AttackerAlias, Defender, DefenderAlias, Time;
        public JsonNode AttackerDeck, DefenderDeck;
        public int AttackerElo, DefenderElo, Seed;
        public bool Win, Deleted;
    }

    public class Crew
    {
        public int Id, MaxSize, Elo = 400, Skulls;
        public string Name, Tagline = "", Creator, Created;
        public bool Private;
        public List<string> Invited = new List<string>();
        public Side Off = new Side(), Def = new Side(), PrevOff = new Side(), PrevDef = new Side();
    }

    // One side of a crew battle: the other crew, its start (or, for a finished one, end) time and the wins.
    public class Side { public string Crew = "", Time = ""; public int Wins, OppWins, Result, EloChange; }

    public class Tourney
    {
        public int Type, Pot;
        public Dictionary<string, Entry> Entries = new Dictionary<string, Entry>();
    }

    public class Entry { public int Elo = 400; public JsonNode Deck; }

    // Thrown by a handler: the answer carries this text as its error.
    public class Refusal : Exception { public Refusal(string message) : base(message) { } }

    public partial class Server
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        static readonly JsonSerializerOptions Wire = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly object gate = new object();
        readonly string dataFile;
        string written;
        internal State state = new State();
        // In memory only: the last chat post each reader got, per room.
        readonly Dictionary<string, long> lastRead = new Dictionary<string, long>();

        // The server's clock (UTC); a test may replace it.
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        DateTime Now { get { return Clock(); } }
        string Stamp() { return Stamp(Now); }
        static string Stamp(DateTime t) { return t.ToString("s"); }

        void Load()
        {
            if (dataFile != null && File.Exists(dataFile))
            {
                written = File.ReadAllText(dataFile);
                state = JsonSerializer.Deserialize<State>(written, Json);
            }
            DateTime today = Now.Date;
            if (state.Config.SeasonStart == default(DateTime)) state.Config.SeasonStart = today;
            if (state.Config.TourneyStart == default(DateTime)) state.Config.TourneyStart = today;
        }

        void Store()
        {
            if (dataFile == null) return;
            string text = JsonSerializer.Serialize(state, Json);
            if (text == written) return;
            File.WriteAllText(dataFile + ".tmp", text);
            File.Move(dataFile + ".tmp", dataFile, true);
            written = text;
        }

        // ---- helpers shared by the handlers ----

        static Refusal Fail(string message) { return new Refusal(message); }

        static string Str(JsonObject r, string key)
        {
            JsonNode n = r[key];
            if (n == null) return "";
            return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
        }

        static int Int(JsonObject r, string key)
        {
            JsonNode n = r[key];
            if (n == null) return 0;
            if (n.GetValueKind() == JsonValueKind.Number) return (int)n.GetValue<double>();
            if (n.GetValueKind() == JsonValueKind.True) return 1;
            int v;
            int.TryParse(Str(r, key), out v);
            return v;
        }

        static JsonNode Copy(JsonNode n) { return n == null ? null : n.DeepClone(); }

        long NewId() { return state.NextId++; }

        static string Token(int length, string alphabet)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]);
            return sb.ToString();
        }

        static string Hash(string salt, string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));
        }

        Account Find(string name)
        {
            Account a;
            return name != null && state.Accounts.TryGetValue(name.ToLowerInvariant(), out a) ? a : null;
        }

        // By account name, else by alias.
        Account FindPlayer(string nameOrAlias)
        {
            return Find(nameOrAlias) ?? state.Accounts.Values.FirstOrDefault(a => a.Alias != "" && string.Equals(a.Alias, nameOrAlias, StringComparison.OrdinalIgnoreCase));
        }

        // The account whose session the request carries.
        Account Me(JsonObject r)
        {
            string key;
            if (!state.Sessions.TryGetValue(Str(r, "session"), out key) || !state.Accounts.ContainsKey(key)) throw Fail("Invalid session");
            Account me = state.Accounts[key];
            me.LastSeen = Now;
            return me;
        }

        // Requests that carry only the player's name (the tourney ones).
        Account Named(JsonObject r)
        {
            Account a = Find(Str(r, "name"));
            if (a == null) throw Fail("Not found");
            return a;
        }

        static JsonNode AliasOrNull(Account a) { return a.Alias == "" ? null : JsonValue.Create(a.Alias); }

        // An opponent as the arena, gauntlet and tourney lists give it.
        static JsonObject Opponent(Account a, int elo, JsonNode deck)
        {
            return new JsonObject { ["name"] = a.Name, ["alias"] = a.Alias == "" ? a.Name : a.Alias, ["elo"] = elo, ["deck"] = Copy(deck) };
        }

        // Ranks 1.. for a sorted list: the first num, or num around the index `me`.
        static IEnumerable<(int rank, T item)> Window<T>(List<T> sorted, int num, bool top, int me)
        {
            int start = top || me < 0 ? 0 : Math.Max(0, Math.Min(me - num / 2, sorted.Count - num));
            return sorted.Skip(start).Take(num).Select((x, i) => (start + i + 1, x));
        }

        // The end of the season running now.
        DateTime SeasonEnd()
        {
            Config c = state.Config;
            DateTime end = c.SeasonStart.AddDays(Math.Max(1, c.SeasonDays));
            while (end <= Now) end = end.AddDays(Math.Max(1, c.SeasonDays));
            return end;
        }
    }
}
