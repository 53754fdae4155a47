// Replacement for the maker's Seldalia.AppCommon library (see System.cs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.System;

namespace Seldalia.AppCommon.AssetLoader
{
    /// <summary>
    /// Resources内のアセットの場所
    /// </summary>
    public class AssetDataModel
    {
        public string CommonPath { get; set; }
        public string Name { get; set; }

        /// <summary>言語ごとのフォルダーにあるか(CommonPath/言語/Name)</summary>
        public bool IsLocalize { get; set; }
    }

    public class PaginationDataModel
    {
        public AssetDataModel SpriteAtlasData { get; set; }
        public AssetDataModel PageLayoutData { get; set; }
    }

    /// <summary>
    /// アセットの場所の登録と読み込み
    /// </summary>
    public class AssetPathManager
    {
        private AssetDataModel titleData;
        private PaginationDataModel artWorkData;

        /// <summary>アートのページ(名前順)</summary>
        public Sprite[] ArtSprites { get; private set; }

        public void SetTitleData(AssetDataModel data) => titleData = data;

        public void SetArtWorkData(PaginationDataModel data) => artWorkData = data;

        public void SetArtSprite()
        {
            var atlas = Load<SpriteAtlas>(artWorkData.SpriteAtlasData);
            var sprites = new Sprite[atlas.spriteCount];
            atlas.GetSprites(sprites);
            ArtSprites = sprites.OrderBy(sprite => sprite.name, StringComparer.Ordinal).ToArray();
        }

        /// <summary>タイトルのアトラスから現在の言語のスプライト(名前_言語)を返す</summary>
        public Sprite GetLocalizedUISprite(string spriteName)
        {
            return Load<SpriteAtlas>(titleData).GetSprite($"{spriteName}_{Singleton<RuntimeDataManager>.Instance.CurrentLanguage}");
        }

        private static T Load<T>(AssetDataModel data) where T : UnityEngine.Object
        {
            var path = data.IsLocalize
                ? $"{data.CommonPath}/{Singleton<RuntimeDataManager>.Instance.CurrentLanguage}/{data.Name}"
                : $"{data.CommonPath}/{data.Name}";
            return Resources.Load<T>(path);
        }
    }
}

namespace Seldalia.AppCommon.Localize
{
    /// <summary>
    /// UI画像のローカライズ
    /// </summary>
    public class LocalizedUIImage : MonoBehaviour
    {
        [SerializeField] private Image targetImage;
        [SerializeField] private string spriteName;

        public void LocalizeImage()
        {
            targetImage.sprite = Singleton<AssetPathManager>.Instance.GetLocalizedUISprite(spriteName);
        }
    }

    /// <summary>
    /// タイトル画像のローカライズ
    /// </summary>
    public class LocalizedTitleImage : LocalizedUIImage
    {
    }
}

namespace Seldalia.AppCommon.LanguageSetting
{
    /// <summary>
    /// 言語設定
    /// </summary>
    public class LanguageSettingController : MonoBehaviour
    {
        [SerializeField] private GameObject languageSettingView;
        [SerializeField] private Button[] languageButtons;

        /// <summary>ボタンと同じ順の言語</summary>
        [SerializeField] private string[] languages;

        public void Init(Action localizeAction)
        {
            for (var i = 0; i < languageButtons.Length; i++)
            {
                var language = languages[i];
                languageButtons[i].onClick.AddListener(() =>
                {
                    Singleton<RuntimeDataManager>.Instance.CurrentLanguage = language;
                    languageSettingView.SetActive(false);
                    localizeAction();
                });
            }
            languageSettingView.SetActive(false);
        }

        public void ShowLanguageSetting() => languageSettingView.SetActive(true);
    }
}
