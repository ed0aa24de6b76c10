/// <summary>
/// Builds lists of chess moves for the side to play from bitboards and writes each one, packed into
/// an int with an ordering score, into an array the caller supplies. Knight and king destinations
/// come from the two per-square tables, sliding pieces get theirs from RookAttack and BishopAttack,
/// and queens take the union of both. GenerateMoves emits castling, piece moves, pawn pushes,
/// promotions and captures, ranking captures, killer moves, history values and castling by score.
/// GenerateCapturingMoves emits only captures, en passant and promotions, scored without killers or
/// history. Both write from StartAt onward and return the number of entries added; apart from
/// castling, no move is checked for leaving the own king attacked.
/// </summary>
public static class MoveGen
{
    /// <summary>
    /// Indexed by square number 0 to 63; each entry is used as the destination set of a knight on
    /// that square. Both generators AND it with the complement of the mover's own occupancy, so
    /// friendly squares drop out. An index outside 0..63 throws IndexOutOfRangeException. The array
    /// is public and writable, so changing any entry changes the moves generated for every caller.
    /// </summary>
    public static ulong[] KnightAttacksDatabase =
    {
        132096, 329728, 659712, 1319424, 2638848, 5277696, 10489856, 4202496, 33816580, 84410376,
        168886289, 337772578, 675545156, 1351090312, 2685403152, 1075839008, 8657044482,
        21609056261, 43234889994, 86469779988, 172939559976, 345879119952, 687463207072,
        275414786112, 2216203387392, 5531918402816, 11068131838464, 22136263676928,
        44272527353856, 88545054707712, 175990581010432, 70506185244672, 567348067172352,
        1416171111120896, 2833441750646784, 5666883501293568, 11333767002587136, 22667534005174272,
        45053588738670592, 18049583422636032, 145241105196122112, 362539804446949376,
        725361088165576704, 1450722176331153408, 2901444352662306816, 5802888705324613632,
        11533718717099671552, 4620693356194824192, 288234782788157440, 576469569871282176,
        1224997833292120064, 2449995666584240128, 4899991333168480256, 9799982666336960512,
        1152939783987658752, 2305878468463689728, 1128098930098176, 2257297371824128, 4796069720358912,
        9592139440717824, 19184278881435648, 38368557762871296, 4679521487814656, 9077567998918656
    };

    /// <summary>
    /// Per-square destination sets for a king, used the same way as the knight table. Castling is
    /// not part of these entries; GenerateMoves adds it separately after its own checks.
    /// </summary>
    public static ulong[] KingAttacksDatabase =
    {
        770, 1797, 3594, 7188, 14376, 28752, 57504, 49216, 197123, 460039, 920078, 1840156, 3680312,
        7360624, 14721248, 12599488, 50463488, 117769984, 235539968, 471079936, 942159872, 1884319744,
        3768639488, 3225468928, 12918652928, 30149115904, 60298231808, 120596463616, 241192927232,
        482385854464, 964771708928, 825720045568, 3307175149568, 7718173671424, 15436347342848,
        30872694685696, 61745389371392, 123490778742784, 246981557485568, 211384331665408,
        846636838289408, 1975852459884544, 3951704919769088, 7903409839538176, 15806819679076352,
        31613639358152704, 63227278716305408, 54114388906344448, 216739030602088448,
        505818229730443264, 1011636459460886528, 2023272918921773056, 4046545837843546112,
        8093091675687092224, 16186183351374184448, 13853283560024178688, 144959613005987840,
        362258295026614272, 724516590053228544, 1449033180106457088, 2898066360212914176,
        5796132720425828352, 11592265440851656704, 4665729213955833856
    };

    /// <summary>
    /// Looks up rook destinations from square sq for a given occupancy with the magic-bitboard
    /// scheme: mask, multiply, shift, then index a per-square table. sq must lie in 0..63, and for
    /// that square the mask, multiplier, shift and table in Magics must agree with each other.
    /// Callers AND the result with the complement of their own occupancy, so the returned set may
    /// contain squares of either colour.
    /// </summary>
    public static ulong RookAttack(int sq, ulong occupancy)
    {
        // Only occupancy bits inside this square's mask can affect the index, so pieces off the
        // rook's lines never change the lookup.
        ulong move = occupancy & Magics.OccupancyMaskRook[sq];
        // The product wraps modulo 2^64 in ulong arithmetic unless the project enables overflow
        // checking; in this scheme the multiplier gathers the masked bits into the top bits of the
        // product.
        move *= Magics.MagicNumberRook[sq];
        // Shifting right keeps just the top bits as the table index; with a shift of 52, for
        // example, 12 bits remain and the index falls in 0..4095.
        move >>= Magics.MagicNumberShiftsRook[sq];
        // A multiplier or shift that does not match this square's table would read the wrong
        // attack set or run past the end of the array.
        return Magics.MagicMoveRook[sq][move];
    }

