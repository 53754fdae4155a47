// Replacement for the maker's Seldalia.AppCommon library (see System.cs).
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Seldalia.AppCommon.AssetLoader;
using Seldalia.AppCommon.MouseUI;
using Seldalia.AppCommon.RuntimeData;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.UserInput;

namespace Seldalia.AppCommon.Pagination
{
    /// <summary>
    /// アート画像のページ送り
    /// </summary>
    public class PaginationController : MonoBehaviour
    {
        [SerializeField] private Image artImage;
        [SerializeField] private Image paginationBackgroundImage;
        [SerializeField] private Color paginationBackgroundDefaultColor;
        [SerializeField] private ArtImageInputViewer artImageInputViewer;

        /// <summary>
        /// 現在のページを表示し、ページ送りの入力を受け付ける
        /// </summary>
        public Task Init(Action backToTopSceneAction, bool isActivePaginationMouseUI)
        {
            ShowPage(Singleton<RuntimeDataManager>.Instance.CurrntSelectedPage);
            artImageInputViewer.Init(
                () => ShowPage(Singleton<RuntimeDataManager>.Instance.CurrntSelectedPage - 1),
                () => ShowPage(Singleton<RuntimeDataManager>.Instance.CurrntSelectedPage + 1),
                backToTopSceneAction);
            artImageInputViewer.Active();
            SingletonMonoBehaviour<MouseUIManager>.Instance.SetActivePaginationMouseUI(isActivePaginationMouseUI);
            return Task.CompletedTask;
        }

        public void InactiveArtImageInputViewer() => artImageInputViewer.Inactive();

        public void UpdatePaginationBackgroundImageDefaultColor() => paginationBackgroundImage.color = paginationBackgroundDefaultColor;

        /// <summary>
        /// ページを表示する(最初と最後のページで止まる)
        /// </summary>
        private void ShowPage(int page)
        {
            var artSprites = Singleton<AssetPathManager>.Instance.ArtSprites;
            page = Math.Clamp(page, 0, artSprites.Length - 1);
            Singleton<RuntimeDataManager>.Instance.CurrntSelectedPage = page;
            artImage.sprite = artSprites[page];
        }
    }

    /// <summary>
    /// アート画像の入力ビューアー: 左右でページ送り、キャンセルで戻る
    /// </summary>
    public class ArtImageInputViewer : ABaseUserInputViewer
    {
        private Action PreviousPageAction { get; set; }
        private Action NextPageAction { get; set; }
        private Action BackAction { get; set; }

        public override UserInputAction[] UserInputActionArray => new[]
        {
            new UserInputAction(UserInputKey.Horizontal, UserInputActionMap.Navigate, PressDpad, ActionType.Started),
            new UserInputAction(UserInputKey.Cancel, UserInputActionMap.Cancel, context => BackAction(), ActionType.Started),
        };

        public void Init(Action previousPageAction, Action nextPageAction, Action backAction)
        {
            PreviousPageAction = previousPageAction;
            NextPageAction = nextPageAction;
            BackAction = backAction;
        }

        protected override bool IsProcessableLongPressHold() => true;

        protected override void ApplyDpadInputValue()
        {
            if (CurrentInputDpadValue.x < 0)
            {
                PreviousPageAction();
            }
            else if (CurrentInputDpadValue.x > 0)
            {
                NextPageAction();
            }
        }
    }
}
