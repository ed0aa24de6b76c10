using System.Collections.Generic;

/// <summary>
/// A position: one bitboard per piece code (bit n is square n, a8 = 0), the piece code on every
/// square, side to play, castle rights and the en passant square, plus the move-ordering tables
/// the search fills. MakeMove and TakeMove change it in place and restore it exactly.
/// </summary>
public class Board
{
    /// <summary>
    /// Deepest ply the search reaches; SearchKillers has this many slots per row.
    /// </summary>
    public const int MaxPly = 64;

    /// <summary>
    /// Bitboards indexed by piece code (0 unused).
    /// </summary>
    private readonly ulong[] bitboards = new ulong[13];

    public ulong WPawn { get { return bitboards[1]; } set { bitboards[1] = value; } }
    public ulong WKnight { get { return bitboards[2]; } set { bitboards[2] = value; } }
    public ulong WBishop { get { return bitboards[3]; } set { bitboards[3] = value; } }
    public ulong WRook { get { return bitboards[4]; } set { bitboards[4] = value; } }
    public ulong WQueen { get { return bitboards[5]; } set { bitboards[5] = value; } }
    public ulong WKing { get { return bitboards[6]; } set { bitboards[6] = value; } }
    public ulong BPawn { get { return bitboards[7]; } set { bitboards[7] = value; } }
    public ulong BKnight { get { return bitboards[8]; } set { bitboards[8] = value; } }
    public ulong BBishop { get { return bitboards[9]; } set { bitboards[9] = value; } }
    public ulong BRook { get { return bitboards[10]; } set { bitboards[10] = value; } }
    public ulong BQueen { get { return bitboards[11]; } set { bitboards[11] = value; } }
    public ulong BKing { get { return bitboards[12]; } set { bitboards[12] = value; } }

    /// <summary>
    /// All white (WOcc) or black (BOcc) pieces, derived from the piece bitboards.
    /// </summary>
    public ulong WOcc { get { return bitboards[1] | bitboards[2] | bitboards[3] | bitboards[4] | bitboards[5] | bitboards[6]; } }
    public ulong BOcc { get { return bitboards[7] | bitboards[8] | bitboards[9] | bitboards[10] | bitboards[11] | bitboards[12]; } }

    /// <summary>
    /// Piece code on each square, 0 when empty; kept in step with the bitboards.
    /// </summary>
    public int[] pieces = new int[64];
    public int SideToPlay = (int)Side.WHITE;
    public int CastlePermission;
    public Squares EnPassantSq = Squares.None;

    /// <summary>
    /// Two killer moves per ply ([slot][ply]) and a history score per piece code and target square.
    /// </summary>
    public int[][] SearchKillers = { new int[MaxPly], new int[MaxPly] };
    public int[][] SearchHistory = new int[13][];

    /// <summary>
    /// Castle rights kept when a move starts or ends on a square: a king or rook leaving its
    /// square, or a rook taken on its corner, drops the matching right.
    /// </summary>
    private static readonly int[] CastleKeep = new int[64];

    /// <summary>
    /// One entry per made move: the move, then the castle rights (bits 32-35) and en passant
    /// square (bits 36-42) from before it.
    /// </summary>
    private readonly List<long> history = new List<long>();

    static Board()
    {
        for (int i = 0; i < 64; i++)
            CastleKeep[i] = 15;
        CastleKeep[(int)Squares.e1] = 15 & ~3;
        CastleKeep[(int)Squares.h1] = 15 & ~(int)CastlePermissions.WKINGSIDE;
        CastleKeep[(int)Squares.a1] = 15 & ~(int)CastlePermissions.WQUEENSIDE;
        CastleKeep[(int)Squares.e8] = 15 & ~12;
        CastleKeep[(int)Squares.h8] = 15 & ~(int)CastlePermissions.BKINGSIDE;
        CastleKeep[(int)Squares.a8] = 15 & ~(int)CastlePermissions.BQUEENSIDE;
    }

    public Board()
    {
        for (int i = 0; i < 13; i++)
            SearchHistory[i] = new int[64];
    }

    public int GetPieceAt(int index)
    {
        return pieces[index];
    }

