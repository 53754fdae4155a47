/*
 * Registers this build's asset locations with the shared AssetPathManager when the singleton
 * initialises. Each entry pairs a fixed folder constant with the name of an asset assigned in the
 * Inspector. The title sprite atlas goes under the localized UI folder. A pagination model
 * combines the art sprite atlas, flagged for localization, with the art page layout data, not
 * flagged. The referenced assets are read only for their names.
 */
using UnityEngine;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.System;

namespace Seldalia.FS04.System
{
    /// <summary>
    /// FS04アセットパスマネージャー
    /// </summary>
    public class FS04AssetPathManager : SingletonMonoBehaviour<FS04AssetPathManager>
    {
        private const string UsingMipMapsPath = "UsingMipMaps";
        private const string CommonUIPath = "LocalizedUI";

        /// <summary>
        /// 対象のタイトル用のスプライトアトラス
        /// </summary>
        [SerializeField]
        private UnityEngine.U2D.SpriteAtlas targetTitleSpriteAtlas;
        
        /// <summary>
        /// 対象のアート用のスプライトアトラス
        /// </summary>
        [SerializeField]
        private UnityEngine.U2D.SpriteAtlas targetArtSpriteAtlas;
        
        private const string CommonArtSpritePath = "ArtWork/Atlas";
        
        /// <summary>
        /// 対象のアートページレイアウトデータ
        /// </summary>
        [SerializeField]
        private ScriptableObject targetArtPageLayoutData;
        
        private const string CommonArtPageLayoutDataPath = "ArtWork/MasterData";
    
        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Init()
        {
            // Only .name is read from each serialized reference, so all three must be assigned in
            // the Inspector or Init throws here or below.
            var titleData = new AssetDataModel
            {
                CommonPath = CommonUIPath,
                Name = targetTitleSpriteAtlas.name,
            };
            
            // The art atlas and page layout are grouped in one PaginationDataModel, so they are
            // registered together in a single SetArtWorkData call.
            var artData = new PaginationDataModel
            {
                SpriteAtlasData = new AssetDataModel
                {
                    CommonPath = CommonArtSpritePath,
                    Name = targetArtSpriteAtlas.name,
                    IsLocalize = true,
                },
                PageLayoutData = new AssetDataModel
                {
                    CommonPath = CommonArtPageLayoutDataPath,
                    Name = targetArtPageLayoutData.name,
                    IsLocalize = false,
                },
            };
            
            Singleton<AssetPathManager>.Instance.SetTitleData(titleData);
            Singleton<AssetPathManager>.Instance.SetArtWorkData(artData);
        }
    }
}
