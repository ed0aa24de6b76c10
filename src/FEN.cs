/*
 * Converts between a FEN string and a Board in both directions, as extension methods. BoardFromFen
 * walks the placement field with a square counter that starts at 0 for the first character. For
 * each piece it sets a bitboard bit through Ops.Pow2 and the matching pieces array entry, then
 * reads the side-to-move, castling and en-passant fields when they are present. FenFromBoard scans
 * squares 0 to 63 in the same order through GetPieceAt and writes the placement, side, castling
 * and en-passant fields. Halfmove and fullmove counters are neither read nor written.
 */
using GameLib.Interfaces;
using GameLib.Interfaces.Enums;
using UnityEngine;


public static class FEN
    {
        /// <summary>
        /// Standard starting position; BoardFromFen ignores the last two counters.
        /// </summary>
        public static string Default = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";

        public static void BoardFromFen(this Board board, string fen)
        {
            // Square counts board indices from 0 in FEN order, so the a8 square, which FEN lists
            // first, lands at index 0.
            int Square = 0;
            int i = 0;
            char p;
            string[] splits = fen.Split(' ');

            // The loop increments Square for every character, so non-piece cases adjust it
            // relative to that step, and any unrecognised character still consumes one square.
            // Pieces are ORed in and nothing is cleared here, so bits already set on the board
            // remain.
            for (; Square < 64 && i < splits[0].Length; i++, Square++)
            {
                p = splits[0][i];
                switch (p)
                {
                    case 'p':
                        board.BPawn |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.BPawn;
                        break;
                    case 'n':
                        board.BKnight |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.BKnight;
                        break;
                    case 'b':
                        board.BBishop |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.BBishop;
                        break;
                    case 'r':
                        board.BRook |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.BRook;
                        break;
                    case 'q':
                        board.BQueen |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.BQueen;
                        break;
                    case 'k':
                        board.BKing |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.BKing;
                        break;
                    case 'P':
                        board.WPawn |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.WPawn;
                        break;
                    case 'N':
                        board.WKnight |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.WKnight;
                        break;
                    case 'B':
                        board.WBishop |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.WBishop;
                        break;
                    case 'R':
                        board.WRook |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.WRook;
                        break;
                    case 'Q':
                        board.WQueen |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.WQueen;
                        break;
                    case 'K':
                        board.WKing |= Ops.Pow2[Square];
                        board.pieces[Square] = (int)Pieces.WKing;
                        break;
                    // '/' only separates ranks, so it undoes the loop's increment.
                    case '/':
                        Square--;
                        break;
                    // A digit n skips n squares: n-1 here plus the loop's one. For example, '8'
                    // adds 7 + 1 = 8, a whole empty rank.
                    case '1':
                        break;
                    case '2':
                        Square++;
                        break;
                    case '3':
                        Square += 2;
                        break;
                    case '4':
                        Square += 3;
                        break;
                    case '5':
                        Square += 4;
                        break;
                    case '6':
                        Square += 5;
                        break;
                    case '7':
                        Square += 6;
                        break;
                    case '8':
                        Square += 7;
                        break;
                }
            }

            // Side to move is read from the field's first character; any other letter leaves
            // SideToPlay unchanged.
            if (splits.Length > 1)
            {
                p = splits[1][0];
                if (p == 'w')
                    board.SideToPlay = (int)Sides.White;
                else if (p == 'b')
                    board.SideToPlay = (int)Sides.Black;
            }
            // Castling letters are only ORed in, so '-' adds nothing and existing permissions stay
            // set.
            if (splits.Length > 2)
            {
                if (splits[2].Contains("K")) board.CastlePermission |= (int)CastlePermissions.WKINGSIDE;
                if (splits[2].Contains("Q")) board.CastlePermission |= (int)CastlePermissions.WQUEENSIDE;
                if (splits[2].Contains("k")) board.CastlePermission |= (int)CastlePermissions.BKINGSIDE;
                if (splits[2].Contains("q")) board.CastlePermission |= (int)CastlePermissions.BQUEENSIDE;
            }
            board.EnPassantSq = Squares.None;
            // A one-character field such as '-' is skipped, leaving EnPassantSq as None.
            if (splits.Length > 3 && splits[3].Length > 1)
            {
                // Only ranks 3 and 6 are accepted, which is row 2 or 5 after subtracting '1'.
                int row = (splits[3][1] - '1');
                if (row == 2 || row == 5)
                {
                    int col = splits[3][0];
                    col -= 'a';
                    if (col >= 0 && col < 8)
                    {
                        // col + row * 8 counts from a1 upward, so 'e3' gives 4 + 2 * 8 = 20, which
                        // goes through Defs.Mirror64 before the cast to Squares.
                        board.EnPassantSq = (Squares)Defs.Mirror64[(col + row * 8)];
                    }
                }
            }
        }

        public static string FenFromBoard(this Board board)
        {
            string fen = string.Empty;
            // conv is indexed by the GetPieceAt code: 1 to 6 write PNBRQK and 7 to 12 write
            // pnbrqk. Slot 0 is never written, because empty squares are counted instead.
            char[] conv = {  'x',   'P', 'N', 'B', 'R', 'Q', 'K',
                                    'p', 'n', 'b', 'r', 'q', 'k' };
            int empty = 0;
            for (int index = 0; index < 64; index++)
            {
                int p = board.GetPieceAt (index);
                if (p == 0)
                    empty++;
                else
                {
                    // A pending run of empty squares is flushed as a digit before the piece, so
                    // three blanks followed by a white pawn give '3P'.
                    if (empty > 0) { fen += empty; empty = 0; }
                    fen += conv[p];
                }
                // After every eighth square except the last, any empty run is flushed and a '/' is
                // added, so an all-empty rank becomes '8'.
                if ((index + 1) % 8 == 0 && (index + 1) != 64)
                {
                    if (empty > 0) { fen += empty; empty = 0; }
                    fen += '/';
                }
            }
            if (empty > 0) fen += empty;
            char[] side = { 'b', 'w' };
            // side is indexed by SideToPlay, so the value 0 writes 'b' and 1 writes 'w'.
            fen += " " + side[board.SideToPlay] + " ";
            if ((board.CastlePermission & (int)CastlePermissions.WKINGSIDE) != 0) fen += "K";
            if ((board.CastlePermission & (int)CastlePermissions.WQUEENSIDE) != 0) fen += "Q";
            if ((board.CastlePermission & (int)CastlePermissions.BKINGSIDE) != 0) fen += "k";
            if ((board.CastlePermission & (int)CastlePermissions.BQUEENSIDE) != 0) fen += "q";
            if (board.CastlePermission == 0) fen += "-";
            // The square is written as the lower-cased Squares enum name. With no en-passant
            // square, the result ends in ' - ' with a trailing space.
            if(board.EnPassantSq != Squares.None)
                fen += " " + board.EnPassantSq.ToString().ToLower();
            else fen +=" - ";
            return fen;
        }
    }
