/*
 * Drives the soundtrack list in a new play per test through Example.World's scripted input and
 * checks the lines the scene writes to SoundtrackLog. The tests cover the cursor placement on
 * opening, one action per input, vertical selection against horizontal volume, held-direction
 * repeats, skipping only while the list can scroll, and export only on a PC platform.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Seldalia.AppCommon.System;
using Seldalia.FS04Common.RuntimeData;
using static Example.World;

namespace Tests
{
    public class SoundtrackListTests
    {
        public SoundtrackListTests() => Start(RuntimePlatform.WindowsPlayer);

        /// <summary>
        /// The index is set before the scene opens so the list starts on that entry; the log is
        /// then cleared so lines written on opening never reach the assertions.
        /// </summary>
        private static void OpenSoundtrackList(int selectedIndex = 0)
        {
            Singleton<FS04RuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex = selectedIndex;
            Input("click Soundtrack");
            SoundtrackLog.Clear();
        }

        private static int Selected => Singleton<FS04RuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex;

        private static RectTransform CursorRect => Find("SoundtrackListCursor").GetComponent<Image>().rectTransform;

        /// <summary>
        /// Runs each script line, then returns and clears the log, so every assertion sees only
        /// what its own lines produced.
        /// </summary>
        private static string[] Said(params string[] lines)
        {
            foreach (var line in lines) Input(line);
            var said = SoundtrackLog.ToArray();
            SoundtrackLog.Clear();
            return said;
        }

        [Fact]
        public void InitPutsTheCursorOverTheCurrentEntry()
        {
            // Index 2 is zero-based and selects Track3, whose anchors, position and size the
            // cursor must copy.
            Singleton<FS04RuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex = 2;
            Input("click Soundtrack");

            var entry = (RectTransform)Find("Track3").transform;
            Assert.Equal(entry.anchorMin, CursorRect.anchorMin);
            Assert.Equal(entry.anchorMax, CursorRect.anchorMax);
            Assert.Equal(entry.anchoredPosition, CursorRect.anchoredPosition);
            Assert.Equal(entry.sizeDelta, CursorRect.sizeDelta);
            Assert.True(Find("SoundtrackListCursor").activeSelf);
            Assert.Equal(new[] { "playing cursor: none", "selected image on Track3" }, SoundtrackLog);
        }

        [Fact]
        public void EachInputRunsItsAction()
        {
            OpenSoundtrackList();
            Assert.Equal(new[] { "play Track1" }, Said("Submit"));
            Assert.Equal(new[] { "cue Track1", "playing cursor on Track1", "selected image on Track1" }, Said("Previous"));
            Assert.Equal(new[] { "play next Track2" }, Said("Next"));
            Assert.Equal(new[] { "mute" }, Said("Mute"));
            Assert.Equal(new[] { "list hidden" }, Said("KeyGuide"));
            Assert.Equal(new[] { "play info shown" }, Said("MouseUpdate"));
            Assert.Equal(new[] { "scroll 120" }, Said("ScrollWheel 0 120"));
            Assert.Equal(new[] { "play info shown" }, Said("Any", "wait 0.25"));
            Assert.True(GuideAlpha > 0);
            Input("Cancel");
            Assert.Equal("Top", SceneName);
            // After Cancel reaches Top, Submit logs nothing, so the list's actions no longer
            // receive input.
            Assert.Empty(Said("Submit"));
        }

        [Fact]
        public void NavigateSelectsVerticallyAndChangesTheVolumeHorizontally()
        {
            OpenSoundtrackList();
            // A negative y moves down, from Track1 to Track2.
            Assert.Equal(new[] { "select Track2", "playing cursor: none", "selected image on Track2", "play info shown" }, Said("Navigate 0 -1"));
            Assert.Equal(((RectTransform)Find("Track2").transform).anchoredPosition, CursorRect.anchoredPosition);
            Said("Navigate 0 1");
            Assert.Equal(0, Selected);
            Assert.Equal(new[] { "volume 6", "play info shown" }, Said("Navigate 1 0"));
            Assert.Equal(new[] { "volume 5", "play info shown" }, Said("Navigate -1 0"));
        }

        [Fact]
        public void AHeldDirectionRepeatsUpToEitherEndOfTheListButTheVolumeKeepsRepeating()
        {
            OpenSoundtrackList();
            // ABaseUserInputViewer repeats after 0.4 s and then every 0.1 s, so a 2 s hold gives
            // more repeats than there are entries; the selection stops at index 5 after five
            // moves, and a held right push ends the volume at 10.
            Input("hold Navigate 0 -1 2");
            Assert.Equal(5, Selected);
            Assert.Equal(5, SoundtrackLog.Count(line => line.StartsWith("select ")));
            Input("hold Navigate 1 0 1");
            Assert.Equal(5, Selected);
            Assert.Equal("volume 10", SoundtrackLog.Last(line => line.StartsWith("volume")));
            Input("hold Navigate 0 1 2");
            Assert.Equal(0, Selected);
        }

        [Fact]
        public void SkipActsOnlyWhileTheListCanScroll()
        {
            OpenSoundtrackList();
            Assert.Equal(new[] { "skip to previous page" }, Said("SkipPrevious"));
            Assert.Equal(new[] { "skip to next page" }, Said("SkipNext"));
            Said("KeyGuide");
            // With the list hidden by KeyGuide, neither skip logs anything.
            Assert.Empty(Said("SkipPrevious", "SkipNext"));
        }

        [Fact]
        public void ExportActsOnAPCAndNotOnAnXbox()
        {
            OpenSoundtrackList(1);
            Assert.Equal("export Track2 to " + Singleton<Seldalia.FS04Common.System.FS04CommonDataManager>.Instance.SoundtrackExportDirectoryName, Said("Export").Single());

            // Start begins a new play on XboxOne, where Export logs nothing.
            Start(RuntimePlatform.XboxOne);
            OpenSoundtrackList(1);
            Assert.Empty(Said("Export"));
        }
    }
}
