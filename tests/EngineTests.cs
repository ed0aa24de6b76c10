/*
 * Checks the chess engine on its own, without driving it through the host. The board side is
 * covered by FEN round trips and by perft counts, which make and take back every move. The search
 * side is covered by mates, a losing capture, a time limit, undo and redo, and castling rules.
 * Each engine test first builds its engine with NewEngine, which resets the game's static state
 * before setting search depth and mode. ComputerMove then asks for a move and runs one engine
 * frame, so the result reaches the Probe.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EngineTests
    {
        /// <summary>
        /// The trailing space after the dash is the exact form FenFromBoard writes, so the string
        /// can be compared with its output.
        /// </summary>
        private const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - ";

        // Records the calls ChessMap3D relies on.
        private class Probe : Engine
        {
            /// <summary>
            /// From and To start at -1, which matches no square, so a test can tell that
            /// OnComputerPlayed never fired.
            /// </summary>
            public int Turns, From = -1, To = -1;
            public override void OnTurnSwitched() { Turns++; }
            public override void OnComputerPlayed(int from, int to) { From = from; To = to; }
        }

        private static Probe NewEngine(string fen, int depth)
        {
            // Game.Reset must come first, because it puts every static field back to its load-time
            // value and would undo the settings below.
            Game.Reset();
            Constants.deepForAI = depth;
            Constants.isPlayAsWhite = true;
            GameStage.gMode = GameStage.GMode.SinglePlayer;
            Probe engine = new GameObject("E").AddComponent<Probe>();
            engine.InitChess(fen);
            return engine;
        }

        private static void ComputerMove(Engine engine)
        {
            // The move is only delivered to the Probe after the engine loop runs a frame, so the
            // asserts that follow need the Frame call.
            engine.ComputerPlay(30);
            EngineLoop.Frame();
        }

        private static long Perft(Board board, int depth)
        {
            // The buffer has 320 slots, and GenerateMoves fills it and returns how many moves it
            // wrote.
            SMove[] moves = new SMove[320];
            int count = MoveGen.GenerateMoves(board, moves);
            long nodes = 0;
            for (int i = 0; i < count; i++)
            {
                // A false MakeMove is skipped with no TakeMove, so the count relies on a refused
                // move leaving the board as it was; the FEN check after the counts tests this.
                if (!board.MakeMove(moves[i].move))
                    continue;
                // At depth 1 each legal move counts as one leaf; deeper, the subtree's count is
                // added. For example, the first position gives 48 at depth 1.
                nodes += depth == 1 ? 1 : Perft(board, depth - 1);
                board.TakeMove();
            }
            return nodes;
        }

        [Theory]
        [InlineData("r3k2r/p1ppqpb1/bn2pnp1/3PN3/1p2P3/2N2Q1p/PPPBBPPP/R3K2R w KQkq -", 48, 2039, 97862)]
        [InlineData("r3k2r/Pppp1ppp/1b3nbN/nP6/BBP1P3/q4N2/Pp1P2PP/R2Q1RK1 w kq -", 6, 264, 9467)]
        [InlineData("rnbq1k1r/pp1Pbppp/2p5/8/2B5/8/PPP1NnPP/RNBQK2R w KQ -", 44, 1486, 62379)]
        public void Perft_counts_legal_moves_and_takes_them_back(string fen, long d1, long d2, long d3)
        {
            Board board = new Board();
            board.BoardFromFen(fen);
            string before = board.FenFromBoard();
            // All three counts run on the same board object, so each one has to leave the position
            // unchanged for the next.
            Assert.Equal(new[] { d1, d2, d3 }, new[] { Perft(board, 1), Perft(board, 2), Perft(board, 3) });
            Assert.Equal(before, board.FenFromBoard());
        }

        [Fact]
        public void Fen_comes_out_as_it_went_in()
        {
            // The expected text ends in "- " when there is no en passant square and in "e3" with
            // no space when there is one, so the round trip fixes that spacing.
            foreach (string fen in new[] { Start, "r3k2r/8/8/8/3pP3/8/8/R3K2R b Kq e3", "k7/8/2K5/8/8/8/8/1R6 w - - " })
            {
                Board board = new Board();
                board.BoardFromFen(fen);
                Assert.Equal(fen, board.FenFromBoard());
            }
        }

        [Fact]
        public void Mate_in_one_is_found_at_depth_one()
        {
            // Rxb8 wins a knight; Ra1 mates and is generated last.
            Probe engine = NewEngine("rN4k1/8/8/8/8/8/5PPP/6K1 b - - 0 1", 1);
            ComputerMove(engine);
            Assert.Equal((int)Squares.a8, engine.From);
            Assert.Equal((int)Squares.a1, engine.To);
            // One call to OnTurnSwitched shows that the computer's move handed the turn over
            // exactly once.
            Assert.Equal(1, engine.Turns);
            Assert.True(engine.IsCheckMate());
        }

        [Fact]
        public void Mate_in_two_is_found_at_depth_three()
        {
            // 1.Kc7 Ka7 2.Ra1#, with no mate in one.
            Probe engine = NewEngine("k7/8/2K5/8/8/8/8/1R6 w - - 0 1", 3);
            // Each call plays for the side to move, so three calls make white's move, black's
            // reply and white's mate.
            for (int i = 0; i < 3; i++)
                ComputerMove(engine);
            Assert.True(engine.IsCheckMate());
        }

        [Fact]
        public void Capture_search_sees_the_recapture()
        {
            // Qxd5 wins a pawn at depth 1 but loses the queen to cxd5.
            Probe engine = NewEngine("4k3/8/2p5/3p4/8/8/8/3QK3 w - - 0 1", 1);
            ComputerMove(engine);
            Assert.NotEqual((int)Squares.d5, engine.To);
        }

        [Fact]
        public void Time_budget_ends_a_deep_search()
        {
            // Depth 11 on this crowded position could not finish within the budget.
            Probe engine = NewEngine("r3k2r/p1ppqpb1/bn2pnp1/3PN3/1p2P3/2N2Q1p/PPPBBPPP/R3K2R w KQkq -", 11);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            engine.ComputerPlay(1);
            EngineLoop.Frame();
            Assert.Equal(1, engine.Turns);
            // The search has to use most of the one-second budget and still stop well before three
            // seconds.
            Assert.InRange(clock.ElapsedMilliseconds, 900, 3000);
        }

        [Fact]
        public void Undo_then_redo_gives_back_the_same_position()
        {
            Probe engine = NewEngine(Start, 1);
            Assert.True(engine.TryToMove((int)Squares.e2, (int)Squares.e4));
            Assert.True(engine.TryToMove((int)Squares.d7, (int)Squares.d5));
            Assert.True(engine.TryToMove((int)Squares.e4, (int)Squares.d5));
            string after = engine.GetFen();
            for (int i = 0; i < 3; i++)
                engine.UndoMove();
            Assert.Equal(Start, engine.GetFen());
            // Redo runs once more than the three undos, so a redo past the last recorded move must
            // leave the final position in place.
            for (int i = 0; i < 4; i++)
                engine.RedoMove();
            Assert.Equal(after, engine.GetFen());
        }

        [Fact]
        public void Castling_through_an_attacked_square_is_refused()
        {
            // The rook on f3 attacks f1, which the king would cross to reach g1, while the squares
            // toward c1 are not attacked.
            Probe engine = NewEngine("4k3/8/8/8/8/5r2/8/R3K2R w KQ - 0 1", 1);
            Constants.isPlayer1Castle = false;
            Assert.False(engine.TryToMove((int)Squares.e1, (int)Squares.g1));
            Assert.True(engine.TryToMove((int)Squares.e1, (int)Squares.c1));
            Assert.Equal(Piece.WHITE_ROOK, engine.GetPieceAt(Squares.d1));
            Assert.True(Constants.isPlayer1Castle);
            // TryToMove does not call OnTurnSwitched, so a player's move leaves Turns at zero.
            Assert.Equal(0, engine.Turns);
        }
    }
}
