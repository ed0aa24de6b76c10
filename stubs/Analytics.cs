// Stand-in for the analytics service: each screen's tracker takes the events the game sends it,
// and nothing here reads them.
public class AnalyticsMainMenu
{
    public static readonly AnalyticsMainMenu instance = new AnalyticsMainMenu();

    public void OnTrackingEventSinglePlayer() { }
    public void OnTrackingEventTwoPlayers() { }
    public void OnTrackingEventPuzzles() { }
    public void OnTrackingEventOnline() { }
}

/// <summary>The single player screen's tracker (the name is the game's).</summary>
public class AnalyticsSingplePlayer
{
    public static readonly AnalyticsSingplePlayer instance = new AnalyticsSingplePlayer();

    public void OnTrackingEventMenu() { }
    public void OnTrackingEventResume() { }
    public void OnTrackingEventNewGame() { }
    public void OnTrackingEventUndo() { }
}

public class AnalyticsTwoPlayers
{
    public static readonly AnalyticsTwoPlayers instance = new AnalyticsTwoPlayers();

    public void OnTrackingEventMenu() { }
    public void OnTrackingEventResume() { }
    public void OnTrackingEventNewGame() { }
    public void OnTrackingEventUndo() { }
}

public class AnalyticsPuzzles
{
    public static readonly AnalyticsPuzzles instance = new AnalyticsPuzzles();

    public void OnTrackingEventMenu() { }
    public void OnTrackingEventResume() { }
    public void OnTrackingEventNewGame() { }
}

public class AnalyticsOnline
{
    public static readonly AnalyticsOnline instance = new AnalyticsOnline();

    public void OnTrackingEventMenu() { }
    public void OnTrackingEventResume() { }
    public void OnTrackingEventNewGame() { }
}
