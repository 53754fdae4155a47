/*
 * Checks that booting a Windows play leaves the boot managers agreeing. The soundtrack export
 * folder name held privately by FS04DataManager must reach FS04CommonDataManager. AssetPathManager
 * must resolve the localized title and art sprites, with the art list refilled by SetArtSprite
 * after a language change.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.System;
using Seldalia.FS04.System;
using Seldalia.FS04Common.System;
using Example;

// The tests share the engine stand-in's static world: one at a time, each starting a new play.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void BootManagersHandOnTheExportFolderAndRegisterTheTitleAndArtworkData()
        {
            World.Start(RuntimePlatform.WindowsPlayer);

            // The folder name is a private instance field, so it is read by reflection; if the
            // field is renamed, GetField returns null and the test fails with a
            // NullReferenceException rather than an assertion.
            var folderName = typeof(FS04DataManager).GetField("soundtrackExportDirectoryPathName", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(SingletonMonoBehaviour<FS04DataManager>.Instance);
            Assert.Equal(folderName, Singleton<FS04CommonDataManager>.Instance.SoundtrackExportDirectoryName);

            var assetPathManager = Singleton<AssetPathManager>.Instance;
            Assert.Equal("Title_en", assetPathManager.GetLocalizedUISprite("Title").name);
            assetPathManager.SetArtSprite();
            Assert.Equal(new[] { "Art1_en", "Art2_en", "Art3_en" }, assetPathManager.ArtSprites.Select(sprite => sprite.name));

            // The art atlas is localized: its path holds the current language.
            Singleton<RuntimeDataManager>.Instance.CurrentLanguage = "ja";
            assetPathManager.SetArtSprite();
            Assert.Equal("Art1_ja", assetPathManager.ArtSprites[0].name);
        }
    }
}
