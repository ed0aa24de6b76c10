/// <summary>
/// Bit helpers and piece-code constants shared by the board and the move generator.
/// </summary>
public static class Ops
{
    public const int W_PAWN_INDEX = 1;
    public const int W_KING_INDEX = 6;
    public const int B_KING_INDEX = 12;

    /// <summary>
    /// Pow2[n] is the bitboard of square n alone.
    /// </summary>
    public static readonly ulong[] Pow2 = new ulong[64];

    private const ulong DeBruijn = 0x03f79d71b4cb0a89UL;
    private static readonly int[] DeBruijnIndex = new int[64];

    static Ops()
    {
        for (int i = 0; i < 64; i++)
        {
            Pow2[i] = 1UL << i;
            DeBruijnIndex[(Pow2[i] * DeBruijn) >> 58] = i;
        }
    }

    /// <summary>
    /// Index of the lowest set bit; 0 for an empty board.
    /// </summary>
    public static int FirstBit(ulong bits)
    {
        return DeBruijnIndex[((bits & (~bits + 1)) * DeBruijn) >> 58];
    }

    /// <summary>
    /// Returns the lowest set bit's index and clears that bit.
    /// </summary>
    public static int PopFirstBit(ref ulong bits)
    {
        int index = FirstBit(bits);
        bits &= bits - 1;
        return index;
    }

    /// <summary>
    /// Piece code a move promotes to (2-5 white, 8-11 black), or 0 when it is no promotion.
    /// </summary>
    public static int PromotedPiece(int move)
    {
        int promo = (move >> 23) & 0xFF;
        if (promo == 0)
            return 0;
        int k = FirstBit((ulong)promo);
        return k < 4 ? 2 + k : 4 + k;
    }
}

/// <summary>
/// Capture ordering: Table[victim][attacker] is higher for a more valuable victim and, among equal
/// victims, a cheaper attacker.
/// </summary>
public static class MvvLva
{
    public static readonly int[][] Table = new int[13][];

    static MvvLva()
    {
        int[] value = { 0, 100, 200, 300, 400, 500, 600, 100, 200, 300, 400, 500, 600 };
        for (int victim = 0; victim < 13; victim++)
        {
            Table[victim] = new int[13];
            for (int attacker = 0; attacker < 13; attacker++)
                Table[victim][attacker] = value[victim] + 6 - value[attacker] / 100;
        }
    }
}

/// <summary>
/// Board-numbering tables.
/// </summary>
public static class Defs
{
    /// <summary>
    /// Mirror64[file + rank * 8], counted from a1 = 0, is that square's index on this board
    /// (a8 = 0), so e3 (20) gives 44.
    /// </summary>
    public static readonly int[] Mirror64 = new int[64];

    static Defs()
    {
        for (int i = 0; i < 64; i++)
            Mirror64[i] = i ^ 56;
    }
}

/// <summary>
/// A generated move and its ordering score (higher is tried first).
/// </summary>
public struct SMove
{
    public int move;
    public int score;
}
