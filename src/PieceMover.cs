using UnityEngine;
using StansAssets.Animation;

/// <summary>
/// One square of the 3D board, the square prefab's component; ChessMap3D.Start sets index and
/// manager. A tap on a piece of the side to move lifts it, a tap on a target then makes the move
/// through the engine, and a tap on an illegal target or the same square puts the piece back.
/// Taps do nothing while it is not the local player's turn, while paused and once the game is over.
/// </summary>
public class PieceMover : MonoBehaviour
{
    [HideInInspector]
    public int index;
    [HideInInspector]
    public ChessMap3D manager;
    /// <summary>
    /// How far a lifted model rises above its square.
    /// </summary>
    const float lift = 0.5f;

    void OnMouseDown()
    {
        Constants.isTouchOnGame = true;
        if (GameStage.gStage != GameStage.GStage.GamePlay || Constants.isPause || !IsLocalTurn())
        {
            return;
        }
        if (!Constants.isPreparingToMove)
        {
            Lift();
            return;
        }
        int from = manager.dragingFrom;
        PieceMover lifted = manager.squaresObj[from].GetComponent<PieceMover>();
        if (from == index || !MakeMove(from))
        {
            lifted.ReturnPiece();
            return;
        }
        lifted.EndLift();
        if (GameStage.gMode == GameStage.GMode.Puzzle)
        {
            PuzzleManager.instance.OnPlayerMoved();
        }
        if (Constants.isPawnGetPromo)
        {
            // The engine waits for the piece; GameController's promotion buttons make the move.
            Constants.isPause = true;
            GameStage.gStage = GameStage.GStage.GamePromo;
            TweenAlpha.Begin(PromoPanel(), 0.2f, 1f);
            if (GameStage.gMode != GameStage.GMode.Online)
            {
                GameObject.Find("BtnUndo").GetComponent<Collider>().enabled = false;
            }
            return;
        }
        manager.OnTurnSwitched();
        if (GameStage.gMode == GameStage.GMode.Online)
        {
            ChessOnlineManager.instance.SendPosition(from, index, 0, 0, 0, 0);
        }
    }

    void OnMouseUp()
    {
        Constants.isTouchOnGame = false;
    }

    /// <summary>
    /// Makes the move from a square to this one in the engine and shows it: the rook of a castling
    /// slides and a taken model goes to its table (UpdatePlayerPiece), then the moved model is put
    /// on this square. False, with nothing changed, when the engine refuses the move. A pawn that
    /// reaches the last rank is shown there while the engine waits for TryToPromo.
    /// </summary>
    public bool MakeMove(int from)
    {
        if (!manager.TryToMove(from, index))
        {
            return false;
        }
        manager.GatherEnPassant(from, index);
        Transform model = manager.squaresObj[from].GetChild(0);
        manager.UpdatePlayerPiece(from, index);
        model.SetParent(transform);
        iTween.MoveTo(model.gameObject, iTween.Hash("x", transform.position.x, "y", transform.position.y, "z", transform.position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
        return true;
    }

    /// <summary>
    /// Puts the lifted piece back on this square and ends the lift.
    /// </summary>
    public void ReturnPiece()
    {
        EndLift();
        if (transform.childCount > 0)
        {
            iTween.MoveTo(transform.GetChild(0).gameObject, iTween.Hash("x", transform.position.x, "y", transform.position.y, "z", transform.position.z, "time", 0.1f));
        }
    }

    /// <summary>
    /// Clears the lift: the square's tag, the click effect and the pending move.
    /// </summary>
    void EndLift()
    {
        tag = "Untagged";
        manager.clickE.transform.position = new Vector3(80, 110, 80);
        Constants.isPreparingToMove = false;
        manager.dragingFrom = -1;
    }

    void Lift()
    {
        Piece piece = manager.GetPieceAt(index);
        if (piece == Piece.EMPTY || ((int)piece <= (int)Piece.WHITE_KING ? 1 : 0) != manager.SideToPlay())
        {
            return;
        }
        Constants.isPreparingToMove = true;
        Constants.mPiece = transform.GetChild(0);
        manager.dragingFrom = index;
        tag = "MSquare";
        manager.clickE.transform.position = transform.position;
        iTween.MoveTo(Constants.mPiece.gameObject, iTween.Hash("y", transform.position.y + lift, "time", 0.1f));
    }

    /// <summary>
    /// Two players share the device, so either side's turn is local; otherwise only the side of
    /// the player (white for the online room's maker) is.
    /// </summary>
    bool IsLocalTurn()
    {
        if (GameStage.gMode == GameStage.GMode.TwoPlayer)
        {
            return true;
        }
        bool white = GameStage.gMode == GameStage.GMode.Online ? GameStage.masterRoom : Constants.isPlayAsWhite;
        return manager.SideToPlay() == (white ? 1 : 0);
    }

    GameObject PromoPanel()
    {
        switch (GameStage.gMode)
        {
            case GameStage.GMode.TwoPlayer:
                return MultiPlayerManager.instance.promoPanel;
            case GameStage.GMode.Puzzle:
                return PuzzleManager.instance.promoPanel;
            case GameStage.GMode.Online:
                return ChessOnlineManager.instance.promoPanel;
            default:
                return SinglePlayerManager.instance.promoPanel;
        }
    }
}
