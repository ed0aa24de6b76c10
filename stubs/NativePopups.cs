// Stand-in for the native pop-up plug-in (MNP, MobileNativeMessage): the device's preloader and
// message box. Nothing is drawn; what is shown is kept so the host can print it.
using System.Collections.Generic;

public static class MNP
{
    /// <summary>The preloader's title while it is shown, else null.</summary>
    public static string preloader;

    public static void ShowPreloader(string title, string message) => preloader = title;

    public static void HidePreloader() => preloader = null;
}

public class MobileNativeMessage
{
    /// <summary>Every message shown, latest last.</summary>
    public static readonly List<string> shown = new List<string>();

    public MobileNativeMessage(string title, string message) => shown.Add(title + ": " + message);
}
