/*
 * Sets up the title scene after load. It initialises language settings with an image-localising
 * callback and builds the button list, passing the language dialog as one button's action. It
 * wires the input viewer to the list's selection, click and bound checks and to the screen mode
 * viewer's toggle, then activates input. It hides the back-to-top and pagination mouse UI, and
 * enables and initialises the screen mode button only on PC. Before unload, input is deactivated.
 */
using System.Threading.Tasks;
using UnityEngine;
using Seldalia.AppCommon.LanguageSetting;
using Seldalia.AppCommon.Localize;
using Seldalia.AppCommon.MouseUI;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;

namespace Seldalia.FS04.Top
{
    /// <summary>
    /// タイトルシーン
    /// </summary>
    public class TopSceneController : ABaseScene
    {
        /// <summary>
        /// タイトルボタンのリストビューア
        /// </summary>
        [SerializeField] private TopButtonListViewer topButtonListViewer;
        
        /// <summary>
        /// タイトルボタンのリスト入力ビューア
        /// </summary>
        [SerializeField] private TopButtonListInputViewer topButtonListInputViewer;
        
        /// <summary>
        /// 言語設定コントローラー
        /// </summary>
        [SerializeField] private LanguageSettingController languageSettingController;
        
        /// <summary>
        /// スクリーンモードを変更するビューアー
        /// </summary>
        [SerializeField] private ScreenModeChangeViewer screenModeChangeViewer;
        
        /// <summary>
        /// UI画像のローカライズコンポーネント
        /// </summary>
        [SerializeField] private LocalizedUIImage localizedUIImage;

        /// <summary>
        /// タイトル画像のローカライズコンポーネント
        /// </summary>
        [SerializeField] private LocalizedTitleImage localizedTitleImage;
        
        /// <summary>
        /// Returns this scene's name for input key lookup.
        /// </summary>
        public override string GetInputKeySceneName()
        {
            return "Top";
        }
        
        /// <summary>
        /// シーンアンロード直前処理
        /// </summary>
        public override void PreImmediatelyUnloadScene()
        {
            // Only input is turned off here; Init rebuilds the button list on the next load.
            topButtonListInputViewer.Inactive();
        }

        /// <summary>
        /// シーンロード直後処理
        /// </summary>
        public override async Task PostImmediatelyLoadScene()
        {
            // Base post-load handling completes before this scene's own setup runs.
            await base.PostImmediatelyLoadScene();
            
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            UpdateSceneCanvas();
            
            // LocalizeImage is passed as a callback, so the UI and title images are re-localized
            // whenever the language controller invokes it.
            languageSettingController.Init(LocalizeImage);
            
            // The list is built before input is activated below, so the first key press finds
            // buttonList already filled.
            topButtonListViewer.Init(languageSettingController.ShowLanguageSetting);
            topButtonListInputViewer.Init(
                topButtonListViewer.SelectNextButton, 
                topButtonListViewer.SelectPreviousButton, 
                topButtonListViewer.ClickButtonAction, 
                screenModeChangeViewer.ChangeScreenMode,
                topButtonListViewer.IsSelectedMinButtonIndex,
                topButtonListViewer.IsSelectedMaxButtonIndex
            );
            topButtonListInputViewer.Active();
            
            var mouseUIManager = SingletonMonoBehaviour<MouseUIManager>.Instance;
            mouseUIManager.SetActiveBackToTopSceneButton(false);
            mouseUIManager.SetActivePaginationMouseUI(false);

            // On other devices the viewer is hidden without calling its Init, so its button
            // listener is not added.
            if (Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnPC())
            {
                screenModeChangeViewer.Init();
                screenModeChangeViewer.gameObject.SetActive(true);
            }
            else
            {
                screenModeChangeViewer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 画像をローカライズ
        /// </summary>
        private void LocalizeImage()
        {
            localizedUIImage.LocalizeImage();
            localizedTitleImage.LocalizeImage();
        }
    }
}
