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
    public UILabel lbPlayer1, lbPlayer2, lbTimer;
    float timeLeft;
    bool over;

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
                EndGame(ChessMap3D.instance.SideToPlay() == (int)Side.WHITE ? winPanel2 : winPanel1);
            }
            else if (ChessMap3D.instance.IsStaleMate())
            {
                EndGame(stalePanel);
            }
        }
        // The clock stops while paused, while a promotion waits and once the game is over.
        if (over || Constants.isPause || GameStage.gStage != GameStage.GStage.GamePlay)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        lbTimer.text = Mathf.CeilToInt(timeLeft).ToString();
        if (timeLeft <= 0)
        {
            EndGame(ChessMap3D.instance.SideToPlay() == (int)Side.WHITE ? winPanel2 : winPanel1);
        }
    }

    void EndGame(GameObject panel)
    {
        over = true;
        OnShowMessageOnScreen(panel, 0.2f, 1f);
        GameStage.gStage = GameStage.GStage.GameOver;
    }
}
