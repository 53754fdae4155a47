// Replacement for the maker's Seldalia.AppCommon library, which cannot be had: written from its
// callers in this project, called members only.
using System.Threading.Tasks;
using UnityEngine;
using Seldalia.AppCommon.UserInput;

namespace Seldalia.AppCommon.System
{
    /// <summary>
    /// 最初に読まれた時に作られるシングルトン
    /// </summary>
    public static class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                    // A new play starts from new data.
                    Application.quitting += () => instance = null;
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// シーンロードを越えて残るMonoBehaviourのシングルトン
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
            Init();
        }

        protected virtual void Init()
        {
        }
    }

    /// <summary>
    /// シーンの基底クラス
    /// </summary>
    public abstract class ABaseScene : MonoBehaviour
    {
        [SerializeField] private Canvas sceneCanvas;

        public abstract string GetInputKeySceneName();

        public virtual void PreImmediatelyUnloadScene()
        {
        }

        public virtual Task PostImmediatelyLoadScene()
        {
            SingletonMonoBehaviour<UserInputManager>.Instance.ShowUserInputGuideView();
            return Task.CompletedTask;
        }

        protected void UpdateSceneCanvas()
        {
            sceneCanvas.worldCamera = Camera.main;
        }
    }
}
