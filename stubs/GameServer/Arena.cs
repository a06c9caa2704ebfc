// Stand-in for the game's servers (not here): arena defence decks and ratings, arena and gauntlet opponents drawn
// from them, the running-battle record, the partial draft, and the tourneys (a schedule from the config, entries,
// pot, opponents and leaderboard).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        static JsonNode DeckOf(JsonObject r)
        {
            if (!(r["deck"] is JsonObject)) throw Fail("No deck");
            return Copy(r["deck"]);
        }

        // ---- arena and gauntlet ----

        JsonNode PushDeck(JsonObject r)
        {
            Account me = Me(r);
            me.Defense = DeckOf(r);
            me.Elo = Int(r, "elo");
            return null;
        }

        JsonNode SetElo(JsonObject r)
        {
            Me(r).Elo = Int(r, "elo");
            return null;
        }

        // The other players' stored decks, nearest rating first.
        JsonNode Opponents(Account me, int elo, int num, Func<Account, JsonNode> deckOf, Func<Account, bool> fits)
        {
            var missions = new JsonArray();
            foreach (Account a in state.Accounts.Values.Where(a => a != me && !a.Banned && deckOf(a) != null && fits(a))
                .OrderBy(a => Math.Abs(a.Elo - elo)).ThenBy(a => a.Name).Take(num))
                missions.Add(Opponent(a, a.Elo, deckOf(a)));
            return new JsonObject { ["missions"] = missions };
        }

        const int ArenaK = 32;   // as the game's @global.kFactor

        // The defender is away when attacked, so the server settles its side: the rating moves by the Elo result
        // against the attacker, and a defence won earns that much fame, as a won battle does in the game. Both go
        // into the defender's record too, which the game reads at sign-in.
        void SettleDefense(Account defender, int attackerElo, bool attackerWon)
        {
            double expected = 1 / (1 + Math.Pow(10, (attackerElo - defender.Elo) / 400.0));
            int change = (int)Math.Round(ArenaK * ((attackerWon ? 0 : 1) - expected));
            defender.Elo = Math.Max(0, defender.Elo + change);
            if (!(defender.Save is JsonObject save)) return;
            save["eloScore"] = defender.Elo;
            if (change > 0) save["bountyXP"] = (save["bountyXP"]?.GetValue<int>() ?? 0) + change;
        }

        JsonNode GetOpponents(JsonObject r)
        {
            Account me = Me(r);
            int min = Int(r, "min_elo"), max = Int(r, "max_elo");
            return Opponents(me, me.Elo, Int(r, "num"), a => a.Defense, a => a.Elo >= min && a.Elo <= max);
        }

        JsonNode StartGauntlet(JsonObject r)
        {
            Account me = Me(r);
            me.Gauntlet = DeckOf(r);
            return Opponents(me, Int(r, "elo"), Int(r, "num"), a => a.Defense ?? a.Gauntlet, a => true);
        }

        // ---- the battle running now, charged at the next sign-in if it never ends ----

        JsonNode BattleStart(JsonObject r)
        {
            Account me = Me(r);
            if (!(r["battle"] is JsonObject)) throw Fail("No battle");
            me.Battle = Copy(r["battle"]);
            return null;
        }

        JsonNode BattleEnd(JsonObject r)
        {
            Me(r).Battle = null;
            return null;
        }

        // ---- the partial draft deck ----

        JsonNode GetTourneyBuild(JsonObject r) { return new JsonObject { ["deck"] = Copy(Me(r).DraftBuild) }; }

        JsonNode SetTourneyBuild(JsonObject r)
        {
            Me(r).DraftBuild = r["deck"] is JsonObject ? Copy(r["deck"]) : null;
            return null;
        }

        // ---- tourneys ----

        int TourneyIndex()
        {
            return (int)Math.Floor((Now - state.Config.TourneyStart).TotalHours / Math.Max(1, state.Config.TourneyHours));
        }

        DateTime TourneyStartTime(int index) { return state.Config.TourneyStart.AddHours((double)index * Math.Max(1, state.Config.TourneyHours)); }

        int TourneyType(int index)
        {
            List<int> types = state.Config.TourneyTypes;
            return types.Count == 0 ? 0 : types[((index % types.Count) + types.Count) % types.Count];
        }

        Tourney CurrentTourney(bool make)
        {
            int index = TourneyIndex();
            Tourney t;
            if (!state.Tourneys.TryGetValue(index.ToString(), out t) && make)
                state.Tourneys[index.ToString()] = t = new Tourney { Type = TourneyType(index) };
            return t;
        }

        Entry EntryOf(Account a)
        {
            Tourney t = CurrentTourney(false);
            Entry e;
            if (a == null || t == null || !t.Entries.TryGetValue(a.Name.ToLowerInvariant(), out e)) throw Fail("Not in tourney!");
            return e;
        }

        // Entrants, best tourney rating first.
        List<KeyValuePair<string, Entry>> Standings()
        {
            Tourney t = CurrentTourney(false);
            if (t == null) return new List<KeyValuePair<string, Entry>>();
            return t.Entries.Where(e => Find(e.Key) != null).OrderByDescending(e => e.Value.Elo).ThenBy(e => e.Key).ToList();
        }

        // The current tourney and the next ones, for the entry and schedule dialogs, up to the first repeated type:
        // the game keeps one set of times per type.
        JsonNode GetTourneyInfo(JsonObject r)
        {
            int index = TourneyIndex();
            var tourneys = new JsonArray();
            var types = new HashSet<int>();
            for (int i = index; i < index + 4 && types.Add(TourneyType(i)); i++)
                tourneys.Add(new JsonObject { ["type"] = TourneyType(i), ["start_time"] = Stamp(TourneyStartTime(i)), ["end_time"] = Stamp(TourneyStartTime(i + 1)) });
            Tourney t = CurrentTourney(false);
            Account a = Find(Str(r, "name"));
            Entry e = null;
            bool entered = a != null && t != null && t.Entries.TryGetValue(a.Name.ToLowerInvariant(), out e);
            return new JsonObject
            {
                ["tourneys"] = tourneys, ["in_tourney"] = entered ? 1 : 0, ["tourney_elo"] = entered ? e.Elo : 0,
                ["num_players"] = t == null ? 0 : t.Entries.Count, ["pot_size"] = t == null ? 0 : t.Pot,
            };
        }

        JsonNode JoinTourney(JsonObject r)
        {
            Account a = Named(r);
            JsonNode deck = DeckOf(r);
            Tourney t = CurrentTourney(true);
            if (t.Entries.ContainsKey(a.Name.ToLowerInvariant())) throw Fail("Already in tourney");
            t.Entries[a.Name.ToLowerInvariant()] = new Entry { Deck = deck };
            t.Pot += Int(r, "pot");
            return null;
        }

        JsonNode PushTourneyDeck(JsonObject r)
        {
            Entry e = EntryOf(Named(r));
            e.Deck = DeckOf(r);
            e.Elo = Int(r, "elo");
            return null;
        }

        JsonNode SetTourneyElo(JsonObject r)
        {
            EntryOf(Me(r)).Elo = Int(r, "elo");
            return null;
        }

        // Entrants ranked within range_up places above and range_down places below the player.
        JsonNode GetTourneyOpponents(JsonObject r)
        {
            Account me = Me(r);
            EntryOf(me);
            List<KeyValuePair<string, Entry>> standings = Standings();
            int mine = standings.FindIndex(e => e.Key == me.Name.ToLowerInvariant());
            var missions = new JsonArray();
            for (int i = Math.Max(0, mine - Int(r, "range_up")); i <= mine + Int(r, "range_down") && i < standings.Count && missions.Count < Int(r, "limit"); i++)
                if (i != mine && standings[i].Value.Deck != null)
                    missions.Add(Opponent(Find(standings[i].Key), standings[i].Value.Elo, standings[i].Value.Deck));
            return new JsonObject { ["missions"] = missions };
        }

        JsonNode TourneyLeader(JsonObject r)
        {
            bool top = Int(r, "top") == 1;
            List<KeyValuePair<string, Entry>> standings = Standings();
            int mine = standings.FindIndex(e => e.Key == Str(r, "name").ToLowerInvariant());
            var ranking = new JsonArray();
            foreach (var (rank, e) in Window(standings, Math.Max(1, Int(r, "num")), top, mine))
            {
                Account a = Find(e.Key);
                ranking.Add(new JsonObject { ["rank"] = rank, ["elo"] = e.Value.Elo, ["name"] = a.Name, ["alias"] = AliasOrNull(a) });
            }
            return new JsonObject { ["ranking"] = ranking, ["top"] = top ? 1 : 0 };
        }
    }
}
