// Stand-in for the game's servers (not here): accounts and sign-in (log in, platform ids, registration, recovery
// codes, which are printed to the log instead of e-mailed), sessions, the player record, aliases, account links,
// and the billing answers (never paid) and analytics lines.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const string Digits = "0123456789", Lower = "abcdefghijklmnopqrstuvwxyz0123456789";

        JsonNode Login(JsonObject r)
        {
            Account a = Find(Str(r, "name"));
            if (a == null || a.PasswordHash == null || Hash(a.Salt, Str(r, "password")) != a.PasswordHash)
                throw Fail("Invalid user name or password");
            return OpenSession(a);
        }

        // Kongregate, web, Facebook and Google Play ids: the platform vouched for the id, so a first sign-in makes the account.
        JsonNode PlatformLogin(JsonObject r)
        {
            string name = Str(r, "name"), alias = Str(r, "alias");
            if (name == "") throw Fail("Invalid user name or password");
            Account a = Find(name);
            if (a == null)
            {
                a = new Account { Name = name, Created = Now };
                state.Accounts[name.ToLowerInvariant()] = a;
                Log("new " + Str(r, "platform") + " account " + name);
            }
            // A password account signs in from the web page only while the page's token (a session of it) is open.
            else if (a.PasswordHash != null && !(Str(r, "platform") == "web" && state.Sessions.ContainsValue(a.Name.ToLowerInvariant())))
                throw Fail("Invalid user name or password");
            if (a.Alias == "" && alias != "" && !AliasTaken(alias, a)) a.Alias = alias;
            return OpenSession(a);
        }

        JsonNode OpenSession(Account a)
        {
            for (int hops = 0; a.LinkedTo != null && Find(a.LinkedTo) != null && hops < 10; hops++) a = Find(a.LinkedTo);
            if (a.Banned) throw Fail("Account disabled");
            string key = a.Name.ToLowerInvariant();
            foreach (string old in state.Sessions.Where(s => s.Value == key).Select(s => s.Key).ToList()) state.Sessions.Remove(old);
            string token = Token(32, Lower);
            state.Sessions[token] = key;
            a.LastSeen = Now;
            return new JsonObject { ["name"] = a.Name, ["session"] = token };
        }

        JsonNode Register(JsonObject r)
        {
            string name = Str(r, "name").Trim(), email = Str(r, "email").Trim();
            if (name == "") throw Fail("Please enter a user name");
            if (Find(name) != null) throw Fail("Name already taken");
            if (Str(r, "password") == "") throw Fail("Please enter a password");
            if (Str(r, "password") != Str(r, "confirm_password")) throw Fail("Passwords do not match");
            if (email != Str(r, "confirm_email").Trim()) throw Fail("Email addresses do not match");
            if (email != "" && ByEmail(email) != null) throw Fail("Email already registered");
            var a = new Account { Name = name, Email = email, Salt = Token(16, Lower), Created = Now };
            a.PasswordHash = Hash(a.Salt, Str(r, "password"));
            state.Accounts[name.ToLowerInvariant()] = a;
            // Nothing is e-mailed here, so the account is active at once; the player signs in with it.
            return new JsonObject { ["auto_login"] = 0 };
        }

        Account ByEmail(string email)
        {
            return state.Accounts.Values.FirstOrDefault(a => !string.IsNullOrEmpty(a.Email) && string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        JsonNode SendRecovery(JsonObject r)
        {
            Account a = ByEmail(Str(r, "email"));
            if (a == null || a.PasswordHash == null) throw Fail("Player not found");
            a.RecoveryCode = Token(6, Digits);
            Log("recovery code for " + a.Email + ": " + a.RecoveryCode);
            return null;
        }

        Account Recovering(JsonObject r)
        {
            Account a = ByEmail(Str(r, "email"));
            if (a == null) throw Fail("Player not found");
            if (a.RecoveryCode == null || a.RecoveryCode != Str(r, "code").Trim()) throw Fail("Incorrect code");
            return a;
        }

        JsonNode VerifyRecovery(JsonObject r) { Recovering(r); return null; }

        JsonNode ResetPassword(JsonObject r)
        {
            Account a = Recovering(r);
            if (Str(r, "password") == "") throw Fail("Please enter a password");
            if (Str(r, "password") != Str(r, "confirm_password")) throw Fail("Passwords do not match");
            a.Salt = Token(16, Lower);
            a.PasswordHash = Hash(a.Salt, Str(r, "password"));
            a.RecoveryCode = null;
            return null;
        }

        // What the game learns when its session opens.
        JsonNode SessionInfo(Account a, JsonObject r)
        {
            DateTime seasonEnd = SeasonEnd();
            return new JsonObject
            {
                ["session"] = Str(r, "session"), ["name"] = a.Name, ["alias"] = a.Alias,
                ["motd"] = state.Config.Motd, ["min_version"] = state.Config.MinVersion, ["server_time"] = Stamp(),
                ["arena_season_end"] = Stamp(seasonEnd), ["crew_season_end"] = Stamp(seasonEnd),
                ["battle_state"] = Copy(a.Battle),
            };
        }

        JsonNode GetSession(JsonObject r)
        {
            Account me = Me(r);
            if (me.Banned) throw Fail("Account disabled");
            // A record never stored since new_user counts as none: the game makes a general again.
            if (me.Save == null || (me.Save is JsonObject o && o.Count == 0)) throw Fail("Not found");
            return SessionInfo(me, r);
        }

        JsonNode NewUser(JsonObject r)
        {
            Account me = Me(r);
            if (me.Save == null) me.Save = new JsonObject();
            return SessionInfo(me, r);
        }

        JsonNode Logout(JsonObject r)
        {
            Me(r);
            state.Sessions.Remove(Str(r, "session"));
            return null;
        }

        JsonNode GetPlayer(JsonObject r)
        {
            Account me = Me(r);
            if (me.Save == null) throw Fail("Not found");
            return new JsonObject { ["save"] = Copy(me.Save) };
        }

        // The save is the game's own business: it is kept as sent. The elo and alias beside it feed the lists.
        JsonNode StorePlayer(JsonObject r)
        {
            Account me = Me(r);
            if (!(r["save"] is JsonObject)) throw Fail("No save data");
            me.Save = Copy(r["save"]);
            if (r["elo"] != null) me.Elo = Int(r, "elo");
            string alias = Str(r, "alias");
            if (me.Alias == "" && alias != "" && !AliasTaken(alias, me)) me.Alias = alias;
            return null;
        }

        bool AliasTaken(string alias, Account me)
        {
            return state.Accounts.Values.Any(a => a != me && (string.Equals(a.Alias, alias, StringComparison.OrdinalIgnoreCase)
                || string.Equals(a.Name, alias, StringComparison.OrdinalIgnoreCase)));
        }

        JsonNode CheckAlias(JsonObject r)
        {
            Account me = Me(r);
            string alias = Str(r, "alias").Trim();
            if (alias == "" || AliasTaken(alias, me)) throw Fail("Alias in use");
            me.Alias = alias;
            return null;
        }

        // Kongregate's check of its own token is not here: a user id and a token are what it would check.
        JsonNode KongAuth(JsonObject r)
        {
            if (Str(r, "user_id") == "" || Str(r, "user_id") == "0" || Str(r, "auth_token") == "") throw Fail("Kongregate authentication failed");
            return null;
        }

        // The web page's token is a session this server opened.
        JsonNode WebLogin(JsonObject r)
        {
            string key;
            if (!state.Sessions.TryGetValue(Str(r, "token"), out key) || !state.Accounts.ContainsKey(key)) throw Fail("Invalid token");
            Account a = state.Accounts[key];
            return new JsonObject { ["user_id"] = a.Name, ["alias"] = a.Alias };
        }

        JsonNode GetLinkCode(JsonObject r)
        {
            Account me = Me(r);
            me.LinkCode = Token(12, Lower);
            return new JsonObject { ["code"] = me.LinkCode };
        }

        // From now on a sign-in to this account opens the account that issued the code.
        JsonNode LinkAccount(JsonObject r)
        {
            Account me = Me(r);
            string code = Str(r, "code").Trim().ToLowerInvariant();
            Account target = state.Accounts.Values.FirstOrDefault(a => a.LinkCode != null && a.LinkCode == code);
            if (code == "" || target == null || target == me) throw Fail("Invalid link code");
            me.LinkedTo = target.Name;
            target.LinkCode = null;
            string key = me.Name.ToLowerInvariant();
            foreach (string old in state.Sessions.Where(s => s.Value == key).Select(s => s.Key).ToList()) state.Sessions.Remove(old);
            return null;
        }

        // Card payments: the charge is recorded and declined, as nothing is ever paid here.
        JsonNode PaywallCharge(JsonObject r)
        {
            Account me = Me(r);
            me.Charge = new Charge { Amount = Int(r, "amount"), Product = Str(r, "product"), Price = Str(r, "price"), State = 202 };
            Log("card charge of " + me.Charge.Price + " for " + me.Charge.Amount + " " + me.Charge.Product + " by " + me.Name + ": declined");
            return null;
        }

        JsonNode PaywallState(JsonObject r)
        {
            Account me = Me(r);
            Charge c = me.Charge ?? new Charge { State = 999, Product = "" };
            me.Charge = null;
            return new JsonObject { ["state"] = c.State, ["amount"] = c.Amount, ["product"] = c.Product, ["error"] = c.State == 202 ? "declined" : "" };
        }

        JsonNode ValidateReceipt(JsonObject r)
        {
            Me(r);
            throw Fail("Receipt could not be verified");
        }

        // Analytics and platform bookkeeping: printed only.
        JsonNode LogEvent(JsonObject r)
        {
            Log(Str(r, "name") + " " + Str(r, "event") + ": " + Str(r, "details"));
            return null;
        }
    }
}
