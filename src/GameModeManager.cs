using UnityEngine;

/// <summary>
/// What the managers of the four game modes share: whose turn ChessMap3D has handed over
/// (isPlayer1 the local player, isPlayer2 the other side), the stalemate and promotion panels,
/// judging each new position once, showing the result and the move clock.
/// </summary>
public class GameModeManager : MonoBehaviour
{
    [HideInInspector]
    public bool isPlayer1, isPlayer2;
    public GameObject stalePanel, promoPanel;
    /// <summary>
    /// The move clock, in the modes that have one: the side to move's seconds left.
    /// </summary>
    public UILabel lbTimer;
    protected float timeLeft;
    /// <summary>
    /// Set once a result is shown.
    /// </summary>
    protected bool over;
    /// <summary>
    /// The position last judged.
    /// </summary>
    string judgedFen;

    /// <summary>
    /// A new game starts in play, not paused.
    /// </summary>
    protected virtual void Start()
    {
        GameStage.gStage = GameStage.GStage.GamePlay;
        Constants.isPause = false;
    }

    /// <summary>
    /// True once for each new position on the board.
    /// </summary>
    protected bool IsNewPosition()
    {
        string fen = ChessMap3D.instance.GetFen();
        if (fen == judgedFen)
        {
            return false;
        }
        judgedFen = fen;
        return true;
    }

    /// <summary>
    /// Runs the move clock for one frame and shows it; true once the time has run out.
    /// </summary>
    protected bool TimeRanOut()
    {
        timeLeft -= Time.deltaTime;
        lbTimer.text = Mathf.CeilToInt(timeLeft).ToString();
        return timeLeft <= 0;
    }

    /// <summary>
    /// Shows a result panel and ends the game.
    /// </summary>
    protected void ShowResult(GameObject panel)
    {
        over = true;
        OnShowMessageOnScreen(panel, 0.2f, 1f);
        GameStage.gStage = GameStage.GStage.GameOver;
    }

    /// <summary>
    /// Fades a panel to alpha over seconds: 1 shows it, 0 hides it.
    /// </summary>
    public void OnShowMessageOnScreen(GameObject panel, float seconds, float alpha)
    {
        TweenAlpha.Begin(panel, seconds, alpha);
    }
}
