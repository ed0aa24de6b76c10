using UnityEngine;

/// <summary>
/// What the managers of the four game modes share: whose turn ChessMap3D has handed over
/// (isPlayer1 the local player, isPlayer2 the other side), the stalemate and promotion panels, and
/// judging each new position once.
/// </summary>
public class GameModeManager : MonoBehaviour
{
    [HideInInspector]
    public bool isPlayer1, isPlayer2;
    public GameObject stalePanel, promoPanel;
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
    /// Fades a panel to alpha over seconds: 1 shows it, 0 hides it.
    /// </summary>
    public void OnShowMessageOnScreen(GameObject panel, float seconds, float alpha)
    {
        TweenAlpha.Begin(panel, seconds, alpha);
    }
}
