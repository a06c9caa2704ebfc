// Stand-in for the browser page that loads the WebGL build (a host these machines lack) and its script. Host
// settings: the page's address (--page URL; none: "") and its visitor's web sign-in token (--webtoken TOKEN; none:
// "", nobody signed in on the site). The build's "__Internal" imports are mapped to libwebpage.so (page.c), and the
// page's functions that Application.ExternalCall names answer here.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

public static class WebPage
{
    public static string token = "";
    static string address = "";
    static IntPtr library;
    static bool served;

    public static string Address
    {
        get { return address; }
        set
        {
            address = value ?? "";
            Marshal.WriteIntPtr(NativeLibrary.GetExport(Library, "page_url"), Marshal.StringToCoTaskMemUTF8(address));
        }
    }

    static IntPtr Library
    {
        get
        {
            if (library == IntPtr.Zero) library = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libwebpage.so"));
            return library;
        }
    }

    // The page's script serves the build's "__Internal" imports; once for the build's assembly.
    public static void Serve(Assembly build)
    {
        if (served) return;
        served = true;
        NativeLibrary.SetDllImportResolver(build, (name, assembly, path) => name == "__Internal" ? Library : IntPtr.Zero);
    }

    // A page function called by the build; the page answers through SendMessage in a later frame.
    internal static void Call(string functionName, object[] args)
    {
        if (functionName == "WebLogin_GetToken")
            Engine.NextFrame(() => GameObject.Find((string)args[0])?.SendMessage((string)args[1], token));
    }
}
