// Replacement for the maker's Seldalia.AppCommon library (see System.cs).
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Seldalia.AppCommon.System;

namespace Seldalia.AppCommon.RuntimeDevice
{
    /// <summary>
    /// 実行中のデバイスの判定
    /// </summary>
    public class RuntimeDeviceManager
    {
        public bool IsRuntimeOnPC() => Application.platform is RuntimePlatform.WindowsPlayer or RuntimePlatform.WindowsEditor
            or RuntimePlatform.OSXPlayer or RuntimePlatform.LinuxPlayer;

        public bool IsRuntimeOnXbox() => Application.platform is RuntimePlatform.XboxOne or RuntimePlatform.GameCoreXboxOne
            or RuntimePlatform.GameCoreXboxSeries;
    }
}

namespace Seldalia.AppCommon.RuntimeData
{
    /// <summary>
    /// 実行中に保持するデータ
    /// </summary>
    public class RuntimeDataManager
    {
        public int CurrntSelectedPage { get; set; }
        public int SelectedPageInArtWorkScene { get; set; }
        public string CurrentLanguage { get; set; } = "en";
    }
}

namespace Seldalia.AppCommon.SceneLoad
{
    /// <summary>
    /// シーン遷移
    /// </summary>
    public class SceneLoadManager : SingletonMonoBehaviour<SceneLoadManager>
    {
        public async Task LoadScene(int sceneIndex)
        {
            var currentScene = FindObjectOfType<ABaseScene>();
            if (currentScene != null) currentScene.PreImmediatelyUnloadScene();

            SceneManager.LoadScene(sceneIndex);

            var loadedScene = FindObjectOfType<ABaseScene>();
            Debug.Log($"Loaded scene {sceneIndex} {loadedScene?.GetInputKeySceneName()}".TrimEnd());
            if (loadedScene != null) await loadedScene.PostImmediatelyLoadScene();
        }
    }
}

namespace Seldalia.AppCommon.CommonDialog
{
    public enum CommonDialogType { ConfirmQuitApplication, ConfirmBackStep }

    public class CommonDialogModel
    {
        public CommonDialogModel(UnityAction[] actions) => Actions = actions;

        /// <summary>ダイアログのボタンと同じ順の処理</summary>
        public UnityAction[] Actions { get; }
    }

    /// <summary>
    /// 共通ダイアログ
    /// </summary>
    public class CommonDialogManager : SingletonMonoBehaviour<CommonDialogManager>
    {
        [SerializeField] private GameObject dialogView;
        [SerializeField] private Button[] dialogButtons;

        private CommonDialogModel currentModel;

        /// <summary>開いているダイアログの種類、閉じている時はnull</summary>
        public CommonDialogType? OpenDialogType { get; private set; }

        protected override void Init()
        {
            for (var i = 0; i < dialogButtons.Length; i++)
            {
                var index = i;
                dialogButtons[i].onClick.AddListener(() =>
                {
                    // Closed first: the action may load a scene or open another dialog.
                    var model = currentModel;
                    Close();
                    model.Actions[index].Invoke();
                });
            }
            Close();
        }

        public void Open(CommonDialogType type, CommonDialogModel model)
        {
            currentModel = model;
            OpenDialogType = type;
            dialogView.SetActive(true);
        }

        private void Close()
        {
            OpenDialogType = null;
            dialogView.SetActive(false);
        }
    }
}

namespace Seldalia.AppCommon.MouseUI
{
    /// <summary>
    /// マウス操作用UI
    /// </summary>
    public class MouseUIManager : SingletonMonoBehaviour<MouseUIManager>
    {
        [SerializeField] private GameObject backToTopSceneButton;
        [SerializeField] private GameObject paginationMouseUI;

        public void SetActiveBackToTopSceneButton(bool isActive) => backToTopSceneButton.SetActive(isActive);

        public void SetActivePaginationMouseUI(bool isActive) => paginationMouseUI.SetActive(isActive);
    }
}

namespace Seldalia.AppCommon.ScreenMode
{
    /// <summary>
    /// 全画面と最大化ウィンドウの切り替え
    /// </summary>
    public class ScreenModeChanger : MonoBehaviour
    {
        public bool IsFullScreen { get; private set; }

        public virtual void Init()
        {
            IsFullScreen = Screen.fullScreen;
        }

        public void ChangeScreenMode()
        {
            if (IsFullScreen)
            {
                MaximizeWindow();
            }
            else
            {
                StartCoroutine(ChangeToFullScreen());
            }
        }

        public virtual IEnumerator ChangeToFullScreen()
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            IsFullScreen = true;
            yield break;
        }

        protected virtual void MaximizeWindow()
        {
            Screen.fullScreenMode = FullScreenMode.MaximizedWindow;
            IsFullScreen = false;
        }
    }
}
