using UnityEngine;

/// <summary>
/// Runs a game between two players on one device in the Constants.P2Scene scene. Player 1 has
/// white; ChessMap3D hands the turn over through isPlayer1 and isPlayer2. The side to move has
/// Constants.timerPlayer seconds, started again after each move; when they run out the other player
/// wins. Mate shows the winner's panel, stalemate stalePanel.
/// </summary>
public class MultiPlayerManager : GameModeManager
{
    public static MultiPlayerManager instance;
    public GameObject winPanel1, winPanel2;
    public UILabel lbPlayer1, lbPlayer2;

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        Constants.isPlayAsWhite = true;
        isPlayer1 = true;
        lbPlayer1.text = Constants.player1Name;
        lbPlayer2.text = Constants.player2Name;
    }

    void Update()
    {
        if (IsNewPosition())
        {
            timeLeft = Constants.timerPlayer;
            over = false;
            if (ChessMap3D.instance.IsCheckMate())
            {
                // The side to move is mated, so the other player wins.
                ShowResult(ChessMap3D.instance.SideToPlay() == (int)Side.WHITE ? winPanel2 : winPanel1);
            }
            else if (ChessMap3D.instance.IsStaleMate())
            {
                ShowResult(stalePanel);
            }
        }
        // The clock stops while paused, while a promotion waits and once the game is over.
        if (over || Constants.isPause || GameStage.gStage != GameStage.GStage.GamePlay)
        {
            return;
        }
        if (TimeRanOut())
        {
            ShowResult(ChessMap3D.instance.SideToPlay() == (int)Side.WHITE ? winPanel2 : winPanel1);
        }
    }
}
