/*
 * Plays against the computer through menu commands and board taps. It checks replies, captured
 * pieces on the side tables, undo, game-end panels with their stored counters and bank, castling,
 * promotion, en passant and rejected taps. Play is the shared entry: it switches side first when
 * the player is to be black, sets GameStage.StartingFen, and only then presses play, so the
 * position applies to the game that starts. Some tests end by asserting that EngineLoop.Errors is
 * empty, so an error logged during the moves fails them.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SinglePlayerTests
    {
        /// <summary>
        /// From the menu into a game against the computer on the given position.
        /// </summary>
        static string Play(string fen, bool white = true)
        {
            Game.Start();
            Game.Run("GameController OnBtnSinglePlayerPressed");
            // Pressed once to play black; skipped when white is wanted.
            if (!white)
            {
                Game.Run("GameController OnBtnPlayAsPressed");
            }
            GameStage.StartingFen = fen;
            // The wait lets the board build and, when the computer is white, lets it make its
            // first move.
            return Game.Run("GameController OnBtnSinglePlayerPlayPressed", "wait 1.2");
        }

        [Fact]
        public void Short_game_with_captures_on_both_sides_then_undo()
        {
            Play(FEN.Default);
            // 1. e4 Na6 2. Bxa6 bxa6: the computer answers each move.
            Assert.Contains("  6 n . . . . . . .", Game.Run("tap 52", "tap 36", "wait 0.3"));
            // 61 to 16 is f1 to a6, the bishop taking the knight; the computer recaptures with the
            // b-pawn.
            string screen = Game.Run("tap 61", "tap 16", "wait 0.3");
            Assert.Contains("  6 p . . . . . . .\n", screen);
            // f1 is empty because the bishop left it and was taken.
            Assert.Contains("  1 R N B Q K . N R\n", screen);
            // Table 1 holds the knight white took, table 2 the bishop black took.
            Assert.Contains("table 1: n\ntable 2: B\n", screen);
            // Undo takes back the computer's reply and the player's move, and their captures.
            screen = Game.Run("ChessMap3D Undo", "wait 0.5");
            Assert.Contains("  6 n . . . . . . .\n", screen);
            Assert.Contains("  1 R N B Q K B N R\n", screen);
            Assert.Contains("table 1: \ntable 2: \n", screen);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Each row gives a position, the single move from and to, the expected panel, the
        /// PlayerPrefs counter that goes to 1, and the bank afterwards. In the second row, h1-g1
        /// lets black answer with the back-rank mate Rb1.
        /// </summary>
        [Theory]
        [InlineData("6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1", 56, 0, "WinPanel", "WinC", 5015)]
        [InlineData("1r4k1/8/8/8/8/8/5PPP/7K w - - 0 1", 63, 62, "LosePanel", "LoseC", 5002)]
        [InlineData("k7/8/8/1Q6/8/8/8/7K w - - 0 1", 25, 17, "StalePanel", "DrawC", 5000)]
        public void Game_end_shows_its_panel_and_is_counted(string fen, int from, int to, string panel, string counter, int bank)
        {
            Play(fen);
            string screen = Game.Run("tap " + from, "tap " + to, "wait 0.5");
            Assert.Contains("panels: " + panel + "\n", screen);
            Assert.Equal(GameStage.GStage.GameOver, GameStage.gStage);
            Assert.Equal(1, PlayerPrefs.GetInt(counter));
            Assert.Equal(bank, PlayerPrefs.GetInt("PlayerBank"));
        }

        /// <summary>
        /// 62 is g1 with the rook landing on f1; 58 is c1 with the rook landing on d1.
        /// </summary>
        [Theory]
        [InlineData(62, "  1 R . . . . R K .\n")]
        [InlineData(58, "  1 . . K R . . . .\n")]
        public void Castling_slides_the_rook_that_castled(int to, string firstRank)
        {
            // For the queen's side the h-rook has left its corner, so both corners are empty.
            Play(to == 62 ? "4k3/8/8/8/8/8/8/R3K2R w K - 0 1" : "4k3/8/8/8/8/8/7R/R3K3 w Q - 0 1");
            Assert.Contains(firstRank, Game.Run("tap 60", "tap " + to));
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void Computer_playing_white_opens_and_its_promotion_gets_a_queen()
        {
            // With the player as black, the computer opens with a7-a8.
            Play("8/P6k/8/8/8/8/8/K7 w - - 0 1", false);
            // The computer's promotion becomes a queen with no panel.
            Assert.Contains("  8 Q . . . . . . .\n", Game.Run("wait 0.5"));
            // Undo before the player's first move: the computer opens again.
            Assert.Contains("  8 Q . . . . . . .\n", Game.Run("ChessMap3D Undo", "wait 1"));
        }

        [Fact]
        public void Computer_en_passant_takes_the_pawn_model_and_undo_gives_it_back()
        {
            // After g2-g4, f4xg3 en passant is black's only move.
            Play("k7/2K5/1P6/8/5p2/5P2/6P1/8 w - - 0 1");
            // 54 to 38 is g2-g4.
            string screen = Game.Run("tap 54", "tap 38", "wait 0.5");
            // g4 is empty, the black pawn stands on g3, and the white pawn goes to table 2.
            Assert.Contains("  4 . . . . . . . .\n  3 . . . . . P p .\n", screen);
            Assert.Contains("table 2: P\n", screen);
            screen = Game.Run("ChessMap3D Undo", "wait 0.5");
            // Undo puts the black pawn back on f4 and the white pawn on g2.
            Assert.Contains("  4 . . . . . p . .\n  3 . . . . . P . .\n  2 . . . . . . P .\n", screen);
            Assert.Contains("table 1: \ntable 2: \n", screen);
        }

        [Fact]
        public void Promotion_waits_for_the_panel_and_makes_the_chosen_piece()
        {
            Play("k7/4P3/8/8/8/8/8/4K3 w - - 0 1");
            // 12 to 4 is e7-e8; the pawn stays a pawn while the panel waits.
            string screen = Game.Run("tap 12", "tap 4", "wait 0.3");
            Assert.Contains("  8 k . . . P . . .\n", screen);
            Assert.Contains("panels: PromoPanel", screen);
            Assert.Equal(GameStage.GStage.GamePromo, GameStage.gStage);
            screen = Game.Run("GameController OnBtnPromoKnightPressed", "wait 0.5");
            Assert.Contains("N . . .\n", screen);
            Assert.DoesNotContain("PromoPanel", screen);
        }

        [Fact]
        public void Taps_that_cannot_move_leave_the_board_as_it_was()
        {
            string start = Game.Board(Play(FEN.Default));
            // The other side's piece, an illegal target, the same square twice, and a tap while paused.
            Assert.Equal(start, Game.Board(Game.Run("tap 12", "tap 28")));
            Assert.Equal(start, Game.Board(Game.Run("tap 52", "tap 20")));
            // The illegal target leaves no selection pending.
            Assert.False(Constants.isPreparingToMove);
            Assert.Equal(start, Game.Board(Game.Run("tap 52", "tap 52")));
            Game.Run("GameController OnBtnPausePressed");
            // Taps during pause are ignored.
            Assert.DoesNotContain("  4 . . . . P", Game.Run("tap 52", "tap 36"));
            Assert.Contains("  4 . . . . P", Game.Run("GameController OnBtnResumePressed", "tap 52", "tap 36"));
        }
    }
}
