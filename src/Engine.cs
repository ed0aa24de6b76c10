using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's chess engine and the base of ChessMap3D: holds the position and the game's moves,
/// checks and plays the player's moves, and finds the computer's reply. Squares are 0 (a8) to 63
/// (h1); sides are 0 black and 1 white.
/// </summary>
public class Engine : MonoBehaviour
{
    /// <summary>
    /// Piece a pending promotion becomes when TryToPromo runs.
    /// </summary>
    public PromotePiece PromoteTo = PromotePiece.Queen;

    private const int Infinity = 1000000;
    private const int Mate = 100000;
    private const int MaxMoves = 320;

    /// <summary>
    /// Material value by piece code, counted for white (black pieces negative).
    /// </summary>
    private static readonly int[] Value = { 0, 100, 300, 300, 500, 900, 0, -100, -300, -300, -500, -900, 0 };

    /// <summary>
    /// White's promoted piece code by PromotePiece (Queen, Bishop, Rook, Knight); black's is 6 more.
    /// </summary>
    private static readonly int[] PromoCode = { 5, 3, 4, 2 };

    private Board board;
    private readonly List<int> played = new List<int>();
    private readonly List<int> undone = new List<int>();
    private readonly SMove[][] lists = NewLists();

    private int promoFrom = -1, promoTo;
    private bool replyWanted;
    private int replySeconds;

    private readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
    private long budgetMs;
    private bool stopped;
    private bool timed;
    private int nodes;

    public void InitChess(string fen)
    {
        board = new Board();
        board.BoardFromFen(fen);
        played.Clear();
        undone.Clear();
    }

    public Piece GetPieceAt(int index)
    {
        return (Piece)board.pieces[index];
    }

    public Piece GetPieceAt(Squares square)
    {
        return GetPieceAt((int)square);
    }

    public int SideToPlay()
    {
        return board.SideToPlay;
    }

    /// <summary>
    /// The side to play's king square when that king is attacked, else Squares.None.
    /// </summary>
    public Squares IsInCheck()
    {
        return InCheck() ? (Squares)Ops.FirstBit(KingOfSideToPlay()) : Squares.None;
    }

    public string GetFen()
    {
        return board.FenFromBoard();
    }

    /// <summary>
    /// The player's move; false when no legal move goes from-to. A pawn reaching the last rank is
    /// only remembered (isPawnGetPromo is set) until TryToPromo. A castle sets the mover's castle
    /// flag, player 1 being white online or when playing as white. The caller switches turns.
    /// </summary>
    public bool TryToMove(int from, int to)
    {
        int move = LegalMove(from, to, -1);
        if (move == 0)
            return false;
        if (Ops.PromotedPiece(move) != 0)
        {
            promoFrom = from;
            promoTo = to;
            Constants.isPawnGetPromo = true;
            return true;
        }
        bool whiteMoved = board.SideToPlay == (int)Side.WHITE;
        Play(move);
        if ((move & (int)MoveFlag.CASTLING) != 0)
        {
            bool player1White = GameStage.gMode == GameStage.GMode.Online || Constants.isPlayAsWhite;
            if (whiteMoved == player1White)
                Constants.isPlayer1Castle = true;
            else
                Constants.isPlayer2Castle = true;
        }
        return true;
    }

    /// <summary>
    /// Plays the promotion TryToMove remembered, as PromoteTo, then switches turns. False when
    /// none is pending.
    /// </summary>
    public bool TryToPromo()
    {
        if (promoFrom < 0)
            return false;
        int code = PromoCode[(int)PromoteTo] + (board.SideToPlay == (int)Side.BLACK ? 6 : 0);
        int move = LegalMove(promoFrom, promoTo, code);
        promoFrom = -1;
        if (move == 0)
            return false;
        Play(move);
        OnTurnSwitched();
        return true;
    }

    public bool IsCheckMate()
    {
        return InCheck() && LegalMove(-1, -1, -1) == 0;
    }

    public bool IsStaleMate()
    {
        return !InCheck() && LegalMove(-1, -1, -1) == 0;
    }

