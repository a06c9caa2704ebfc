// The start: dotnet run --project host -- [scene] [--platform P] [--prefs FILE] [--data FILE]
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