    /// <summary>
    /// Same scheme as RookAttack, using the bishop masks, magics, shifts and tables.
    /// </summary>
    public static ulong BishopAttack(int sq, ulong occupancy)
    {
        // Masking first keeps bits outside the bishop's diagonals from changing the index.
        ulong move = occupancy & Magics.OccupancyMaskBishop[sq];
        move *= Magics.MagicNumberBishop[sq];
        // A shift of 55, for example, leaves 9 bits, so the index lies in 0..511 and must fit
        // MagicMoveBishop[sq].
        move >>= Magics.MagicNumberShiftsBishop[sq];
        return Magics.MagicMoveBishop[sq][move];
    }

    /// <summary>
    /// Appends the moves of the side to play into moves starting at StartAt and returns how many
    /// were added, so a caller can stack the lists of several plies in one array by passing the
    /// previous end as StartAt. depth picks the killer slots compared against quiet moves and must
    /// be a valid index into both SearchKillers rows. Nothing checks the array length; a position
    /// with more moves than fit throws IndexOutOfRangeException on the write.
    /// </summary>
    public static int GenerateMoves(Board board, SMove[] moves, int StartAt = 0, int depth = 0)
    {
        // MoveCount is the absolute write position in moves; the return value subtracts StartAt
        // back out.
        int MoveCount = StartAt;

        // Union of both sides' pieces, used to block slider rays and to test that push and
        // castling squares are empty.
        ulong AllOcupancyBitboard = board.WOcc | board.BOcc;
        // Per-square piece codes, read for each move's captured field and for ordering lookups;
        // zero stands for an empty square, which every captured != 0 test depends on.
        int[] pieces = board.pieces;

        // Any SideToPlay value other than WHITE falls through to the black branch.
        if (board.SideToPlay == (int)Side.WHITE)
        {
            // Kingside castling needs the permission bit, f1 and g1 empty, and none of e1, f1 or
            // g1 attacked by Black, so the king does not castle out of, through or into check. The
            // rook's presence is not tested, so CastlePermission must be cleared whenever the king
            // or that rook moves or the rook is taken.
            if (((board.CastlePermission & (int)CastlePermissions.WKINGSIDE) != 0) && ((SquareMasks.F1Mask | SquareMasks.G1Mask) & AllOcupancyBitboard) == 0 && !board.IsAttacked(SquareMasks.E1Mask | SquareMasks.F1Mask | SquareMasks.G1Mask, (int)Side.BLACK))
            {
                // Packing: from square in the low 6 bits, to square shifted left by 6, moving
                // piece shifted by 12, then the castling flag ORed on top; no captured code is
                // stored.
                moves[MoveCount].move = (int)Squares.e1 | (int)Squares.g1 << 6 | (int)Pieces.WKing << 12 | (int)MoveFlag.CASTLING;
                // 1000 puts castling well under captures and killers; among quiet moves it
                // competes directly with history values.
                moves[MoveCount].score = 1000;
                MoveCount++;
            }
            // Queenside needs b1, c1 and d1 empty but only e1, d1 and c1 unattacked, because the
            // king never passes over b1.
            if (((board.CastlePermission & (int)CastlePermissions.WQUEENSIDE) != 0) && ((SquareMasks.D1Mask | SquareMasks.C1Mask | SquareMasks.B1Mask) & AllOcupancyBitboard) == 0 && !board.IsAttacked(SquareMasks.E1Mask | SquareMasks.D1Mask | SquareMasks.C1Mask, (int)Side.BLACK))
            {
                // Same layout as kingside castling with c1 as the destination.
                moves[MoveCount].move = (int)Squares.e1 | (int)Squares.c1 << 6 | (int)Pieces.WKing << 12 | (int)MoveFlag.CASTLING;
                moves[MoveCount].score = 1000;
                MoveCount++;
            }
            // Works on a local copy of the bitboard: each pass takes one set square, clears it and
            // expands that knight, and the loop ends once the copy is empty, leaving board.WKnight
            // untouched.
            ulong knights = board.WKnight;
            while (knights != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(knights);

                //Flip the bit off
                knights ^= Ops.Pow2[index];

                // Knights jump, so the lookup needs no occupancy; removing own squares leaves
                // empty squares and squares holding black pieces.
                ulong moveSet = (KnightAttacksDatabase[index] & ~board.WOcc);

                while (moveSet != 0)
                {
                    // PopFirstBit returns a set square and clears it in moveSet through the ref,
                    // which is what ends the inner loop.
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    // After the ~WOcc mask this is either zero for an empty square or the code of
                    // a black piece.
                    int captured = pieces[toIndex];

                    // Example with from 57 and to 42: 57 | 42 << 6 = 57 | 2688 = 2745, with the
                    // piece code added from bit 12 and the captured code from bit 16. Killer slots
                    // are compared against this whole packed value, so a stored killer only
                    // matches when every field, captured included, is equal.
                    int move = (index | (toIndex << 6) | ((int)Pieces.WKnight << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    // Score bands: captures get their MvvLva value plus 1000000, the first killer
                    // 900000, the second 800000, and other quiet moves their history value, so
                    // sorting by score puts captures first while table values stay above -100000
                    // and history stays under 800000.
                    if (captured != 0)
                    {
                        // Table is indexed by victim first and attacker second; the attacker code
                        // is read back from pieces at the from square.
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        // The first killer slot is checked before the second, so a move equal to
                        // both gets the higher 900000.
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        // History is keyed by the moving piece's code and the destination, so
                        // quiet moves of the same piece type to the same square share one counter.
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }

                    MoveCount++;
                }
            }

            // Bishops follow the knight pattern, but their destinations depend on occupancy.
            ulong bishops = board.WBishop;
            while (bishops != 0)
            {
                int index = Ops.FirstBit(bishops);
                bishops ^= Ops.Pow2[index];

                // The full occupancy cuts rays at pieces of either colour; the ~WOcc mask then
                // drops own blockers, leaving black blockers as captures.
                ulong moveSet = (BishopAttack(index, AllOcupancyBitboard) & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Same packing as the knight moves, with WBishop in the piece field.
                    int move = (index | (toIndex << 6) | ((int)Pieces.WBishop << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }

                    MoveCount++;
                }
            }

            // Rooks use the same loop, with RookAttack supplying the destinations.
            ulong rooks = board.WRook;
            while (rooks != 0)
            {
                int index = Ops.FirstBit(rooks);
                rooks ^= Ops.Pow2[index];

                // A black piece at the end of a ray survives the ~WOcc mask and becomes a capture
                // with its code in the captured field.
                ulong moveSet = (RookAttack(index, AllOcupancyBitboard) & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    int move = (index | (toIndex << 6) | ((int)Pieces.WRook << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }

                    MoveCount++;
                }
            }

            // Queens are expanded like rooks and bishops, one set bit at a time.
            ulong queens = board.WQueen;
            while (queens != 0)
            {
                int index = Ops.FirstBit(queens);
                queens ^= Ops.Pow2[index];

                // A queen's destinations are the union of the bishop and rook lookups from the
                // same square, each computed with the full occupancy.
                ulong moveSet = ((BishopAttack(index, AllOcupancyBitboard) | RookAttack(index, AllOcupancyBitboard)) & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Queen moves go through the same scoring bands as every other white piece.
                    int move = (index | (toIndex << 6) | ((int)Pieces.WQueen << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }
                    MoveCount++;
                }
            }

            // White pawns advance by shifting right eight bits, toward lower square numbers, which
            // is why their promotion test uses Rank8Mask.
            ulong pawns = board.WPawn;
            while (pawns != 0)
            {
                int index = Ops.FirstBit(pawns);
                pawns ^= Ops.Pow2[index];

                // Single-bit board for this pawn, the base for the push and capture shifts below.
                ulong from_bit = Ops.Pow2[index];

                //Normal forward move
                ulong moveSet = ((from_bit) >> 8);
                // A push needs an empty square of either colour, so the full occupancy is removed;
                // the filtered bit is reused for the double push.
                moveSet &= ~AllOcupancyBitboard;

                if (moveSet != 0)
                {
                    // Subtracting 8 matches the eight-bit right shift; a pawn on 52 pushes to 44.
                    int to = index - 8;

                    //promotions
                    if (((Ops.Pow2[to]) & SquareMasks.Rank8Mask) != 0)
                    {

                        // A push onto the last rank becomes four moves, one per promotion flag,
                        // each scored 1000000, level with a capture whose table value is zero; no
                        // plain push is emitted for that pawn.
                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WKNIGHT_PROMO);
                        moves[MoveCount].score = 1000000;
                        MoveCount++;

                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WBISHOP_PROMO);
                        moves[MoveCount].score = 1000000;

                        MoveCount++;

                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WQUEEN_PROMO);
                        moves[MoveCount].score = 1000000;
                        MoveCount++;

                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WROOK_PROMO);
                        moves[MoveCount].score = 1000000;
                        MoveCount++;
                    }
                    else
                    {
                        // Quiet single pushes carry no captured code and no flag, so the packed
                        // value can equal a stored killer.
                        int move = (index | (to << 6) | ((int)Pieces.WPawn << 12));
                        moves[MoveCount].move = move;
                        if (board.SearchKillers[0][depth] == move)
                        {
                            moves[MoveCount].score = 900000;
                        }
                        else if (board.SearchKillers[1][depth] == move)
                        {
                            moves[MoveCount].score = 800000;
                        }
                        else
                        {
                            // Quiet pushes that are not killers are ordered by the history counter
                            // for this pawn code and target.
                            moves[MoveCount].score = board.SearchHistory[board.pieces[index]][to];
                        }

                        MoveCount++;
                    }
                }

                //Long pawn move
                // The double push reuses the filtered single-push bit, so it is only possible when
                // the square in front is empty. Masking with rank 3 leaves only pawns that started
                // on rank 2. An empty moveSet gives an empty longMoveSet.
                ulong longMoveSet = ((moveSet & SquareMasks.Rank3Mask) >> 8);
                // The landing square two steps ahead must be empty as well, so both squares on the
                // path are checked.
                longMoveSet &= ~AllOcupancyBitboard;

                if (longMoveSet != 0)
                {
                    // A pawn on 52 double-pushes to 36.
                    int to = index - 16;
                    // The double push is stored without a flag, and its score comes straight from
                    // history without the killer comparison used for single pushes.
                    moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12);
                    moves[MoveCount].score = board.SearchHistory[board.pieces[index]][to];
                    MoveCount++;

                }

                //Capture
                ulong capture = ((from_bit >> 7) & SquareMasks.FileAMask) | ((((from_bit) >> 9) & SquareMasks.FileHMask));

                // capture holds this pawn's forward diagonals, each ANDed with a file mask that
                // decides which diagonal survives at the board edges. It is compared with the en
                // passant square before being narrowed to black pieces, because that square is
                // empty and the BOcc mask would remove it.
                if (board.EnPassantSq != Squares.None)
                {
                    ulong enPassentCapture = Ops.Pow2[(int)board.EnPassantSq];
                    if ((capture & enPassentCapture) != 0)
                    {
                        int to = (int)board.EnPassantSq;
                        // The en passant move carries WPAWN_EN_PASSENT and no captured code.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WPAWN_EN_PASSENT));

                        // The score reads pieces at the en passant square itself as the victim and
                        // adds the 1000000 capture offset.
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;
                        MoveCount++;
                    }
                }

                // Only diagonals holding black pieces remain, giving the ordinary pawn captures.
                capture &= board.BOcc;

                while (capture != 0)
                {
                    //Get first bit and convert it to index
                    int to = Ops.FirstBit(capture);

                    //Flip the bit off
                    capture ^= Ops.Pow2[to];

                    //promotions
                    int captured = pieces[to];

                    // A capture onto the last rank gives four promotion moves, each holding the
                    // captured code and scored like a plain capture by this pawn.
                    if ((Ops.Pow2[to] & SquareMasks.Rank8Mask) != 0)
                    {
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((captured) << 16) | ((int)MoveFlag.WKNIGHT_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((captured) << 16) | ((int)MoveFlag.WBISHOP_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((captured) << 16) | ((int)MoveFlag.WROOK_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((captured) << 16) | ((int)MoveFlag.WQUEEN_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                    else
                    {
                        // Non-promoting capture: captured code in the upper field, no flag.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // Kings run through a bitboard loop like other pieces, so a position with no white
            // king simply yields no king moves.
            ulong kings = board.WKing;
            while (kings != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(kings);

                //Flip the bit off
                kings ^= Ops.Pow2[index];

                // Squares attacked by Black are not filtered here, so this list may move the king
                // onto an attacked square.
                ulong moveSet = (KingAttacksDatabase[index] & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    int move = (index | (toIndex << 6) | ((int)Pieces.WKing << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    if (captured != 0)
                    {
                        // King captures use the same victim-attacker table, with the king's code
                        // as the attacker.
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }

                    MoveCount++;
                }
            }
        }
        else
        {
            // Black castling mirrors White on the eighth rank, with White as the attacking side;
            // kingside needs f8 and g8 empty and e8, f8, g8 unattacked.
            if (((board.CastlePermission & (int)CastlePermissions.BKINGSIDE) != 0) && ((SquareMasks.F8Mask | SquareMasks.G8Mask) & AllOcupancyBitboard) == 0 && !board.IsAttacked(SquareMasks.E8Mask | SquareMasks.F8Mask | SquareMasks.G8Mask, (int)Side.WHITE))
            {
                // e8 to g8 with the black king code and castling flag, scored 1000 like White's.
                moves[MoveCount].move = (int)Squares.e8 | (int)Squares.g8 << 6 | (int)Pieces.BKing << 12 | (int)MoveFlag.CASTLING;
                moves[MoveCount].score = 1000;
                MoveCount++;
            }
            // Queenside for Black needs b8, c8 and d8 empty and e8, d8, c8 unattacked.
            if (((board.CastlePermission & (int)CastlePermissions.BQUEENSIDE) != 0) && ((SquareMasks.D8Mask | SquareMasks.C8Mask | SquareMasks.B8Mask) & AllOcupancyBitboard) == 0 && !board.IsAttacked(SquareMasks.E8Mask | SquareMasks.D8Mask | SquareMasks.C8Mask, (int)Side.WHITE))
            {
                moves[MoveCount].move = (int)Squares.e8 | (int)Squares.c8 << 6 | (int)Pieces.BKing << 12 | (int)MoveFlag.CASTLING;
                moves[MoveCount].score = 1000;
                MoveCount++;
            }
            // From here the black pieces use ~BOcc in place of ~WOcc; otherwise the loops match
            // the white ones step for step.
            ulong knights = board.BKnight;
            while (knights != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(knights);

                //Flip the bit off
                knights ^= Ops.Pow2[index];

                // Removing black-occupied squares leaves empty squares and white pieces as knight
                // targets.
                ulong moveSet = (KnightAttacksDatabase[index] & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // BKnight goes into the piece field; captured is zero or a white piece code.
                    int move = (index | (toIndex << 6) | ((int)Pieces.BKnight << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        // Quiet black moves use the same history layout, keyed by the black piece
                        // code and target.
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }

                    MoveCount++;
                }
            }

            ulong bishops = board.BBishop;
            while (bishops != 0)
            {
                int index = Ops.FirstBit(bishops);
                bishops ^= Ops.Pow2[index];

                // Full occupancy blocks the rays; white blockers stay in the set as captures.
                ulong moveSet = (BishopAttack(index, AllOcupancyBitboard) & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    int move = (index | (toIndex << 6) | ((int)Pieces.BBishop << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;
                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }
                    MoveCount++;
                }
            }

            ulong rooks = board.BRook;
            while (rooks != 0)
            {
                int index = Ops.FirstBit(rooks);
                rooks ^= Ops.Pow2[index];

                // Black rook destinations come from the same RookAttack tables as White's; only
                // the own-occupancy mask differs.
                ulong moveSet = (RookAttack(index, AllOcupancyBitboard) & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    int move = (index | (toIndex << 6) | ((int)Pieces.BRook << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;

                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }

                    MoveCount++;
                }
            }

            ulong queens = board.BQueen;
            while (queens != 0)
            {
                int index = Ops.FirstBit(queens);
                queens ^= Ops.Pow2[index];

                // Queen destinations are again the bishop and rook lookups ORed together.
                ulong moveSet = ((BishopAttack(index, AllOcupancyBitboard) | RookAttack(index, AllOcupancyBitboard)) & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    int move = (index | (toIndex << 6) | ((int)Pieces.BQueen << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;
                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }
                    MoveCount++;
                }
            }

            // Black pawns advance by shifting left eight bits, toward higher square numbers, and
            // promote on squares in Rank1Mask.
            ulong pawns = board.BPawn;
            while (pawns != 0)
            {
                int index = Ops.FirstBit(pawns);
                pawns ^= Ops.Pow2[index];

                ulong from_bit = Ops.Pow2[index];

                //Normal forward move
                ulong moveSet = ((from_bit) << 8);
                // As for White, the push square must be empty of both colours.
                moveSet &= ~AllOcupancyBitboard;

                if (moveSet != 0)
                {
                    // A pawn on 12 pushes to 20.
                    int to = index + 8;

                    //promotions
                    if (((Ops.Pow2[to]) & SquareMasks.Rank1Mask) != 0)
                    {
                        // Four promotion moves for a push onto the first rank, each scored 1000000
                        // with no captured code.
                        moves[MoveCount].move = (index | to << 6
                                                 | ((int)Pieces.BPawn << 12 | ((int)MoveFlag.BKNIGHT_PROMO)));
                        moves[MoveCount].score = 1000000;
                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BBISHOP_PROMO));
                        moves[MoveCount].score = 1000000;
                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BQUEEN_PROMO));
                        moves[MoveCount].score = 1000000;
                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BROOK_PROMO));
                        moves[MoveCount].score = 1000000;
                        MoveCount++;
                    }
                    else
                    {
                        // Plain black push with no flag, compared with both killer slots before
                        // falling back to history.
                        int move = ((index | to << 6 | ((int)Pieces.BPawn << 12)));
                        moves[MoveCount].move = move;

                        if (board.SearchKillers[0][depth] == move)
                        {
                            moves[MoveCount].score = 900000;
                        }
                        else if (board.SearchKillers[1][depth] == move)
                        {
                            moves[MoveCount].score = 800000;
                        }
                        else
                        {
                            moves[MoveCount].score = board.SearchHistory[board.pieces[index]][to];
                        }

                        MoveCount++;
                    }
                }

                //Long pawn move
                // Rank 6 is where a black pawn stands after one step from rank 7, so only pawns on
                // their starting rank can make a double push.
                ulong longMoveSet = (((moveSet) & SquareMasks.Rank6Mask) << 8);
                // The second square must also be empty for the double push.
                longMoveSet &= ~AllOcupancyBitboard;

                if (longMoveSet != 0)
                {
                    // A pawn on 12 double-pushes to 28.
                    int to = index + 16;
                    moves[MoveCount].move = index | to << 6 | ((int)Pieces.BPawn << 12);
                    moves[MoveCount].score = board.SearchHistory[board.pieces[index]][to];
                    MoveCount++;
                }

                //Capture
                ulong capture = ((((from_bit) << 7) & SquareMasks.FileHMask) | (((from_bit) << 9) & SquareMasks.FileAMask));

                // The en passant square is tested before capture is narrowed to white pieces,
                // since that square is empty.
                if (board.EnPassantSq != Squares.None)
                {
                    ulong enPassentCapture = Ops.Pow2[(int)board.EnPassantSq];
                    if ((capture & enPassentCapture) != 0)
                    {
                        int to = (int)board.EnPassantSq;
                        // Black en passant carries BPAWN_EN_PASSENT and no captured code.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12)
                                                 | ((int)MoveFlag.BPAWN_EN_PASSENT));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }

                // Only diagonals holding white pieces remain.
                capture &= board.WOcc;
                while (capture != 0)
                {
                    //Get first bit and convert it to index
                    int to = Ops.FirstBit(capture);

                    //Flip the bit off
                    capture ^= Ops.Pow2[to];

                    //promotions
                    if (((Ops.Pow2[to]) & SquareMasks.Rank1Mask) != 0)
                    {
                        // The captured field is read from pieces[to] directly, the same value the
                        // white branch keeps in a local.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((pieces[to]) << 16) | ((int)MoveFlag.BKNIGHT_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((pieces[to]) << 16) | ((int)MoveFlag.BBISHOP_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((pieces[to]) << 16) | ((int)MoveFlag.BROOK_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((pieces[to]) << 16) | ((int)MoveFlag.BQUEEN_PROMO));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                    else
                    {
                        // Non-promoting black capture, scored with victim and attacker from
                        // pieces.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((pieces[to]) << 16));
                        moves[MoveCount].score = MvvLva.Table[pieces[to]][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // Black king moves are generated last, as in the white branch.
            ulong kings = board.BKing;
            while (kings != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(kings);

                //Flip the bit off
                kings ^= Ops.Pow2[index];

                // Destinations from the table minus black-occupied squares; white attacks on them
                // are not checked.
                ulong moveSet = (KingAttacksDatabase[index] & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    int move = (index | (toIndex << 6) | ((int)Pieces.BKing << 12) | ((captured) << 16));
                    moves[MoveCount].move = move;
                    if (captured != 0)
                    {
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;
                    }
                    else if (board.SearchKillers[0][depth] == move)
                    {
                        moves[MoveCount].score = 900000;
                    }
                    else if (board.SearchKillers[1][depth] == move)
                    {
                        moves[MoveCount].score = 800000;
                    }
                    else
                    {
                        moves[MoveCount].score = board.SearchHistory[board.pieces[index]][toIndex];
                    }
                    MoveCount++;
                }
            }
        }

        // Returns the count written by this call, not the new end; the next free slot is StartAt
        // plus this value.
        return MoveCount - StartAt;
    }

    /// <summary>
    /// Writes only moves that change material: captures by each piece type, en passant, and pawn
    /// promotions with or without capture. It takes no depth, so no killer or history lookup
    /// happens; quiet promotions score 0, while captures keep the MvvLva plus 1000000 score. Pieces
    /// are visited rooks first, then knights, bishops, queens, pawns and king, which affects only
    /// where moves land in the array. The same StartAt and array-length rules as GenerateMoves
    /// apply.
    /// </summary>
    public static int GenerateCapturingMoves(Board board, SMove[] moves, int StartAt = 0)
    {
        // Absolute write index; the return value removes StartAt again.
        int MoveCount = StartAt;

        // Full occupancy blocks slider rays and tests pawn push squares.
        ulong AllOcupancyBitboard = board.WOcc | board.BOcc;
        int[] pieces = board.pieces;

        // Any side value other than WHITE takes the black branch.
        if (board.SideToPlay == (int)Side.WHITE)
        {
            ulong rooks = board.WRook;
            while (rooks != 0)
            {
                int index = Ops.FirstBit(rooks);
                rooks ^= Ops.Pow2[index];

                // Rook destinations minus own squares; the loop below keeps only those with a
                // black piece.
                ulong moveSet = (RookAttack(index, AllOcupancyBitboard) & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Empty squares and the black king's code are skipped, so a rook capture here
                    // never targets the enemy king.
                    if (captured != Ops.B_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.WRook << 12) | ((captured) << 16));
                        // Capture score: victim-attacker table plus 1000000, as in GenerateMoves.
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // Knights use the table lookup and keep only captures of non-king black pieces.
            ulong knights = board.WKnight;
            while (knights != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(knights);

                //Flip the bit off
                knights ^= Ops.Pow2[index];

                ulong moveSet = (KnightAttacksDatabase[index] & ~board.WOcc);
                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Same filter as for rooks: the square must hold a piece and not the black
                    // king.
                    if (captured != Ops.B_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.WKnight << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            ulong bishops = board.WBishop;
            while (bishops != 0)
            {
                int index = Ops.FirstBit(bishops);
                bishops ^= Ops.Pow2[index];

                // Bishop rays stop at the first blocker, so only the nearest black piece on each
                // diagonal can be captured.
                ulong moveSet = (BishopAttack(index, AllOcupancyBitboard) & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Non-king black pieces only.
                    if (captured != Ops.B_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.WBishop << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            ulong queens = board.WQueen;
            while (queens != 0)
            {
                int index = Ops.FirstBit(queens);
                queens ^= Ops.Pow2[index];

                // Queen targets come from both slider lookups before the capture filter.
                ulong moveSet = ((BishopAttack(index, AllOcupancyBitboard) | RookAttack(index, AllOcupancyBitboard)) & ~board.WOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // The same king and empty-square filter applies to queens.
                    if (captured != Ops.B_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.WQueen << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // Pawns keep promotions and captures here; plain pushes that do not promote are
            // dropped.
            ulong pawns = board.WPawn;
            while (pawns != 0)
            {
                int index = Ops.FirstBit(pawns);
                pawns ^= Ops.Pow2[index];

                ulong from_bit = Ops.Pow2[index];

                //Normal forward move
                ulong moveSet = ((from_bit) >> 8);
                // A promotion push still needs the square ahead empty.
                moveSet &= ~AllOcupancyBitboard;

                if (moveSet != 0)
                {
                    // Only a push reaching the last rank is kept; there is no double push in this
                    // method.
                    int to = index - 8;

                    //promotions
                    if (((Ops.Pow2[to]) & SquareMasks.Rank8Mask) != 0)
                    {
                        // Quiet promotions score 0, placing them below every capture in this list.
                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WKNIGHT_PROMO);
                        moves[MoveCount].score = 0;
                        MoveCount++;

                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WBISHOP_PROMO);
                        moves[MoveCount].score = 0;
                        MoveCount++;

                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WQUEEN_PROMO);
                        moves[MoveCount].score = 0;
                        MoveCount++;

                        moves[MoveCount].move = index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WROOK_PROMO);
                        moves[MoveCount].score = 0;
                        MoveCount++;
                    }
                }

                //Capture
                ulong capture = ((from_bit >> 7) & SquareMasks.FileAMask) | ((((from_bit) >> 9) & SquareMasks.FileHMask));

                // En passant is checked against the unmasked diagonals, since its target square is
                // empty.
                if (board.EnPassantSq != Squares.None)
                {
                    ulong enPassentCapture = Ops.Pow2[(int)board.EnPassantSq];
                    if ((capture & enPassentCapture) != 0)
                    {
                        int to = (int)board.EnPassantSq;
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | ((int)MoveFlag.WPAWN_EN_PASSENT));
                        // The victim index is the fixed W_PAWN_INDEX rather than a lookup on the
                        // board.
                        moves[MoveCount].score = MvvLva.Table[Ops.W_PAWN_INDEX][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }

                // Ordinary captures: diagonals holding black pieces; this mask does not exclude
                // the black king.
                capture &= board.BOcc;
                while (capture != 0)
                {
                    //Get first bit and convert it to index
                    int to = Ops.FirstBit(capture);

                    //Flip the bit off
                    capture ^= Ops.Pow2[to];

                    //promotions
                    int captured = pieces[to];

                    // A capture onto the last rank yields four promotion moves, each keeping the
                    // captured code and the capture score.
                    if ((Ops.Pow2[to] & SquareMasks.Rank8Mask) != 0)
                    {
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | (captured << 16) | ((int)MoveFlag.WKNIGHT_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | (captured << 16) | ((int)MoveFlag.WBISHOP_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | (captured << 16) | ((int)MoveFlag.WROOK_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | (captured << 16) | ((int)MoveFlag.WQUEEN_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                    else
                    {
                        // Non-promoting pawn capture.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.WPawn << 12) | (captured << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // White king captures come last.
            ulong kings = board.WKing;
            while (kings != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(kings);

                //Flip the bit off
                kings ^= Ops.Pow2[index];

                // King destinations minus own squares; attacks on them are not checked.
                ulong moveSet = (KingAttacksDatabase[index] & ~board.WOcc);
                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // The black king and empty squares are skipped.
                    if (captured != Ops.B_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.WKing << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }
        }
        else
        {
            // The black branch mirrors the white one with ~BOcc, the white king excluded as a
            // target, and pawns moving toward higher indices.
            ulong rooks = board.BRook;
            while (rooks != 0)
            {
                int index = Ops.FirstBit(rooks);
                rooks ^= Ops.Pow2[index];

                // Rook destinations minus black squares.
                ulong moveSet = (RookAttack(index, AllOcupancyBitboard) & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Only non-king white pieces are taken.
                    if (captured != Ops.W_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.BRook << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            ulong knights = board.BKnight;
            while (knights != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(knights);

                //Flip the bit off
                knights ^= Ops.Pow2[index];

                // Knight table lookup with black squares removed.
                ulong moveSet = (KnightAttacksDatabase[index] & ~board.BOcc);
                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Empty squares and the white king are skipped.
                    if (captured != Ops.W_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.BKnight << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            ulong bishops = board.BBishop;
            while (bishops != 0)
            {
                int index = Ops.FirstBit(bishops);
                bishops ^= Ops.Pow2[index];

                // Diagonal rays blocked by the full occupancy, black squares removed.
                ulong moveSet = (BishopAttack(index, AllOcupancyBitboard) & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Only squares holding a non-king white piece produce a move.
                    if (captured != Ops.W_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.BBishop << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            ulong queens = board.BQueen;
            while (queens != 0)
            {
                int index = Ops.FirstBit(queens);
                queens ^= Ops.Pow2[index];

                // Union of both slider lookups for the queen.
                ulong moveSet = ((BishopAttack(index, AllOcupancyBitboard) | RookAttack(index, AllOcupancyBitboard)) & ~board.BOcc);

                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // Same white-king and empty-square filter.
                    if (captured != Ops.W_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.BQueen << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // Black pawns: promotions onto the first rank, en passant and diagonal captures.
            ulong pawns = board.BPawn;
            while (pawns != 0)
            {
                int index = Ops.FirstBit(pawns);
                pawns ^= Ops.Pow2[index];

                ulong from_bit = Ops.Pow2[index];

                //Normal forward move
                ulong moveSet = ((from_bit) << 8);
                // The push square must be empty for a quiet promotion.
                moveSet &= ~AllOcupancyBitboard;

                if (moveSet != 0)
                {
                    // A pawn on 52 would push to 60; only a target in Rank1Mask continues.
                    int to = index + 8;

                    //promotions
                    if (((Ops.Pow2[to]) & SquareMasks.Rank1Mask) != 0)
                    {
                        // Four quiet black promotions, each scored 0.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12 | ((int)MoveFlag.BKNIGHT_PROMO)));
                        moves[MoveCount].score = 0;
                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BBISHOP_PROMO));
                        moves[MoveCount].score = 0;
                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BQUEEN_PROMO));
                        moves[MoveCount].score = 0;
                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BROOK_PROMO));
                        moves[MoveCount].score = 0;
                        MoveCount++;
                    }
                }

                //Capture
                ulong capture = ((((from_bit) << 7) & SquareMasks.FileHMask) | (((from_bit) << 9) & SquareMasks.FileAMask));

                // The en passant test again runs before capture is narrowed to white pieces.
                if (board.EnPassantSq != Squares.None)
                {
                    ulong enPassentCapture = Ops.Pow2[(int)board.EnPassantSq];
                    if ((capture & enPassentCapture) != 0)
                    {
                        int to = (int)board.EnPassantSq;
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((int)MoveFlag.BPAWN_EN_PASSENT));
                        // The victim is again the fixed W_PAWN_INDEX, with the black pawn's code
                        // as attacker.
                        moves[MoveCount].score = MvvLva.Table[Ops.W_PAWN_INDEX][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }

                // Remaining diagonals hold white pieces, the white king included.
                capture &= board.WOcc;
                while (capture != 0)
                {
                    //Get first bit and convert it to index
                    int to = Ops.FirstBit(capture);

                    //Flip the bit off
                    capture ^= Ops.Pow2[to];

                    //promotions
                    int captured = pieces[to];

                    // Captures onto the first rank expand into four promotion moves.
                    if ((Ops.Pow2[to] & SquareMasks.Rank1Mask) != 0)
                    {
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | (captured << 16) | ((int)MoveFlag.BKNIGHT_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | (captured << 16) | ((int)MoveFlag.BBISHOP_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | (captured << 16) | ((int)MoveFlag.BROOK_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;

                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | (captured << 16) | ((int)MoveFlag.BQUEEN_PROMO));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                    else
                    {
                        // Non-promoting black pawn capture.
                        moves[MoveCount].move = (index | to << 6 | ((int)Pieces.BPawn << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }

            // Black king captures close the list.
            ulong kings = board.BKing;
            while (kings != 0)
            {
                //Get first bit and convert it to index
                int index = Ops.FirstBit(kings);

                //Flip the bit off
                kings ^= Ops.Pow2[index];

                // King destinations minus black squares, with no check for attacks on them.
                ulong moveSet = (KingAttacksDatabase[index] & ~board.BOcc);
                while (moveSet != 0)
                {
                    int toIndex = Ops.PopFirstBit(ref moveSet);
                    int captured = pieces[toIndex];

                    // The white king and empty squares are skipped.
                    if (captured != Ops.W_KING_INDEX && captured != 0)
                    {
                        moves[MoveCount].move = (index | (toIndex << 6) | ((int)Pieces.BKing << 12) | ((captured) << 16));
                        moves[MoveCount].score = MvvLva.Table[captured][pieces[index]] + 1000000;

                        MoveCount++;
                    }
                }
            }
        }
        // Count written by this call; the caller adds it to StartAt to find the new end.
        return MoveCount - StartAt;
    }
}