    /// <summary>
    /// True when bySide attacks at least one of the given squares.
    /// </summary>
    public bool IsAttacked(ulong squares, int bySide)
    {
        ulong occupancy = WOcc | BOcc;
        int first = bySide == (int)Side.WHITE ? 1 : 7;
        ulong diagonal = bitboards[first + 2] | bitboards[first + 4];
        ulong straight = bitboards[first + 3] | bitboards[first + 4];
        while (squares != 0)
        {
            int sq = Ops.PopFirstBit(ref squares);
            ulong bit = Ops.Pow2[sq];
            // The squares a pawn of the other colour would capture on are where bySide's pawns
            // attack sq from.
            ulong pawnFrom = bySide == (int)Side.WHITE
                ? ((bit << 7) & SquareMasks.FileHMask) | ((bit << 9) & SquareMasks.FileAMask)
                : ((bit >> 7) & SquareMasks.FileAMask) | ((bit >> 9) & SquareMasks.FileHMask);
            if ((pawnFrom & bitboards[first]) != 0
                || (MoveGen.KnightAttacksDatabase[sq] & bitboards[first + 1]) != 0
                || (MoveGen.KingAttacksDatabase[sq] & bitboards[first + 5]) != 0
                || (MoveGen.BishopAttack(sq, occupancy) & diagonal) != 0
                || (MoveGen.RookAttack(sq, occupancy) & straight) != 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Plays a move from MoveGen. When it leaves the mover's king attacked it is taken back and
    /// false is returned, so the moves MakeMove accepts are exactly the legal ones.
    /// </summary>
    public bool MakeMove(int move)
    {
        int from = move & 63, to = (move >> 6) & 63, piece = (move >> 12) & 15, captured = (move >> 16) & 15;
        history.Add((uint)move | (long)CastlePermission << 32 | (long)EnPassantSq << 36);

        if (captured != 0)
            bitboards[captured] ^= Ops.Pow2[to];
        Put(piece, from, to);
        if ((move & (int)MoveFlag.WPAWN_EN_PASSENT) != 0)
            Remove(to + 8);
        else if ((move & (int)MoveFlag.BPAWN_EN_PASSENT) != 0)
            Remove(to - 8);
        else if ((move & (int)MoveFlag.CASTLING) != 0)
            Put(pieces[RookFrom(to)], RookFrom(to), (from + to) / 2);
        int promoted = Ops.PromotedPiece(move);
        if (promoted != 0)
        {
            bitboards[piece] ^= Ops.Pow2[to];
            bitboards[promoted] |= Ops.Pow2[to];
            pieces[to] = promoted;
        }

        CastlePermission &= CastleKeep[from] & CastleKeep[to];
        bool doublePush = (piece == (int)Pieces.WPawn || piece == (int)Pieces.BPawn) && (from - to == 16 || to - from == 16);
        EnPassantSq = doublePush ? (Squares)((from + to) / 2) : Squares.None;
        SideToPlay ^= 1;

        int mover = SideToPlay ^ 1;
        if (IsAttacked(bitboards[mover == (int)Side.WHITE ? 6 : 12], SideToPlay))
        {
            TakeMove();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Takes back the last move MakeMove played.
    /// </summary>
    public void TakeMove()
    {
        long entry = history[history.Count - 1];
        history.RemoveAt(history.Count - 1);
        int move = (int)(entry & 0xFFFFFFFF);
        int from = move & 63, to = (move >> 6) & 63, piece = (move >> 12) & 15, captured = (move >> 16) & 15;
        CastlePermission = (int)(entry >> 32) & 15;
        EnPassantSq = (Squares)((entry >> 36) & 127);
        SideToPlay ^= 1;

        int promoted = Ops.PromotedPiece(move);
        if (promoted != 0)
        {
            bitboards[promoted] ^= Ops.Pow2[to];
            bitboards[piece] |= Ops.Pow2[to];
            pieces[to] = piece;
        }
        if ((move & (int)MoveFlag.WPAWN_EN_PASSENT) != 0)
            Add((int)Pieces.BPawn, to + 8);
        else if ((move & (int)MoveFlag.BPAWN_EN_PASSENT) != 0)
            Add((int)Pieces.WPawn, to - 8);
        else if ((move & (int)MoveFlag.CASTLING) != 0)
            Put(pieces[(from + to) / 2], (from + to) / 2, RookFrom(to));
        Put(piece, to, from);
        if (captured != 0)
            Add(captured, to);
    }

    /// <summary>
    /// Corner the castling rook starts on, from the king's target square.
    /// </summary>
    private static int RookFrom(int kingTo)
    {
        return kingTo == (int)Squares.g1 ? (int)Squares.h1
            : kingTo == (int)Squares.c1 ? (int)Squares.a1
            : kingTo == (int)Squares.g8 ? (int)Squares.h8
            : (int)Squares.a8;
    }

    private void Put(int piece, int from, int to)
    {
        bitboards[piece] ^= Ops.Pow2[from] | Ops.Pow2[to];
        pieces[from] = 0;
        pieces[to] = piece;
    }

    private void Add(int piece, int sq)
    {
        bitboards[piece] |= Ops.Pow2[sq];
        pieces[sq] = piece;
    }

    private void Remove(int sq)
    {
        bitboards[pieces[sq]] ^= Ops.Pow2[sq];
        pieces[sq] = 0;
    }
}
