/*
 * Tests for the title scene, driven through World's Start, Input, Wait and Find, with results read
 * back from the scene name and the scene's objects. xUnit builds a new instance for each test, so
 * each test begins from a Windows-player Start. Some tests call Start again partway through to
 * begin from a fresh state or a different platform. The private helpers turn scene state into
 * strings, booleans and a nullable dialog type so that the assertions can compare them directly.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.System;
using Example;
using static Example.World;

namespace Tests
{
    public class TopSceneTests
    {
        public TopSceneTests() => Start(RuntimePlatform.WindowsPlayer);

        /// <summary>
        /// The order of this list matters, because Cursor returns the first cell whose cursor
        /// object is active.
        /// </summary>
        private static string[] Cells => new[] { "ArtWork", "Soundtrack", "Language", "Credit", "Quit" };

        /// <summary>
        /// Returns null when no cursor object is active.
        /// </summary>
        private static string Cursor => System.Array.Find(Cells, cell => Find(cell + "Cursor").activeSelf);

        private static bool Shown(string name) => Find(name).activeInHierarchy;

        /// <summary>
        /// Returns null instead of throwing when the image has no sprite.
        /// </summary>
        private static string SpriteOf(string name) => Find(name).GetComponent<Image>().sprite?.name;

        /// <summary>
        /// Null means no common dialog is open.
        /// </summary>
        private static CommonDialogType? Dialog => SingletonMonoBehaviour<CommonDialogManager>.Instance.OpenDialogType;

        [Fact]
        public void OpeningTheTitleShowsTheButtonsForThePlatformWithTheCursorOnArtWork()
        {
            Assert.Equal("Top", SceneName);
            Assert.Equal("ArtWork", Cursor);
            // Exactly one cursor object is active, and it is the one for ArtWork.
            Assert.All(Cells, cell => Assert.Equal(cell == "ArtWork", Find(cell + "Cursor").activeSelf));
            Assert.False(Shown("BackToTopButton"));
            Assert.False(Shown("PaginationMouseUI"));
            Wait(0.25f);
            Assert.True(GuideAlpha > 0);
            Assert.True(Shown("Quit"));
            Assert.True(Shown("ScreenMode"));
            Assert.Equal("FullScreenModeButton", SpriteOf("ScreenMode"));

            // On XboxOne, Quit and ScreenMode are hidden, so moving up from ArtWork lands on
            // Credit instead of Quit.
            Start(RuntimePlatform.XboxOne);
            Assert.False(Shown("Quit"));
            Assert.False(Shown("ScreenMode"));
            Input("Ui 0 1");
            Assert.Equal("Credit", Cursor);
        }

        [Fact]
        public void UiMovesTheCursorWrappingRoundButAHeldDirectionStopsAtEitherEnd()
        {
            // Up moves backward through Cells and wraps, so ArtWork goes to Quit.
            Input("Ui 0 1");
            Assert.Equal("Quit", Cursor);
            Input("Ui 0 -1");
            Assert.Equal("ArtWork", Cursor);
            // Holding down from ArtWork for 0.45 steps through Soundtrack to Language. Holding for
            // 0.75 then reaches Quit and stops there instead of wrapping.
            Input("hold Ui 0 -1 0.45");
            Assert.Equal("Language", Cursor);
            Input("hold Ui 0 -1 0.75");
            Assert.Equal("Quit", Cursor);
            Input("hold Ui 0 1 0.75");
            Assert.Equal("ArtWork", Cursor);
        }

        [Fact]
        public void HoveringAButtonSelectsIt()
        {
            Input("hover Credit");
            Assert.Equal("Credit", Cursor);
        }

        [Fact]
        public void PressingASceneButtonLoadsItsSceneAfterTheTitleInputIsInactive()
        {
            Input("Title");
            Assert.Equal("ArtWork", SceneName);
            // Once ArtWork is loaded, further Ui and Title input leaves the scene unchanged.
            Input("Ui 0 -1");
            Input("Title");
            Assert.Equal("ArtWork", SceneName);

            Start(RuntimePlatform.WindowsPlayer);
            Input("click Soundtrack");
            Assert.Equal("Soundtrack", SceneName);

            Start(RuntimePlatform.WindowsPlayer);
            Input("hover Credit");
            Input("Title");
            Assert.Equal("Credit", SceneName);
        }

        [Fact]
        public void LanguageShowsTheLanguageViewAndChoosingOneLocalizesTheImages()
        {
            Input("click Language");
            Assert.True(Shown("LanguageView"));
            Input("click Japanese");
            Assert.False(Shown("LanguageView"));
            Assert.Equal("UI_ja", SpriteOf("UIImage"));
            Assert.Equal("Title_ja", SpriteOf("TitleImage"));
        }

        [Fact]
        public void QuitAsksFirstThenQuitsOrStays()
        {
            Input("hover Quit");
            Input("Title");
            // Confirming Quit opens a confirmation dialog instead of quitting right away.
            Assert.Equal(CommonDialogType.ConfirmQuitApplication, Dialog);
            Input("click DialogNo");
            Assert.Null(Dialog);
            Assert.False(Application.isQuitRequested);
            Assert.Equal("Top", SceneName);

            Input("click Quit");
            Input("click DialogYes");
            Assert.Null(Dialog);
            Assert.True(Application.isQuitRequested);
        }

        [Fact]
        public void ScreenModeSwitchesBackAndForthAndTheButtonSpriteFollows()
        {
            // The first toggle goes from FullScreenWindow to MaximizedWindow, and the second
            // toggle goes back.
            Input("ScreenMode");
            Assert.Equal(FullScreenMode.MaximizedWindow, Screen.fullScreenMode);
            Assert.Equal("WindowModeButton", SpriteOf("ScreenMode"));
            Input("click ScreenMode");
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            Assert.Equal("FullScreenModeButton", SpriteOf("ScreenMode"));
        }
    }
}
