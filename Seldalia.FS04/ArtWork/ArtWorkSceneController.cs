/*
 * Drives the artwork scene's lifecycle. After load, it restores the page saved in
 * RuntimeDataManager as the current page, registers the art sprite and initialises the pagination
 * controller with a back-to-top callback. It then sets the guide fade times and shows the input
 * guide. Before unload, it turns off art image input and saves the current page back, so the next
 * load resumes on that page. BackToTopSceneAction, handed to the pagination controller, opens a
 * confirmation dialog whose first action loads another scene.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.Pagination;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.UserInput;
using Seldalia.AppCommon.AssetLoader;

namespace Seldalia.FS04.ArtWork
{
    /// <summary>
    /// アートワークシーン制御
    /// </summary>
    public class ArtWorkSceneController : ABaseScene
    {
        /// <summary>
        /// ページネーションコントローラー
        /// </summary>
        [SerializeField] private PaginationController paginationController;

        /// <summary>
        /// ガイドフェードインする時間
        /// </summary>
        [SerializeField] private float guideFadeInTime;
        
        /// <summary>
        /// ガイドフェードアウトする時間
        /// </summary>
        [SerializeField] private float guideFadeOutTime;

        /// <summary>
        /// 入力キーのシーン名を取得
        /// </summary>
        public override string GetInputKeySceneName()
        {
            return "Artwork";
        }

        /// <summary>
        /// シーンアンロード直前処理
        /// </summary>
        public override void PreImmediatelyUnloadScene()
        {
            // Art image input is turned off first, then the current page is copied into
            // SelectedPageInArtWorkScene, which Init reads back on the next load.
            paginationController.InactiveArtImageInputViewer();
            
            var runtimeDataManager = Singleton<RuntimeDataManager>.Instance;
            runtimeDataManager.SelectedPageInArtWorkScene = runtimeDataManager.CurrntSelectedPage;
        }
        
        /// <summary>
        /// シーンロード直後処理
        /// </summary>
        public override async Task PostImmediatelyLoadScene()
        {
            // Init is awaited so the pagination controller is fully initialised before its
            // background colour is updated.
            await Init();
            paginationController.UpdatePaginationBackgroundImageDefaultColor();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private async Task Init()
        {
            UpdateSceneCanvas();
            
            var runtimeDataManager = Singleton<RuntimeDataManager>.Instance;
            // The saved page becomes the current page before paginationController.Init runs, so it
            // is already in place when the controller is set up.
            runtimeDataManager.CurrntSelectedPage = runtimeDataManager.SelectedPageInArtWorkScene;

            Singleton<AssetPathManager>.Instance.SetArtSprite();
            
            // Awaited so the guide below is configured and shown only after pagination setup
            // completes.
            await paginationController.Init(BackToTopSceneAction, true);
            
            var userInputManager = SingletonMonoBehaviour<UserInputManager>.Instance;
            // The fade times come from the serialized fields and are set before
            // ShowUserInputGuideView is called.
            userInputManager.SetFadeInTime(guideFadeInTime);
            userInputManager.SetFadeOutTime(guideFadeOutTime);
            
            userInputManager.ShowUserInputGuideView();
        }

        /// <summary>
        /// TopSceneに戻るボタンを押したら
        /// </summary>
        private void BackToTopSceneAction()
        {
            // Dialog actions are given in order: the first loads scene 2, and the second is an
            // empty lambda, so that choice changes nothing here.
            var dialogModel = new CommonDialogModel(new UnityAction[]
            {
                () =>
                {
                    SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene(2);
                },
                () => { },
            });
                
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.ConfirmBackStep, dialogModel);
        }
    }
}
