/*
 * Plays the menus through the host's text commands, checking the screen text, static game state
 * and PlayerPrefs after each step. Game.Start gives every test a fresh program. Game.Run enters
 * commands such as button handlers, key presses, waits and second-user actions, and returns the
 * last screen. The "wait" steps give timed panel changes time to finish before the screen is read.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void Single_player_button_opens_the_setup()
        {
            Assert.StartsWith("scene _Menu", Game.Start());
            Assert.StartsWith("scene _1Player", Game.Run("GameController OnBtnSinglePlayerPressed"));
            // The difficulty reads the same on a device that writes 0,2 for 0.2.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Contains("SThumb lv3", Game.Run("GameController OnBtnAddDifficultyPressed", "GameController OnBtnAddDifficultyPressed"));
            Assert.Equal(3, Constants.deepForAI);
            // EngineLoop.Errors stays empty only when nothing failed while those commands ran.
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void First_start_gives_coins_and_a_name_once()
        {
            Game.Start();
            string name = PlayerPrefs.GetString("UserName");
            Assert.Matches("^Guest#[0-9a-f]{4}$", name);
            Assert.Equal(5000, PlayerPrefs.GetInt("PlayerBank"));
            PlayerPrefs.SetInt("PlayerBank", 42);
            // The next start of the program reads them back from the file.
            EngineLoop.Reset();
            Host.Start();
            Assert.Equal(42, PlayerPrefs.GetInt("PlayerBank"));
            Assert.Equal(name, PlayerPrefs.GetString("UserName"));
        }

        [Fact]
        public void Back_key_pauses_closes_leaves_and_asks_to_quit()
        {
            Game.Start();
            Assert.Contains("panels: QuitPanel", Game.Run("key Escape", "wait 0.3"));
            Assert.DoesNotContain("QuitPanel", Game.Run("key Escape", "wait 0.3"));
            Game.Run("GameController OnBtnShopPressed", "key Escape", "wait 0.3");
            Assert.Equal(GameStage.GStage.GamePlay, GameStage.gStage);
            // In a two-player game the back key goes straight to _Menu with no pause panel.
            Assert.StartsWith("scene _Menu", Game.Run("GameController OnBtnTwoPlayersPressed", "key Escape"));
            string game = Game.Run("GameController OnBtnSinglePlayerPressed", "GameController OnBtnSinglePlayerPlayPressed", "wait 1.2");
            // The banner and interstitial appear only after the 1.2-second wait.
            Assert.Contains("shown: banner, interstitial", game);
            Assert.Contains("panels: PausePanel", Game.Run("key Escape", "wait 0.3"));
            Assert.True(Constants.isPause);
            Assert.DoesNotContain("PausePanel", Game.Run("key Escape", "wait 0.3"));
            Assert.False(Constants.isPause);
            // In the online lobby's wait the key leaves the room and reloads the lobby.
            Assert.DoesNotContain("banner", Game.Run("GameController OnBtnMainMenuPressed", "GameController OnBtnOnlinePressed",
                "GameController OnBtnOnlinePlayPressed", "wait 0.3"));
            Assert.Equal(GameStage.GStage.GameWaitUser, GameStage.gStage);
            // Pressing the back key while waiting removes the WarpClient object.
            Game.Run("key Escape");
            Assert.Null(GameObject.Find("WarpClient"));
            Game.Run("SecondUser Join 200", "wait 0.7");
            // A second user joining after the room was left sets the stage to GamePlay but does
            // not start the game, and the network component stays disabled.
            Assert.Equal(GameStage.GStage.GamePlay, GameStage.gStage);
            Assert.False(GameStage.isStarted);
            Assert.False(GameObject.Find("Appward").GetComponent<appwarp>().enabled);
        }

        [Fact]
        public void Shop_leaves_only_its_buttons_and_close_touchable()
        {
            Game.Start();
            Assert.Contains("panels: ShopPanel", Game.Run("GameController OnBtnShopPressed", "wait 0.3"));
            // Only enabled colliders are collected, sorted by name, so the list must hold exactly
            // the six buy buttons and the close button.
            string[] on = Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled).Select(b => b.name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "BtnBuyPack1", "BtnBuyPack2", "BtnBuyPack3", "BtnBuyPack4", "BtnBuyPack5", "BtnBuyPack6", "BtnClose" }, on);
            Assert.DoesNotContain("ShopPanel", Game.Run("GameController OnBtnShopClosePressed", "wait 0.3"));
            // After the shop closes, every collider in the scene is enabled again.
            Assert.All(Object.FindObjectsOfType<BoxCollider>(), b => Assert.True(b.enabled));
        }
    }
}
