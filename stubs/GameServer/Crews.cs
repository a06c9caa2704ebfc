// Stand-in for the game's servers (not here): crews (members, ranks, options, invites, message boards, crew mail)
// and crew battles, which are settled when their time is up: more wins for the attacker than for the defender is
// an attacker's victory, and the crews' ratings move as an Elo result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        Crew CrewById(int id) { return state.Crews.FirstOrDefault(c => c.Id == id); }

        Crew CrewByName(string name) { return state.Crews.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); }

        List<Account> Members(Crew c)
        {
            return state.Accounts.Values.Where(a => a.CrewId == c.Id).OrderByDescending(a => a.CrewPriv).ThenBy(a => a.Name).ToList();
        }

        Crew CrewOf(Account a)
        {
            Crew c = a.CrewId == 0 ? null : CrewById(a.CrewId);
            if (c == null) throw Fail("Not in crew");
            return c;
        }

        Account Member(Crew c, string name)
        {
            Account a = Find(name);
            if (a == null || a.CrewId != c.Id) throw Fail("Crew member not found");
            return a;
        }

        bool Active(Account a) { return (Now - a.LastSeen).TotalDays < 5; }

        // ---- battles ----

        DateTime BattleOver(Side s)
        {
            DateTime start;
            DateTime.TryParse(s.Time, out start);
            return start.AddSeconds(state.Config.CrewBattleSeconds);
        }

        void SettleBattles()
        {
            foreach (Crew att in state.Crews.Where(c => c.Off.Crew != "" && BattleOver(c.Off) <= Now))
            {
                Crew def = CrewByName(att.Off.Crew);
                bool defending = def != null && string.Equals(def.Def.Crew, att.Name, StringComparison.OrdinalIgnoreCase);
                int attWins = att.Off.Wins, defWins = defending ? def.Def.Wins : 0, result = attWins > defWins ? 1 : 0;
                double expected = 1 / (1 + Math.Pow(10, ((def == null ? att.Elo : def.Elo) - att.Elo) / 400.0));
                int change = (int)Math.Round(32 * (result - expected));
                string end = Stamp(BattleOver(att.Off));
                att.PrevOff = new Side { Crew = att.Off.Crew, Time = end, Wins = attWins, OppWins = defWins, Result = result, EloChange = change };
                att.Elo = Math.Max(0, att.Elo + change);
                att.Off = new Side();
                if (defending)
                {
                    def.PrevDef = new Side { Crew = att.Name, Time = end, Wins = defWins, OppWins = attWins, Result = result, EloChange = -change };
                    def.Elo = Math.Max(0, def.Elo - change);
                    def.Def = new Side();
                }
            }
            // A defence whose attacker has gone ends as the defender's victory.
            foreach (Crew def in state.Crews.Where(c => c.Def.Crew != "" && BattleOver(c.Def) <= Now))
            {
                def.PrevDef = new Side { Crew = def.Def.Crew, Time = Stamp(BattleOver(def.Def)), Wins = def.Def.Wins };
                def.Def = new Side();
            }
        }

        JsonObject CrewJson(Crew c)
        {
            List<Account> members = Members(c);
            var list = new JsonArray();
            foreach (Account a in members)
                list.Add(new JsonObject
                {
                    ["name"] = a.Name, ["alias"] = a.Alias == "" ? a.Name : a.Alias, ["elo"] = a.Elo, ["privilege"] = a.CrewPriv, ["time"] = Stamp(a.LastSeen),
                    ["crew_win"] = a.CrewWin, ["crew_lose"] = a.CrewLose, ["crew_off_win"] = a.CrewOffWin, ["crew_off_lose"] = a.CrewOffLose,
                    ["crew_def_win"] = a.CrewDefWin, ["crew_def_lose"] = a.CrewDefLose,
                });
            return new JsonObject
            {
                ["id"] = c.Id, ["name"] = c.Name, ["tagline"] = c.Tagline, ["elo"] = c.Elo, ["size"] = members.Count, ["skulls"] = c.Skulls,
                ["max_size"] = c.MaxSize, ["private"] = c.Private ? 1 : 0, ["created"] = c.Created, ["creator"] = c.Creator,
                ["def_crew"] = c.Def.Crew, ["def_time"] = c.Def.Time, ["def_wins"] = c.Def.Wins,
                ["off_crew"] = c.Off.Crew, ["off_time"] = c.Off.Time, ["off_wins"] = c.Off.Wins,
                ["prev_def_crew"] = c.PrevDef.Crew, ["prev_def_result"] = c.PrevDef.Result, ["prev_def_elo_chg"] = c.PrevDef.EloChange,
                ["prev_def_wins"] = c.PrevDef.Wins, ["prev_def_opp_wins"] = c.PrevDef.OppWins, ["prev_def_time"] = c.PrevDef.Time,
                ["prev_off_crew"] = c.PrevOff.Crew, ["prev_off_result"] = c.PrevOff.Result, ["prev_off_elo_chg"] = c.PrevOff.EloChange,
                ["prev_off_wins"] = c.PrevOff.Wins, ["prev_off_opp_wins"] = c.PrevOff.OppWins, ["prev_off_time"] = c.PrevOff.Time,
                ["members"] = list,
            };
        }

        JsonObject CrewSummary(Crew c, string idKey)
        {
            return new JsonObject { [idKey] = c.Id, ["name"] = c.Name, ["size"] = Members(c).Count, ["max_size"] = c.MaxSize, ["elo"] = c.Elo };
        }

        // ---- membership ----

        JsonNode NewCrew(JsonObject r)
        {
            Account me = Me(r);
            string name = Str(r, "crew_name").Trim();
            if (name == "") throw Fail("Please enter a crew name");
            if (CrewByName(name) != null) throw Fail("Crew exists");
            if (me.CrewId != 0 && CrewById(me.CrewId) != null) throw Fail("Already in a crew");
            var c = new Crew { Id = (int)NewId(), Name = name, Creator = me.Name, Created = Stamp(), Private = Int(r, "private") == 1, MaxSize = Int(r, "max_size") };
            state.Crews.Add(c);
            return new JsonObject { ["crew_id"] = c.Id };
        }

        JsonNode GetCrews(JsonObject r)
        {
            var crews = new JsonArray();
            foreach (Crew c in state.Crews.Where(c => !c.Private && Members(c).Count < c.MaxSize).OrderByDescending(c => c.Elo).Take(Int(r, "num")))
                crews.Add(CrewSummary(c, "crew_id"));
            return new JsonObject { ["crews"] = crews };
        }

        JsonNode JoinCrew(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewById(Int(r, "crew_id"));
            if (c == null) throw Fail("Crew not found");
            if (me.CrewId != 0 && CrewById(me.CrewId) != null) throw Fail("Already in a crew");
            List<Account> members = Members(c);
            if (members.Count >= c.MaxSize) throw Fail("Crew is full");
            string key = me.Name.ToLowerInvariant();
            if (c.Private && !c.Invited.Contains(key) && !(members.Count == 0 && me.Name == c.Creator)) throw Fail("Crew is private");
            c.Invited.Remove(key);
            me.CrewId = c.Id;
            me.CrewPriv = me.CrewWin = me.CrewLose = me.CrewOffWin = me.CrewOffLose = me.CrewDefWin = me.CrewDefLose = 0;
            return null;
        }

        JsonNode LeaveCrew(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewOf(me);
            me.CrewId = me.CrewPriv = 0;
            if (Members(c).Count == 0) state.Crews.Remove(c);
            return null;
        }

        JsonNode MyCrew(JsonObject r)
        {
            Account me = Me(r);
            SettleBattles();
            return CrewJson(CrewOf(me));
        }

        JsonNode GetSpecificCrew(JsonObject r)
        {
            SettleBattles();
            Crew c = CrewByName(Str(r, "crew_name"));
            if (c == null) throw Fail("Crew not found");
            return CrewJson(c);
        }

        JsonNode CrewOptions(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewOf(me);
            if (me.CrewPriv < 1) throw Fail("Not allowed");
            c.Tagline = Str(r, "tagline");
            c.Private = Int(r, "private") == 1;
            c.MaxSize = Int(r, "max_size");
            return null;
        }

        // Leaders rank others up to their own rank; with no active captain a quartermaster (or, with neither,
        // anyone, as the creator of a new crew is) may take the captaincy.
        JsonNode CrewPrivilege(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewOf(me);
            Account target = Member(c, Str(r, "user_name"));
            int priv = Math.Max(0, Math.Min(3, Int(r, "privilege")));
            List<Account> others = Members(c).Where(a => a != me && Active(a)).ToList();
            bool mutiny = target == me && priv == 2 && !others.Any(a => a.CrewPriv >= 2) && (me.CrewPriv == 1 || !others.Any(a => a.CrewPriv == 1));
            if (!mutiny && (me.CrewPriv < 2 || priv > me.CrewPriv)) throw Fail("Not allowed");
            target.CrewPriv = priv;
            return null;
        }

        JsonNode CrewKick(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewOf(me);
            Account target = Member(c, Str(r, "user_name"));
            if (me.CrewPriv <= target.CrewPriv) throw Fail("Not allowed");
            target.CrewId = target.CrewPriv = 0;
            return null;
        }

        JsonNode CrewInvite(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewOf(me);
            Account target = FindPlayer(Str(r, "target"));
            if (target == null) throw Fail("Crew member not found");
            if (!c.Invited.Contains(target.Name.ToLowerInvariant())) c.Invited.Add(target.Name.ToLowerInvariant());
            Deliver(target, me, "crew_invite", "Invitation to join " + c.Name, Str(r, "message"), c.Id.ToString());
            return null;
        }

        JsonNode CrewInfo(JsonObject r)
        {
            Me(r);
            Account a = FindPlayer(Str(r, "user_name"));
            if (a == null) throw Fail("Crew member not found");
            JsonNode deck = a.Defense ?? a.Gauntlet;
            if (deck == null) throw Fail("This player has no defense deck yet");
            JsonObject info = Opponent(a, a.Elo, deck);
            info["crew_priv"] = a.CrewId != 0 ? a.CrewPriv : 0;
            return info;
        }

        JsonNode MailCrew(JsonObject r)
        {
            Account me = Me(r);
            Crew c = CrewByName(Str(r, "crew_to"));
            if (c == null) throw Fail("Crew not found");
            foreach (Account a in Members(c).Where(a => a != me || Int(r, "allow_self") == 1))
                Deliver(a, me, Str(r, "type"), Str(r, "title"), Str(r, "msg"), Str(r, "items"));
            return null;
        }

        // ---- message board ----

        JsonNode CrewMessages(JsonObject r)
        {
            Account me = Me(r);
            return Posts("crew" + CrewOf(me).Id, me, Int(r, "all") == 1);
        }

        JsonNode CrewPost(JsonObject r)
        {
            Account me = Me(r);
            return AddPost("crew" + CrewOf(me).Id, me, r["post"]);
        }

        JsonNode DeleteCrewMessage(JsonObject r)
        {
            Account me = Me(r);
            List<Post> posts;
            state.Chat.TryGetValue("crew" + CrewOf(me).Id, out posts);
            Post p = posts == null ? null : posts.FirstOrDefault(x => x.Id.ToString() == Str(r, "id"));
            if (p == null) throw Fail("Message not found");
            if (p.Name != me.Name && me.CrewPriv < 1) throw Fail("Not allowed");
            posts.Remove(p);
            return null;
        }

        // ---- rankings and crew battles ----

        JsonNode CrewLeader(JsonObject r)
        {
            bool top = Int(r, "top") == 1;
            List<Crew> crews = state.Crews.OrderByDescending(c => c.Elo).ThenBy(c => c.Name).ToList();
            var ranking = new JsonArray();
            foreach (var (rank, c) in Window(crews, Math.Max(1, Int(r, "num")), top, crews.FindIndex(c => string.Equals(c.Name, Str(r, "name"), StringComparison.OrdinalIgnoreCase))))
                ranking.Add(new JsonObject { ["rank"] = rank.ToString(), ["elo"] = c.Elo.ToString(), ["name"] = c.Name });
            return new JsonObject { ["ranking"] = ranking, ["top"] = top ? 1 : 0 };
        }

        JsonNode GetAttackableCrews(JsonObject r)
        {
            Account me = Me(r);
            SettleBattles();
            Crew mine = me.CrewId == 0 ? null : CrewById(me.CrewId);
            int min = Int(r, "min_elo"), max = Int(r, "max_elo"), minSize = Int(r, "min_size");
            var crews = new JsonArray();
            foreach (Crew c in state.Crews.Where(c => c != mine && c.Def.Crew == "" && c.Elo >= min && c.Elo <= max && Members(c).Count >= minSize)
                .OrderByDescending(c => c.Elo).Take(Int(r, "num")))
                crews.Add(CrewSummary(c, "id"));
            return new JsonObject { ["crews"] = crews };
        }

        JsonNode ChallengeCrew(JsonObject r)
        {
            Account me = Me(r);
            SettleBattles();
            Crew mine = CrewOf(me), target = CrewByName(Str(r, "crew_name"));
            if (me.CrewPriv < 1) throw Fail("Not allowed");
            if (target == null) throw Fail("Crew not found");
            if (target == mine) throw Fail("You cannot attack your own crew");
            if (mine.Off.Crew != "") throw Fail("Your crew is already attacking");
            if (target.Def.Crew != "") throw Fail("That crew is already under attack");
            string now = Stamp();
            mine.Off = new Side { Crew = target.Name, Time = now };
            target.Def = new Side { Crew = mine.Name, Time = now };
            return null;
        }

        JsonNode CrewReport(JsonObject r)
        {
            Account me = Me(r);
            SettleBattles();
            Crew c = CrewOf(me);
            bool won = Int(r, "won") == 1, offensive = Int(r, "offensive") == 1;
            Side side = offensive ? c.Off : c.Def;
            if (side.Crew == "") throw Fail("No crew battle running");
            if (won) { side.Wins++; c.Skulls++; }
            if (won) me.CrewWin++; else me.CrewLose++;
            if (offensive) { if (won) me.CrewOffWin++; else me.CrewOffLose++; }
            else { if (won) me.CrewDefWin++; else me.CrewDefLose++; }
            return null;
        }
    }
}
