using System.Linq;
using UnityEngine;
using AppWarp;

/// <summary>
/// Runs an online game for GameStage.bet coins in _GameT1_2_Online. The room's maker
/// (GameStage.masterRoom) has white. The local move goes to the other user through SendPosition;
/// the other user's move is made on the local board. The side to move has Constants.timerPlayer
/// seconds. Mate, running out of time or the other user leaving ends the game and settles the bet
/// in PlayerPrefs "PlayerBank": a win adds it, a loss takes it.
/// </summary>
public class ChessOnlineManager : GameModeManager
{
    public static ChessOnlineManager instance;
    /// <summary>
    /// The squares of the local player's last move, filled by ChessMap3D.UpdatePlayerPiece.
    /// </summary>
    [HideInInspector]
    public int moveFrom, moveTo;
    public GameObject winPanel, losePanel;
    /// <summary>
    /// A move that came before the board had started, made on the first Update.
    /// </summary>
    string early;

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        GameStage.whoTurn = 1;
        LoadingIndicator.instance.HideLoading();
    }

    /// <summary>
    /// Sends a move to the other user; one of the last four is 1 when a pawn promotes to that piece.
    /// </summary>
    public void SendPosition(int from, int to, int queen, int bishop, int rook, int knight)
    {
        WarpClient.GetInstance().SendChat(from + "," + to + "," + queen + "," + bishop + "," + rook + "," + knight);
    }

    /// <summary>
    /// Makes the other user's move on the local board, with the models moved as for a local move.
    /// Only the other user's turn takes a move, and only a legal one.
    /// </summary>
    public void OnPositionReceived(string message)
    {
        if (ChessMap3D.instance.squaresObj == null)
        {
            early = message;
            return;
        }
        int[] m = message.Split(',').Select(int.Parse).ToArray();
        if (over || IsLocalTurn() || !ChessMap3D.instance.squaresObj[m[1]].GetComponent<PieceMover>().MakeMove(m[0]))
        {
            return;
        }
        if (Constants.isPawnGetPromo)
        {
            ChessMap3D.instance.PromoteTo = m[2] == 1 ? PromotePiece.Queen : m[3] == 1 ? PromotePiece.Bishop : m[4] == 1 ? PromotePiece.Rook : PromotePiece.Knight;
            ChessMap3D.instance.TryToPromo();
            ChessMap3D.instance.GetToPromo();
            Constants.isPawnGetPromo = false;
        }
        else
        {
            ChessMap3D.instance.OnTurnSwitched();
        }
    }

    public void OnOpponentLeft()
    {
        if (!over)
        {
            EndGame(winPanel, 1);
        }
    }

    void Update()
    {
        if (early != null)
        {
            OnPositionReceived(early);
            early = null;
        }
        if (IsNewPosition())
        {
            timeLeft = Constants.timerPlayer;
            if (ChessMap3D.instance.IsCheckMate())
            {
                EndGame(IsLocalTurn() ? losePanel : winPanel, IsLocalTurn() ? -1 : 1);
            }
            else if (ChessMap3D.instance.IsStaleMate())
            {
                EndGame(stalePanel, 0);
            }
        }
        if (over || GameStage.gStage == GameStage.GStage.GamePromo)
        {
            return;
        }
        if (TimeRanOut())
        {
            EndGame(IsLocalTurn() ? losePanel : winPanel, IsLocalTurn() ? -1 : 1);
        }
    }

    bool IsLocalTurn()
    {
        return ChessMap3D.instance.SideToPlay() == (GameStage.masterRoom ? 1 : 0);
    }

    /// <summary>
    /// Shows the result and settles the bet: 1 a win, -1 a loss, 0 a draw. The game is then no
    /// longer started, so leaving it forfeits nothing more.
    /// </summary>
    void EndGame(GameObject panel, int result)
    {
        ShowResult(panel);
        PlayerPrefs.SetInt("PlayerBank", PlayerPrefs.GetInt("PlayerBank", 0) + result * GameStage.bet);
        if (result > 0)
        {
            GameController.instance.SaveWin();
        }
        else if (result < 0)
        {
            GameController.instance.SaveLose();
        }
        else
        {
            GameController.instance.SaveDraw();
        }
        GameStage.isStarted = false;
    }
}
