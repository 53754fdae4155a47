/*
 * Drives the ArtWork scene in a new Windows play per test through Example.World's scripted input:
 * opening it restores the saved page in the chosen language and the scene's guide fade times,
 * Navigate pages back and forth, Cancel asks before returning to Top, and leaving keeps the page
 * while paging stops. Page reads the name of the sprite shown on ArtImage.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.System;
using static Example.World;

namespace Tests
{
    public class ArtWorkSceneTests
    {
        public ArtWorkSceneTests() => Start(RuntimePlatform.WindowsPlayer);

        private static string Page => Find("ArtImage").GetComponent<Image>().sprite.name;

        [Fact]
        public void OpeningRestoresTheSavedPageInTheLanguageAndUsesTheSceneGuideFadeTimes()
        {
            // The saved page index is zero-based, so 2 opens the third art, which is Art3_ja once
            // Japanese is chosen.
            Singleton<RuntimeDataManager>.Instance.SelectedPageInArtWorkScene = 2;
            Input("click Language");
            Input("click Japanese");
            Input("click ArtWork");

            Assert.Equal("ArtWork", SceneName);
            Assert.Equal("Art3_ja", Page);
            Assert.Equal(new Color(0.1f, 0.1f, 0.1f), Find("PaginationBackground").GetComponent<Image>().color);
            Assert.True(Find("PaginationMouseUI").activeInHierarchy);
            // The scene fades the guide in over 1 s and out over 2 s, after 3 s shown.
            Wait(0.5f);
            // Traced through UserInputManager.Update from zero alpha: after 0.5 s the fade-in
            // gives 0.5 / 1 = 0.5; after 4.5 s the fade-out has run 4.5 − 1 − 3 = 0.5 s of 2, so
            // alpha is 1 − 0.5 / 2 = 0.75.
            Assert.Equal(0.5f, GuideAlpha, 2);
            Wait(4f);
            Assert.Equal(0.75f, GuideAlpha, 2);
        }

        [Fact]
        public void NavigateShowsThePreviousAndNextPage()
        {
            Input("Title");
            Input("Navigate 1 0");
            Assert.Equal("Art2_en", Page);
            Input("Navigate -1 0");
            Assert.Equal("Art1_en", Page);
        }

        [Fact]
        public void CancelAsksBeforeGoingBackToTheTitle()
        {
            Input("Title");
            Input("Cancel");
            Assert.Equal(CommonDialogType.ConfirmBackStep, SingletonMonoBehaviour<CommonDialogManager>.Instance.OpenDialogType);
            Input("click DialogNo");
            Assert.Equal("ArtWork", SceneName);

            Input("Cancel");
            Input("click DialogYes");
            Assert.Equal("Top", SceneName);
            Assert.True(Find("ArtWorkCursor").activeSelf);
        }

        [Fact]
        public void LeavingSavesThePageAndStopsPaging()
        {
            Input("Title");
            Input("Navigate 1 0");
            Input("Cancel");
            Input("click DialogYes");
            // Navigate sent after the return to Top leaves the page at 1, the value it had on
            // leaving.
            Input("Navigate 1 0");
            Assert.Equal(1, Singleton<RuntimeDataManager>.Instance.CurrntSelectedPage);

            Input("Title");
            Assert.Equal("Art2_en", Page);
        }
    }
}