    /// <summary>
    /// Asks for the computer's reply for the side to play; it is searched and played on the next
    /// frame (Update), within about this many seconds.
    /// </summary>
    public void ComputerPlay(int seconds)
    {
        replyWanted = true;
        replySeconds = seconds;
    }

    public void UndoMove()
    {
        if (played.Count == 0)
            return;
        board.TakeMove();
        undone.Add(played[played.Count - 1]);
        played.RemoveAt(played.Count - 1);
    }

    public void RedoMove()
    {
        if (undone.Count == 0)
            return;
        int move = undone[undone.Count - 1];
        undone.RemoveAt(undone.Count - 1);
        board.MakeMove(move);
        played.Add(move);
    }

    public virtual void OnTurnSwitched() { }

    public virtual void OnComputerPlayed(int from, int to) { }

    /// <summary>
    /// Plays the reply ComputerPlay asked for: sets isPlayer2Castle to whether it castled, then
    /// calls OnComputerPlayed and OnTurnSwitched. Nothing happens when there is no legal move.
    /// </summary>
    private void Update()
    {
        if (!replyWanted)
            return;
        replyWanted = false;
        int move = Search(replySeconds);
        if (move == 0)
            return;
        Play(move);
        Constants.isPlayer2Castle = (move & (int)MoveFlag.CASTLING) != 0;
        OnComputerPlayed(move & 63, (move >> 6) & 63);
        OnTurnSwitched();
    }

    private void Play(int move)
    {
        board.MakeMove(move);
        played.Add(move);
        undone.Clear();
    }

    private ulong KingOfSideToPlay()
    {
        return board.SideToPlay == (int)Side.WHITE ? board.WKing : board.BKing;
    }

    private bool InCheck()
    {
        return board.IsAttacked(KingOfSideToPlay(), board.SideToPlay ^ 1);
    }

    /// <summary>
    /// First legal move from-to promoting to the given piece code; -1 matches any square or
    /// promotion. 0 when there is none.
    /// </summary>
    private int LegalMove(int from, int to, int promoted)
    {
        SMove[] list = lists[0];
        int count = MoveGen.GenerateMoves(board, list);
        for (int i = 0; i < count; i++)
        {
            int move = list[i].move;
            if ((from >= 0 && (move & 63) != from) || (to >= 0 && ((move >> 6) & 63) != to)
                || (promoted >= 0 && Ops.PromotedPiece(move) != promoted) || !board.MakeMove(move))
                continue;
            board.TakeMove();
            return move;
        }
        return 0;
    }

    /// <summary>
    /// Iterative deepening to Constants.deepForAI plies (at least 1). Once the seconds have run out
    /// the unfinished depth is dropped and the last finished depth's move kept. 0 when there is
    /// no legal move.
    /// </summary>
    private int Search(int seconds)
    {
        for (int ply = 0; ply < Board.MaxPly; ply++)
            board.SearchKillers[0][ply] = board.SearchKillers[1][ply] = 0;
        for (int piece = 0; piece < 13; piece++)
            System.Array.Clear(board.SearchHistory[piece], 0, 64);
        budgetMs = seconds * 1000L;
        clock.Restart();
        stopped = false;
        int best = 0;
        for (int depth = 1; depth <= System.Math.Max(1, Constants.deepForAI); depth++)
        {
            // The first depth always finishes, so there is a move to keep.
            timed = depth > 1;
            int move = SearchRoot(depth);
            if (stopped)
                break;
            best = move;
        }
        return best;
    }

    private int SearchRoot(int depth)
    {
        SMove[] list = lists[0];
        int count = MoveGen.GenerateMoves(board, list, 0, 0);
        int alpha = -Infinity, best = 0;
        for (int i = 0; i < count; i++)
        {
            PickNext(list, i, count);
            int move = list[i].move;
            if (!board.MakeMove(move))
                continue;
            int score = -AlphaBeta(depth - 1, -Infinity, -alpha, 1);
            board.TakeMove();
            if (stopped)
                return 0;
            if (score > alpha)
            {
                alpha = score;
                best = move;
            }
        }
        return best;
    }

