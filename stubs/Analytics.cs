// Stand-in for the analytics service: each screen's tracker keeps the events it was sent, in
// order, in the shared list Events.
using System.Collections.Generic;

public class AnalyticsTracker
{
    public static readonly List<string> Events = new List<string>();

    protected void Track(string name) => Events.Add(GetType().Name + "." + name);
}

public class AnalyticsMainMenu : AnalyticsTracker
{
    public static readonly AnalyticsMainMenu instance = new AnalyticsMainMenu();

    public void OnTrackingEventSinglePlayer() => Track("SinglePlayer");
    public void OnTrackingEventTwoPlayers() => Track("TwoPlayers");
    public void OnTrackingEventPuzzles() => Track("Puzzles");
    public void OnTrackingEventOnline() => Track("Online");
}

/// <summary>The single player screen's tracker (the name is the game's).</summary>
public class AnalyticsSingplePlayer : AnalyticsTracker
{
    public static readonly AnalyticsSingplePlayer instance = new AnalyticsSingplePlayer();

    public void OnTrackingEventMenu() => Track("Menu");
    public void OnTrackingEventResume() => Track("Resume");
    public void OnTrackingEventNewGame() => Track("NewGame");
    public void OnTrackingEventUndo() => Track("Undo");
}

public class AnalyticsTwoPlayers : AnalyticsTracker
{
    public static readonly AnalyticsTwoPlayers instance = new AnalyticsTwoPlayers();

    public void OnTrackingEventMenu() => Track("Menu");
    public void OnTrackingEventResume() => Track("Resume");
    public void OnTrackingEventNewGame() => Track("NewGame");
    public void OnTrackingEventUndo() => Track("Undo");
}

public class AnalyticsPuzzles : AnalyticsTracker
{
    public static readonly AnalyticsPuzzles instance = new AnalyticsPuzzles();

    public void OnTrackingEventMenu() => Track("Menu");
    public void OnTrackingEventResume() => Track("Resume");
    public void OnTrackingEventNewGame() => Track("NewGame");
}

public class AnalyticsOnline : AnalyticsTracker
{
    public static readonly AnalyticsOnline instance = new AnalyticsOnline();

    public void OnTrackingEventMenu() => Track("Menu");
    public void OnTrackingEventResume() => Track("Resume");
    public void OnTrackingEventNewGame() => Track("NewGame");
}
