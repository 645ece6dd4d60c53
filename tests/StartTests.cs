/*
 * Starts a new save and checks that the scene goes from the loading screen to the main menu within
 * three seconds, with the main and currency menus open, the black canvas hidden and six batteries
 * shown.
 */
using GameFramework;
using Host;
using Xunit;
using static Tests.TestWorld;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheSceneGoesFromLoadingToTheMainMenu()
        {
            NewSave();
            Assert.Equal(MenuManager.Screens.Loading, MenuManager.Instance.GetCurrentScreen());
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Main, MenuManager.Instance.GetCurrentScreen());
            Assert.True(IsOpen("MainMenu"));
            Assert.True(IsOpen("CurrencyMenu"));
            Assert.False(GameHost.FindPath("MenuManager/blackCanvas").activeSelf);
            Assert.Equal("6", Text("MenuManager/CurrencyMenu/BatteryText"));
            AssertNoErrors();
        }
    }
}
