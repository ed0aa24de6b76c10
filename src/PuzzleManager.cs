using UnityEngine;

/// <summary>
/// Runs a puzzle in _GamePuzzles: white (the player) must mate within GameStage.maxMove moves
/// against the computer's defence. It counts the player's moves in moveCounter (ChessMap3D's undo
/// counts them back) and, after each move, tells the result. A solved puzzle is stored in
/// PlayerPrefs under its FEN with value 1, which the puzzle list reads.
/// </summary>
public class PuzzleManager : GameModeManager
{
    public static PuzzleManager instance;
    [HideInInspector]
    public int moveCounter;
    public GameObject winPanel, losePanel;

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        Constants.isPlayAsWhite = true;
        ShowMovesLeft();
    }

    /// <summary>
    /// Called by the board when the player's move is made.
    /// </summary>
    public void OnPlayerMoved()
    {
        moveCounter++;
        ShowMovesLeft();
    }

    void ShowMovesLeft()
    {
        GameObject.Find("LbPuzzlesStatus").GetComponent<UILabel>().text = "White to move, mate in " + (GameStage.maxMove - moveCounter).ToString() + " move";
    }

    void Update()
    {
        if (!IsNewPosition())
        {
            return;
        }
        if (ChessMap3D.instance.IsCheckMate())
        {
            ShowResult(winPanel);
            PlayerPrefs.SetInt(GameStage.StartingFen, 1);
        }
        else if (ChessMap3D.instance.IsStaleMate())
        {
            ShowResult(stalePanel);
        }
        else if (ChessMap3D.instance.SideToPlay() == (int)Side.WHITE && moveCounter >= GameStage.maxMove)
        {
            // The computer has answered the last move the puzzle allows.
            ShowResult(losePanel);
        }
    }
}
