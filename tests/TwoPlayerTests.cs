using System.Globalization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TwoPlayerTests
    {
        static string Play()
        {
            Game.Start();
            return Game.Run("GameController OnBtnTwoPlayersPressed", "LbNameP1 text Alice", "LbNameP2 text Bob",
                "GameController OnBtnTwoPlayerNextPressed", "wait 1.2");
        }

        [Fact]
        public void Two_named_players_capture_promote_undo_and_mate()
        {
            Assert.Contains("labels: LbPlayer1 \"Alice\", LbPlayer2 \"Bob\"", Play());
            // 1. a4 h5 2. a5 h4 3. a6 bxa6 4. Rxa6 h3 5. Nc3 hxg2 6. Nb1 gxh1=Q
            string screen = Game.Run("tap 48", "tap 32", "tap 15", "tap 31", "tap 32", "tap 24", "tap 31", "tap 39",
                "tap 24", "tap 16", "tap 9", "tap 16", "tap 56", "tap 16", "tap 39", "tap 47",
                "tap 57", "tap 42", "tap 47", "tap 54", "tap 42", "tap 57", "tap 54", "tap 63", "wait 0.3");
            Assert.Contains("panels: PromoPanel", screen);
            screen = Game.Run("GameController OnBtnPromoQueenPressed", "wait 0.3");
            Assert.Contains("  1 . N B Q K B N q\n", screen);
            Assert.Contains("table 1: p\ntable 2: P P R\n", screen);
            // Undo takes back one move at a time.
            screen = Game.Run("ChessMap3D Undo", "wait 0.3");
            Assert.Contains("  2 . P P P P P p P\n  1 . N B Q K B N R\n", screen);
            Assert.Contains("table 1: p\ntable 2: P P\n", screen);
            // Black to move again: its capture goes to black's table.
            screen = Game.Run("tap 54", "tap 63", "GameController OnBtnPromoQueenPressed", "wait 0.3");
            Assert.Contains("table 1: p\ntable 2: P P R\n", screen);
            // A new game: 1. f3 e5 2. g4 Qh4# and player 2 wins.
            Game.Run("GameController OnBtnReplayPressed", "wait 0.3");
            screen = Game.Run("tap 53", "tap 45", "tap 12", "tap 28", "tap 54", "tap 38", "tap 3", "tap 39", "wait 0.5");
            Assert.Contains("panels: WinPanel2\n", screen);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void Running_out_of_time_gives_the_other_player_the_win()
        {
            Game.Start();
            // The slider's 20 s hold on a device that writes 0,3 for 0.3.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Game.Run("GameController OnBtnTwoPlayersPressed", "GameController OnBtnTwoPlayerNextPressed", "wait 1.2");
            Assert.Contains("LbTimer \"11\"", Game.Run("wait 9.5"));
            string screen = Game.Run("tap 52", "tap 36", "wait 19.5");
            Assert.DoesNotContain("WinPanel", screen);
            Assert.Contains("panels: WinPanel1\n", Game.Run("wait 1"));
            // The game is over: no more moves.
            Assert.Contains("  7 p p p p p p p p\n", Game.Run("tap 12", "tap 28"));
            // New Game: the setup's slider still stands at 20 s, and the new game gives 20 s.
            Assert.Contains("SThumb \"20\"", Game.Run("GameController OnBtnNewGamePressed", "wait 0.3"));
            Assert.Contains("LbTimer \"20\"", Game.Run("GameController OnBtnTwoPlayerNextPressed", "wait 1.2"));
        }
    }
}
