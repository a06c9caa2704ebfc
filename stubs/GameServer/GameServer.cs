// Stand-in for the game's servers (not here): an HTTP server on 127.0.0.1 at a free port. It serves the asset-bundle
// files (blank: the bundles hold no art here) and answers the game's JSON requests in the server envelope
// {"error": null or a message, "result": ...}, each from the state it keeps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public partial class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<JsonObject, JsonNode>> commands;

        public string Url { get; private set; }
        public string BundleUrl { get { return Url + "bundles/"; } }
        // Bundle downloads answer 503 while this is set, as a server that is down would.
        public bool BundlesDown { get; set; }

        // dataFile: where the state lives between starts (null: memory only).
        public Server(string dataFile = null)
        {
            this.dataFile = dataFile;
            Load();
            commands = new Dictionary<string, Func<JsonObject, JsonNode>>
            {
                // sign-in (loginMenu) and session (ServerManager)
                ["login"] = Login, ["platform_login"] = PlatformLogin, ["register"] = Register,
                ["send_recovery"] = SendRecovery, ["verify_recovery"] = VerifyRecovery, ["reset_password"] = ResetPassword,
                ["get_session"] = GetSession, ["new_user"] = NewUser, ["logout"] = Logout,
                ["get_player"] = GetPlayer, ["store_player"] = StorePlayer, ["check_alias"] = CheckAlias,
                ["kong_auth"] = KongAuth, ["web_login"] = WebLogin, ["get_link_code"] = GetLinkCode, ["link_account"] = LinkAccount,
                ["paywall_charge"] = PaywallCharge, ["paywall_state"] = PaywallState, ["validate_receipt"] = ValidateReceipt,
                ["log"] = LogEvent,
                // mail, chat, leaderboard, duels
                ["mail_count"] = MailCount, ["get_mail"] = GetMail, ["open_mail"] = OpenMail, ["delete_mail"] = DeleteMail,
                ["send_mail"] = SendMail, ["get_msgs"] = GetMessages, ["post_msg"] = PostMessage, ["get_leader"] = GetLeader,
                ["add_duel"] = AddDuel, ["get_duels"] = GetDuels, ["delete_duel"] = DeleteDuel, ["top_battles"] = TopBattles,
                // arena, gauntlet, battles, tourneys
                ["push_deck"] = PushDeck, ["set_elo"] = SetElo, ["get_opps"] = GetOpponents, ["start_gauntlet"] = StartGauntlet,
                ["battle_start"] = BattleStart, ["battle_end"] = BattleEnd,
                ["get_tourney_build"] = GetTourneyBuild, ["set_tourney_build"] = SetTourneyBuild, ["set_tourney_elo"] = SetTourneyElo,
                ["get_tourney_info"] = GetTourneyInfo, ["join_tourney"] = JoinTourney, ["push_tourney_deck"] = PushTourneyDeck,
                ["get_tourney_opps"] = GetTourneyOpponents, ["tourney_leader"] = TourneyLeader,
                // crews
                ["new_crew"] = NewCrew, ["get_crews"] = GetCrews, ["join_crew"] = JoinCrew, ["leave_crew"] = LeaveCrew,
                ["my_crew"] = MyCrew, ["crew_opts"] = CrewOptions, ["crew_priv"] = CrewPrivilege, ["crew_kick"] = CrewKick,
                ["crew_msgs"] = CrewMessages, ["del_crew_msg"] = DeleteCrewMessage, ["crew_post"] = CrewPost,
                ["crew_invite"] = CrewInvite, ["get_crewleader"] = CrewLeader, ["get_specific_crew"] = GetSpecificCrew,
                ["get_attackable_crews"] = GetAttackableCrews, ["challenge_crew"] = ChallengeCrew, ["crew_report"] = CrewReport,
                ["crew_info"] = CrewInfo, ["mail_crew"] = MailCrew,
            };
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (path.StartsWith("/bundles/"))
                {
                    if (BundlesDown) { ctx.Response.StatusCode = 503; ctx.Response.Close(); return; }
                    Log("bundle " + path.Substring("/bundles/".Length));
                    ctx.Response.Close(new byte[0], false);
                    return;
                }
                if (ctx.Request.HttpMethod != "POST") { ctx.Response.StatusCode = 404; ctx.Response.Close(); return; }
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                byte[] answer = Encoding.UTF8.GetBytes(Handle(body));
                ctx.Response.ContentType = "application/json";
                ctx.Response.Close(answer, false);
            }
            catch (Exception e)
            {
                Log("error: " + e.Message);
            }
        }

        // One request: {"cmd": ..., ...} -> {"error": null or a message, "result": ...}.
        public string Handle(string body)
        {
            string cmd = "?", error = null;
            JsonNode result = null;
            try
            {
                JsonObject request = JsonNode.Parse(body) as JsonObject;
                if (request == null) throw Fail("Bad request");
                cmd = Str(request, "cmd");
                Func<JsonObject, JsonNode> handler;
                if (!commands.TryGetValue(cmd, out handler)) throw Fail("Unknown command " + cmd);
                lock (gate)
                {
                    try { result = handler(request); }
                    finally { Store(); }
                }
            }
            catch (Refusal e) { error = e.Message; }
            catch (JsonException) { error = "Bad request"; }
            catch (Exception e) { error = "Server error"; Log(e.ToString()); }
            Log(cmd + (error == null ? "" : ": " + error));
            var answer = new JsonObject { ["error"] = error, ["result"] = result };
            return answer.ToJsonString(Wire);
        }

        static void Log(string line) { Console.WriteLine("[server] " + line); }

        public void Dispose() { listener.Close(); }
    }
}
