// The host's scene table, its part of Unity and no more: the ten scenes in build order, each with the short list of
// its roots. An entry "Name" is an object carrying the component class Name; "Parent/Name" puts it under Parent;
// "Name=A+B" gives the object Name the components A and B; "#Path" is the stand-in for a part of the scene file, read from Resources/ into the scene (also "Parent/#Path").
// What the missing scene files held comes from those prefabs and the serializer's defaults.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        const string Common = "#PersistManager;Main Camera=Camera;#Canvas;";

        public static readonly Dictionary<string, string> Table = new Dictionary<string, string>
        {
            ["splash"] = Common + "Canvas/#Scenes/Splash",
            ["home"] = Common + "Canvas/#Scenes/LoadingPanel;Canvas/#Scenes/Home",
            ["mission"] = Common + "Canvas/#Scenes/LoadingPanel;#Scenes/MissionMap;Canvas/#Scenes/Mission",
            ["battle"] = Common + "Canvas/#Scenes/LoadingPanel;Canvas/#Scenes/Battle",
            ["deck"] = Common + "Canvas/#Scenes/LoadingPanel;Canvas/#Scenes/Deck",
            ["shop"] = Common + "Canvas/#Scenes/LoadingPanel;Canvas/#Scenes/Shop",
            ["treasures"] = Common + "Canvas/#Scenes/LoadingPanel;Canvas/#Scenes/Treasures",
            ["heroes"] = Common + "Canvas/#Scenes/LoadingPanel;Canvas/#Scenes/Heroes",
            ["arena"] = Common + "Canvas/#Scenes/Arena",
            ["crew"] = Common + "Canvas/#Scenes/Crew",
        };

        public static readonly string[] Order = { "splash", "home", "mission", "battle", "deck", "shop", "treasures", "heroes", "arena", "crew" };

        public static void Install()
        {
            Engine.SceneNames = Order.ToList();
            Engine.SceneBuilder = Build;
        }

        static void Build(string scene)
        {
            var made = new Dictionary<string, GameObject>();
            foreach (string entry in Table[scene].Split(';'))
            {
                int slash = entry.LastIndexOf('/', entry.Contains('#') ? entry.IndexOf('#') : entry.Length - 1);
                string parent = slash < 0 ? null : entry.Substring(0, slash);
                string spec = entry.Substring(slash + 1);
                GameObject go;
                if (spec.StartsWith("#"))
                {
                    go = Resources.LoadIntoScene(spec.Substring(1));
                }
                else
                {
                    string[] parts = spec.Split('=');
                    go = new GameObject(parts[0], false, parent != null || parts[0] == "Canvas");
                    foreach (string type in (parts.Length > 1 ? parts[1] : parts[0]).Split('+'))
                        go.AddComponent(Type.GetType(type + ", Game") ?? Type.GetType("UnityEngine." + type + ", Stubs", true));
                    if (go.GetComponent<Camera>() != null) go.tag = "MainCamera";
                }
                if (parent != null) go.transform.SetParent(made[parent].transform, false);
                made[go.name] = go;
            }
        }
    }
}
