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
            Assert.Empty(UnityEngine.EngineLoop.Errors);
        }
    }
}
