using UnityEngine;

/// <summary>
/// Runs a game against the computer in the Constants.P1Scene scene. ChessMap3D hands the turn
/// over through isPlayer1 (the player) and isPlayer2 (the computer); this opens the game and, after
/// each move, tells mate and stalemate and shows the result.
/// </summary>
public class SinglePlayerManager : GameModeManager
{
    public static SinglePlayerManager instance;
    public GameObject winPanel, losePanel;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// White moves first: the player, or the computer when the player plays black. The computer's
    /// opening move does not pass through OnTurnSwitched.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (!Constants.isPlayAsWhite)
        {
            ChessMap3D.instance.ComputerPlay(ChessMap3D.instance.computerThinkingTime);
        }
    }

    void Update()
    {
        if (!IsNewPosition())
        {
            return;
        }
        bool playerToMove = ChessMap3D.instance.SideToPlay() == (Constants.isPlayAsWhite ? 1 : 0);
        if (ChessMap3D.instance.IsCheckMate())
        {
            ShowResult(playerToMove ? losePanel : winPanel);
            if (playerToMove)
            {
                GameController.instance.SaveLose();
            }
            else
            {
                GameController.instance.SaveWin();
            }
        }
        else if (ChessMap3D.instance.IsStaleMate())
        {
            ShowResult(stalePanel);
            GameController.instance.SaveDraw();
        }
    }
}