    /// <summary>
    /// Negamax with alpha-beta from the side to play's view. A side in check searches one ply
    /// more, so a mate at the leaves is still seen; at depth 0 the capture search takes over.
    /// </summary>
    private int AlphaBeta(int depth, int alpha, int beta, int ply)
    {
        bool inCheck = InCheck();
        if (inCheck)
            depth++;
        if (depth <= 0)
            return Quiescence(alpha, beta, ply);
        if (ply >= Board.MaxPly - 1 || OutOfTime())
            return Evaluate();
        SMove[] list = lists[ply];
        int count = MoveGen.GenerateMoves(board, list, 0, ply);
        int legal = 0;
        for (int i = 0; i < count; i++)
        {
            PickNext(list, i, count);
            int move = list[i].move;
            if (!board.MakeMove(move))
                continue;
            legal++;
            int score = -AlphaBeta(depth - 1, -beta, -alpha, ply + 1);
            board.TakeMove();
            if (stopped)
                return 0;
            if (score > alpha)
            {
                // A quiet move has nothing from bit 16 up: no capture and no flag.
                bool quiet = (move >> 16) == 0;
                if (score >= beta)
                {
                    if (quiet)
                    {
                        board.SearchKillers[1][ply] = board.SearchKillers[0][ply];
                        board.SearchKillers[0][ply] = move;
                    }
                    return beta;
                }
                alpha = score;
                if (quiet)
                    board.SearchHistory[(move >> 12) & 15][(move >> 6) & 63] += depth;
            }
        }
        if (legal == 0)
            return inCheck ? -Mate + ply : 0;
        return alpha;
    }

    /// <summary>
    /// Captures and promotions only, with the static evaluation as a floor (stand pat).
    /// </summary>
    private int Quiescence(int alpha, int beta, int ply)
    {
        int standPat = Evaluate();
        if (ply >= Board.MaxPly - 1 || OutOfTime())
            return standPat;
        if (standPat >= beta)
            return beta;
        if (standPat > alpha)
            alpha = standPat;
        SMove[] list = lists[ply];
        int count = MoveGen.GenerateCapturingMoves(board, list);
        for (int i = 0; i < count; i++)
        {
            PickNext(list, i, count);
            if (!board.MakeMove(list[i].move))
                continue;
            int score = -Quiescence(-beta, -alpha, ply + 1);
            board.TakeMove();
            if (stopped)
                return 0;
            if (score > alpha)
            {
                if (score >= beta)
                    return beta;
                alpha = score;
            }
        }
        return alpha;
    }

    /// <summary>
    /// Material (P 100, N 300, B 300, R 500, Q 900) from the side to play's view.
    /// </summary>
    private int Evaluate()
    {
        int score = 0;
        for (int sq = 0; sq < 64; sq++)
            score += Value[board.pieces[sq]];
        return board.SideToPlay == (int)Side.WHITE ? score : -score;
    }

    /// <summary>
    /// Sets stopped once the budget is spent (checked every 1024 nodes, never in the first depth).
    /// </summary>
    private bool OutOfTime()
    {
        if (timed && (++nodes & 1023) == 0 && clock.ElapsedMilliseconds > budgetMs)
            stopped = true;
        return stopped;
    }

    /// <summary>
    /// Swaps the best-scored move among list[i..count) into slot i.
    /// </summary>
    private static void PickNext(SMove[] list, int i, int count)
    {
        int best = i;
        for (int j = i + 1; j < count; j++)
            if (list[j].score > list[best].score)
                best = j;
        SMove swap = list[i];
        list[i] = list[best];
        list[best] = swap;
    }

    private static SMove[][] NewLists()
    {
        SMove[][] result = new SMove[Board.MaxPly][];
        for (int i = 0; i < Board.MaxPly; i++)
            result[i] = new SMove[MaxMoves];
        return result;
    }
}
