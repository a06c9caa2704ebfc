// The start: dotnet run --project host -- [scene] [--platform P] [--prefs FILE] [--data FILE]
//   [--kongregate USERID:NAME:TOKEN] [--googleplay ID:NAME]  (a signed-in platform user; none by default)
//   [--page URL] [--webtoken TOKEN]  (the WebGL build's page address and its visitor's sign-in token; none by default)
// Then one typed command a line (see Session.Execute); the session ends at "quit" or the end of the input.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "splash", prefs = "prefs.json", data = "server-data.json";
            RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--platform": platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true); break;
                    case "--prefs": prefs = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--kongregate":
                        string[] kong = args[++i].Split(':');
                        Kongregate.isConnected = true;
                        Kongregate.userId = kong[0];
                        Kongregate.username = kong.Length > 1 ? kong[1] : "";
                        Kongregate.authToken = kong.Length > 2 ? kong[2] : "";
                        break;
                    case "--googleplay":
                        string[] gp = args[++i].Split(':');
                        GooglePlayGames.PlayGamesPlatform.userId = gp[0];
                        GooglePlayGames.PlayGamesPlatform.userName = gp.Length > 1 ? gp[1] : gp[0];
                        break;
                    case "--page": WebPage.Address = args[++i]; break;
                    case "--webtoken": WebPage.token = args[++i]; break;
                    default: scene = args[i]; break;
                }
            }
            using (var session = new Session(scene, platform, prefs, data))
            {
                Engine.Run(1f);
                string line;
                while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    if (!session.Execute(line)) break;
                }
            }
            return 0;
        }
    }
}
