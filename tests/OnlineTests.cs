using UnityEngine;
using Xunit;

namespace Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// Play in the lobby, then the second user joins the room; the local user made it and has white.
        /// </summary>
        static string Play(string fen)
        {
            Game.Start();
            // The idle lobby hides the loading panel.
            Assert.DoesNotContain("LoadingPanel", Game.Run("GameController OnBtnOnlinePressed", "wait 0.3"));
            GameStage.StartingFen = fen;
            Game.Run("GameController OnBtnOnlinePlayPressed", "wait 0.3");
            Assert.Equal(GameStage.GStage.GameWaitUser, GameStage.gStage);
            return Game.Run("SecondUser Join 200", "wait 0.5");
        }

        [Fact]
        public void Moves_pass_both_ways_and_a_mate_settles_the_bet()
        {
            Assert.StartsWith("scene _GameT1_2_Online", Play("3r2k1/2P2ppp/8/8/8/7P/p4PPK/1R6 w - - 0 1"));
            Assert.True(GameStage.masterRoom && GameStage.isStarted);
            // The other user's move is taken on their turn only.
            Assert.Contains("  7 . . P . . p p p\n", Game.Run("SecondUser Move 15,23"));
            Assert.Contains("second user got: 47,39,0,0,0,0\n", Game.Run("tap 47", "tap 39"));
            // a2xb1=Q from the other user, then cxd8=Q mates.
            string screen = Game.Run("SecondUser Move 48,57,q", "wait 0.5");
            Assert.Contains("  1 . q . . . . . .\n", screen);
            Assert.Contains("table 1: \ntable 2: R\n", screen);
            Assert.Contains("panels: PromoPanel", Game.Run("tap 10", "tap 3", "wait 0.3"));
            Assert.Contains("second user got: 10,3,1,0,0,0\n", Game.Run("GameController OnBtnPromoQueenPressed"));
            screen = Game.Run("wait 0.5");
            Assert.Contains("  8 . . . Q . . k .\n", screen);
            Assert.Contains("table 1: r\ntable 2: R\n", screen);
            Assert.Contains("panels: WinPanel\n", screen);
            Assert.Equal(5000 + 200 + 15, PlayerPrefs.GetInt("PlayerBank"));
            Assert.False(GameStage.isStarted);
        }

        [Fact]
        public void A_user_leaving_a_started_game_ends_it()
        {
            Play(FEN.Default);
            Assert.Contains("panels: WinPanel\n", Game.Run("SecondUser Leave", "wait 0.3"));
            Assert.Equal(5215, PlayerPrefs.GetInt("PlayerBank"));
            Game.Run("GameController OnBtnMainMenuPressed");
            Assert.Equal(5215, PlayerPrefs.GetInt("PlayerBank"));
            // Leaving through the menu forfeits 90% of the bet, and the other user is told.
            Game.Run("GameController OnBtnOnlinePressed", "GameController OnBtnOnlinePlayPressed", "wait 0.3");
            Game.Run("SecondUser Join 200", "wait 0.5");
            Assert.Contains("second user got: Guest#", Game.Run("GameController OnBtnMainMenuPressed"));
            Assert.Equal(5215 - 180 + 2, PlayerPrefs.GetInt("PlayerBank"));
            Assert.Equal(1, PlayerPrefs.GetInt("LoseC"));
        }

        [Fact]
        public void A_first_move_sent_at_the_start_is_made_and_new_game_charges_once()
        {
            Game.Start();
            Game.Run("GameController OnBtnOnlinePressed", "SecondUser Join 200", "GameController OnBtnOnlinePlayPressed");
            Assert.Contains("  4 . . . . P . . .\n", Game.Run("SecondUser Move 52,36"));
            Assert.Empty(EngineLoop.Errors);
            Game.Run("key Escape", "GameController OnBtnNewGamePressed", "wait 0.3");
            Assert.Equal(5000 - 180 + 2, PlayerPrefs.GetInt("PlayerBank"));
            // The next game has the lobby's 20 s a move; leaving it charges once more, and the back key in the lobby nothing.
            Assert.Contains("LbTimer \"20\"", Game.Run("GameController OnBtnOnlinePlayPressed", "wait 0.3"));
            Game.Run("key Escape", "GameController OnBtnNewGamePressed", "wait 0.3", "key Escape");
            Assert.Equal(5000 - 2 * 178, PlayerPrefs.GetInt("PlayerBank"));
            Assert.Equal(2, PlayerPrefs.GetInt("LoseC"));
        }

        [Fact]
        public void Play_needs_a_network_route_and_the_bet_in_the_bank()
        {
            Game.Start();
            Game.Run("GameController OnBtnOnlinePressed");
            Application.internetReachability = NetworkReachability.NotReachable;
            Assert.Contains("message Internet Connection: No Internet Connection!!!", Game.Run("GameController OnBtnOnlinePlayPressed"));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.SetInt("PlayerBank", 150);
            Assert.Contains("ShopPanel", Game.Run("GameController OnBtnOnlinePlayPressed", "wait 0.5"));
            Assert.False(GameObject.Find("Appward").GetComponent<appwarp>().enabled);
            // The back key closes the shop; the next refused Play and the Shop button show it again.
            string screen = Game.Run("key Escape", "wait 0.3");
            Assert.StartsWith("scene _Online", screen);
            Assert.DoesNotContain("ShopPanel", screen);
            Assert.Contains("ShopPanel", Game.Run("GameController OnBtnOnlinePlayPressed", "wait 0.5"));
            Assert.DoesNotContain("ShopPanel", Game.Run("GameController OnBtnShopClosePressed", "wait 0.3"));
            Assert.Contains("ShopPanel", Game.Run("GameController OnBtnShopPressed", "wait 0.3"));
        }
    }
}
