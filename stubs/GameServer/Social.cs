// Stand-in for the game's servers (not here): mail, chat rooms, the arena leaderboard computed from the stored
// ratings, and the duels players fought against each other's defence decks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        // ---- mail ----

        List<Mail> MailOf(Account a)
        {
            return state.Mail.Where(m => string.Equals(m.To, a.Name, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        void Deliver(Account to, Account from, string type, string title, string msg, string items)
        {
            state.Mail.Add(new Mail
            {
                Id = NewId(), To = to.Name, From = from.Name, FromAlias = from.Alias == "" ? null : from.Alias, Sent = Stamp(),
                Type = type, Title = title, Msg = msg, Items = items ?? "",
            });
        }

        JsonNode MailCount(JsonObject r)
        {
            List<Mail> mine = MailOf(Me(r));
            return new JsonObject { ["num_mail"] = mine.Count, ["num_unopened"] = mine.Count(m => m.Opened == null) };
        }

        JsonNode GetMail(JsonObject r)
        {
            var list = new JsonArray();
            foreach (Mail m in MailOf(Me(r)))
                list.Add(new JsonObject
                {
                    ["id"] = m.Id, ["user_to"] = m.To, ["user_from"] = m.From, ["send_date"] = m.Sent, ["open_date"] = m.Opened,
                    ["type"] = m.Type, ["title"] = m.Title, ["msg"] = m.Msg, ["items"] = m.Items, ["user_from_alias"] = m.FromAlias,
                });
            return new JsonObject { ["mail"] = list };
        }

        Mail MyMail(JsonObject r)
        {
            Mail m = MailOf(Me(r)).FirstOrDefault(x => x.Id.ToString() == Str(r, "id"));
            if (m == null) throw Fail("Mail not found");
            return m;
        }

        JsonNode OpenMail(JsonObject r)
        {
            Mail m = MyMail(r);
            if (m.Opened == null) m.Opened = Stamp();
            return null;
        }

        JsonNode DeleteMail(JsonObject r)
        {
            state.Mail.Remove(MyMail(r));
            return null;
        }

        JsonNode SendMail(JsonObject r)
        {
            Account me = Me(r), to = FindPlayer(Str(r, "user_to"));
            if (to == null) throw Fail("Cannot find user_to");
            Deliver(to, me, Str(r, "type"), Str(r, "title"), Str(r, "msg"), Str(r, "items"));
            return null;
        }

        // ---- chat rooms (global rooms "room<N>", crew boards "crew<id>") ----

        JsonNode Posts(string room, Account reader, bool all)
        {
            List<Post> posts;
            if (!state.Chat.TryGetValue(room, out posts)) posts = new List<Post>();
            string key = reader.Name.ToLowerInvariant() + "|" + room;
            long seen;
            IEnumerable<Post> answer = !all && lastRead.TryGetValue(key, out seen) ? posts.Where(p => p.Id > seen) : posts.Skip(Math.Max(0, posts.Count - 50));
            if (posts.Count > 0) lastRead[key] = posts[posts.Count - 1].Id;
            var list = new JsonArray();
            foreach (Post p in answer)
                list.Add(new JsonObject { ["id"] = p.Id, ["name"] = p.Name, ["alias"] = p.Alias, ["timestamp"] = p.Time, ["post"] = Copy(p.Body) });
            return new JsonObject { ["posts"] = list };
        }

        JsonNode AddPost(string room, Account author, JsonNode body)
        {
            if (!(body is JsonObject)) throw Fail("Nothing to post");
            List<Post> posts;
            if (!state.Chat.TryGetValue(room, out posts)) state.Chat[room] = posts = new List<Post>();
            var p = new Post { Id = NewId(), Name = author.Name, Alias = author.Alias == "" ? author.Name : author.Alias, Time = Stamp(), Body = Copy(body) };
            posts.Add(p);
            if (posts.Count > 200) posts.RemoveAt(0);
            return new JsonObject { ["id"] = p.Id };
        }

        JsonNode GetMessages(JsonObject r) { return Posts("room" + Int(r, "room"), Me(r), Int(r, "all") == 1); }

        JsonNode PostMessage(JsonObject r) { return AddPost("room" + Int(r, "room"), Me(r), r["post"]); }

        // ---- arena leaderboard ----

        JsonNode GetLeader(JsonObject r)
        {
            Account me = Me(r);
            bool top = Int(r, "top") == 1;
            List<Account> players = state.Accounts.Values.Where(a => a.Save != null && !a.Banned).OrderByDescending(a => a.Elo).ThenBy(a => a.Name).ToList();
            var ranking = new JsonArray();
            foreach (var (rank, a) in Window(players, Math.Max(1, Int(r, "num")), top, players.IndexOf(me)))
                ranking.Add(new JsonObject { ["rank"] = rank, ["elo"] = a.Elo, ["name"] = a.Name, ["alias"] = AliasOrNull(a) });
            return new JsonObject { ["ranking"] = ranking, ["top"] = top ? 1 : 0 };
        }

        // ---- duels: the local player attacked someone's defence deck ----

        JsonNode AddDuel(JsonObject r)
        {
            Account me = Me(r), defender = Find(Str(r, "defender"));
            if (defender == null) throw Fail("Cannot find defender");
            var d = new Duel
            {
                Id = NewId(), Attacker = me.Name, AttackerAlias = me.Alias == "" ? me.Name : me.Alias,
                Defender = defender.Name, DefenderAlias = defender.Alias == "" ? defender.Name : defender.Alias, Time = Stamp(),
                AttackerDeck = Copy(r["attacker_deck"]), DefenderDeck = Copy(r["defender_deck"]),
                AttackerElo = Int(r, "attacker_elo"), DefenderElo = Int(r, "defender_elo"), Seed = Int(r, "seed"), Win = Int(r, "win") == 1,
            };
            state.Duels.Add(d);
            if (state.Duels.Count > 1000) state.Duels.RemoveAt(0);
            SettleDefense(defender, d.AttackerElo, d.Win);
            return new JsonObject { ["id"] = d.Id };
        }

        static JsonArray DuelList(IEnumerable<Duel> duels)
        {
            var list = new JsonArray();
            foreach (Duel d in duels)
                list.Add(new JsonObject
                {
                    ["id"] = d.Id, ["attacker"] = d.Attacker, ["attacker_alias"] = d.AttackerAlias, ["defender"] = d.Defender,
                    ["defender_alias"] = d.DefenderAlias, ["attacker_deck"] = Copy(d.AttackerDeck), ["defender_deck"] = Copy(d.DefenderDeck),
                    ["attacker_elo"] = d.AttackerElo, ["defender_elo"] = d.DefenderElo, ["seed"] = d.Seed, ["win"] = d.Win ? 1 : 0,
                });
            return list;
        }

        JsonNode GetDuels(JsonObject r)
        {
            Account me = Me(r);
            var mine = state.Duels.Where(d => !d.Deleted && string.Equals(d.Defender, me.Name, StringComparison.OrdinalIgnoreCase));
            return new JsonObject { ["duels"] = DuelList(mine.Reverse().Take(Int(r, "num"))) };
        }

        JsonNode DeleteDuel(JsonObject r)
        {
            Account me = Me(r);
            Duel d = state.Duels.FirstOrDefault(x => x.Id.ToString() == Str(r, "id")
                && (string.Equals(x.Defender, me.Name, StringComparison.OrdinalIgnoreCase) || string.Equals(x.Attacker, me.Name, StringComparison.OrdinalIgnoreCase)));
            if (d == null) throw Fail("Duel not found");
            d.Deleted = true;
            return null;
        }

        // Notable battles: those between the highest ratings, the latest first among equals.
        JsonNode TopBattles(JsonObject r)
        {
            var best = state.Duels.AsEnumerable().Reverse().OrderByDescending(d => Math.Max(d.AttackerElo, d.DefenderElo));
            return new JsonObject { ["duels"] = DuelList(best.Take(Int(r, "num"))) };
        }
    }
}
