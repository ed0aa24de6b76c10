/// <summary>
/// Magic-bitboard tables for rook and bishop attacks, as MoveGen.RookAttack / BishopAttack read
/// them: MagicMove*[sq][((occupancy &amp; OccupancyMask*[sq]) * MagicNumber*[sq]) &gt;&gt;
/// MagicNumberShifts*[sq]] is the attack set from sq, edge squares and the first blocker in each
/// direction included. The magics are found by a seeded search when the class is first used, so
/// the tables are the same on every run.
/// </summary>
public static class Magics
{
    public static readonly ulong[] OccupancyMaskRook = new ulong[64];
    public static readonly ulong[] OccupancyMaskBishop = new ulong[64];
    public static readonly ulong[] MagicNumberRook = new ulong[64];
    public static readonly ulong[] MagicNumberBishop = new ulong[64];
    public static readonly int[] MagicNumberShiftsRook = new int[64];
    public static readonly int[] MagicNumberShiftsBishop = new int[64];
    public static readonly ulong[][] MagicMoveRook = new ulong[64][];
    public static readonly ulong[][] MagicMoveBishop = new ulong[64][];

    private static readonly int[] RookFile = { 1, -1, 0, 0 };
    private static readonly int[] RookRank = { 0, 0, 1, -1 };
    private static readonly int[] BishopFile = { 1, 1, -1, -1 };
    private static readonly int[] BishopRank = { 1, -1, 1, -1 };

    private static ulong seed = 0x9E3779B97F4A7C15UL;

    static Magics()
    {
        for (int sq = 0; sq < 64; sq++)
        {
            OccupancyMaskRook[sq] = Slide(sq, 0, RookFile, RookRank, true);
            OccupancyMaskBishop[sq] = Slide(sq, 0, BishopFile, BishopRank, true);
            MagicMoveRook[sq] = Find(sq, OccupancyMaskRook[sq], RookFile, RookRank, out MagicNumberRook[sq], out MagicNumberShiftsRook[sq]);
            MagicMoveBishop[sq] = Find(sq, OccupancyMaskBishop[sq], BishopFile, BishopRank, out MagicNumberBishop[sq], out MagicNumberShiftsBishop[sq]);
        }
    }

    /// <summary>
    /// Squares reached from sq along the given directions, stopping on the first occupied one.
    /// With relevantOnly the last square before the edge is left out (the occupancy mask).
    /// </summary>
    private static ulong Slide(int sq, ulong occupancy, int[] df, int[] dr, bool relevantOnly)
    {
        ulong result = 0;
        for (int d = 0; d < 4; d++)
        {
            for (int f = sq % 8 + df[d], r = sq / 8 + dr[d]; f >= 0 && f < 8 && r >= 0 && r < 8; f += df[d], r += dr[d])
            {
                int nf = f + df[d], nr = r + dr[d];
                if (relevantOnly && (nf < 0 || nf > 7 || nr < 0 || nr > 7))
                    break;
                result |= 1UL << (r * 8 + f);
                if ((occupancy & (1UL << (r * 8 + f))) != 0)
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Tries sparse random numbers until one maps every blocker subset of mask to a slot holding
    /// that subset's attack set, and returns the filled table. The index gets one bit more than
    /// the mask has, which doubles the table but makes a fitting magic quick to find.
    /// </summary>
    private static ulong[] Find(int sq, ulong mask, int[] df, int[] dr, out ulong magic, out int shift)
    {
        int bits = 0;
        for (ulong m = mask; m != 0; m &= m - 1)
            bits++;
        int size = 1 << bits;
        shift = 63 - bits;
        ulong[] occupancy = new ulong[size];
        ulong[] attack = new ulong[size];
        ulong subset = 0;
        for (int i = 0; i < size; i++)
        {
            occupancy[i] = subset;
            attack[i] = Slide(sq, subset, df, dr, false);
            subset = (subset - mask) & mask;
        }
        ulong[] table = new ulong[2 * size];
        int[] filledBy = new int[2 * size];
        for (int attempt = 1; ; attempt++)
        {
            magic = Next() & Next() & Next();
            bool ok = true;
            for (int i = 0; i < size && ok; i++)
            {
                ulong index = (occupancy[i] * magic) >> shift;
                if (filledBy[index] != attempt)
                {
                    filledBy[index] = attempt;
                    table[index] = attack[i];
                }
                else if (table[index] != attack[i])
                {
                    ok = false;
                }
            }
            if (ok)
                return table;
        }
    }

    private static ulong Next()
    {
        seed ^= seed >> 12;
        seed ^= seed << 25;
        seed ^= seed >> 27;
        return seed * 2685821657736338717UL;
    }
}
