/// <summary>
/// Piece codes as the board stores them: 1-6 white, 7-12 black.
/// </summary>
public enum Pieces
{
    WPawn = 1, WKnight, WBishop, WRook, WQueen, WKing,
    BPawn, BKnight, BBishop, BRook, BQueen, BKing
}

/// <summary>
/// The Engine's public view of a square, with the same codes as Pieces and 0 for empty.
/// </summary>
public enum Piece
{
    EMPTY, WHITE_PAWN, WHITE_KNIGHT, WHITE_BISHOP, WHITE_ROOK, WHITE_QUEEN, WHITE_KING,
    BLACK_PAWN, BLACK_KNIGHT, BLACK_BISHOP, BLACK_ROOK, BLACK_QUEEN, BLACK_KING
}

/// <summary>
/// Side to play as Board.SideToPlay holds it.
/// </summary>
public enum Side { BLACK, WHITE }

namespace GameLib.Interfaces.Enums
{
    /// <summary>
    /// Same values as Side, under the names FEN.cs uses.
    /// </summary>
    public enum Sides { Black, White }
}

/// <summary>
/// Bits of Board.CastlePermission (FEN letters K 2, Q 1, k 8, q 4).
/// </summary>
public enum CastlePermissions
{
    WQUEENSIDE = 1,
    WKINGSIDE = 2,
    BQUEENSIDE = 4,
    BKINGSIDE = 8
}

/// <summary>
/// Move bits above the captured piece (bit 20 up). A promotion flag names the piece the pawn
/// becomes.
/// </summary>
public enum MoveFlag
{
    CASTLING = 1 << 20,
    WPAWN_EN_PASSENT = 1 << 21,
    BPAWN_EN_PASSENT = 1 << 22,
    WKNIGHT_PROMO = 1 << 23,
    WBISHOP_PROMO = 1 << 24,
    WROOK_PROMO = 1 << 25,
    WQUEEN_PROMO = 1 << 26,
    BKNIGHT_PROMO = 1 << 27,
    BBISHOP_PROMO = 1 << 28,
    BROOK_PROMO = 1 << 29,
    BQUEEN_PROMO = 1 << 30
}

/// <summary>
/// The piece the player chose for a pending promotion (Engine.PromoteTo).
/// </summary>
public enum PromotePiece { Queen, Bishop, Rook, Knight }
