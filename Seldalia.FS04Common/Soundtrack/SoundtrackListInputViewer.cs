/*
 * Binds each input of the soundtrack list screen to a handler, and almost every handler just calls
 * a delegate that Init stores, so the screen's real behaviour is supplied by the caller. D-pad
 * input reaches this class through two base-class hooks: IsProcessableLongPressHold decides
 * whether a held direction may keep repeating, and ApplyDpadInputValue turns the current d-pad
 * vector into selection moves and volume changes. Moving the selection re-runs MoveCursorUI, which
 * places the cursor image over the selected item and then asks the caller to refresh the playing
 * cursor and the selected image. Init has to run before any bound input fires, because the
 * handlers invoke the stored delegates directly.
 */
using System;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.AppCommon.UserInput;
using Seldalia.FS04Common.RuntimeData;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Seldalia.FS04Common.Soundtrack
{
    /// <summary>
    /// サウンドトラック一覧画面の入力処理を実装したクラスです。
    /// </summary>
    public class SoundtrackListInputViewer : ABaseUserInputViewer
    {
        #region //=============Unityのプロパティ=============//

        /// <summary>
        /// Highlight image for the selected row; MoveCursorUI copies the selected row's layout onto
        /// it, and ChangeActiveCursorUI shows or hides its whole GameObject.
        /// </summary>
        [SerializeField]
        private Image cursorImage;

        #endregion

        #region //=============インターフェイスメソッド=============//

        /// <summary>
        /// 入力に対応した各処理を定義した配列
        /// </summary>
        public override UserInputAction[] UserInputActionArray
        {
            get
            {
                // A new array is built on every read; each entry ties a key and an action-map
                // entry to a handler and to the input phase that fires it, and some entries also
                // take a predicate (CanScrollSoundtrackList for the page skips, and for Export one
                // that returns false when running on Xbox).
                return new[]
                {
                    new UserInputAction(
                        UserInputKey.Submit,
                        UserInputActionMap.Submit,
                        PlaySoundtrack,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.Previous,
                        UserInputActionMap.Previous,
                        CuePlayingSoundtrack,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.Next,
                        UserInputActionMap.Next,
                        PlayNextSoundtrack,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.Vertical,
                        UserInputActionMap.Navigate,
                        PressDpad,
                        PressDpad,
                        ActionType.Performed
                    ),
                    new UserInputAction(
                        UserInputActionMap.Navigate,
                        context =>
                        {
                            // When Navigate is canceled (the direction is let go), ReleaseDpad is
                            // called through both callback shapes to end the held d-pad state.
                            ReleaseDpad();
                        },
                        dpadValue =>
                        {
                            ReleaseDpad();
                        },
                        ActionType.Canceled
                    ),
                    new UserInputAction(
                        UserInputKey.SkipPrevious,
                        UserInputActionMap.SkipPrevious,
                        SkipPreviousSoundtrack,
                        CanScrollSoundtrackList,
                        ActionType.Performed
                    ),
                    new UserInputAction(
                        UserInputKey.SkipNext,
                        UserInputActionMap.SkipNext,
                        SkipNextSoundtrack,
                        CanScrollSoundtrackList,
                        ActionType.Performed
                    ),
                    new UserInputAction(
                        UserInputKey.Horizontal,
                        UserInputActionMap.Navigate,
                        context => { },
                        dpadValue => { },
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.Mute,
                        UserInputActionMap.Mute,
                        ChangeMute,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.KeyGuide,
                        UserInputActionMap.KeyGuide,
                        SwitchSoundtrackVisibility,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputActionMap.ScrollWheel,
                        ScrollList,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputActionMap.Any,
                        ShowUserInputGuideListView,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.Cancel,
                        UserInputActionMap.Cancel,
                        TransitionToTopScene,
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputKey.Export,
                        UserInputActionMap.Export,
                        ExportSoundtrack,
                        () => !Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnXbox(),
                        ActionType.Started
                    ),
                    new UserInputAction(
                        UserInputActionMap.MouseUpdate,
                        ShowSoundPlayInfoUI,
                        ActionType.Performed
                    ),
                };
            }
        }

        #region //=============処理実装の為のプロパティ=============//

        /// <summary>
        /// Delegates captured by Init; they stay null until Init runs, and each private handler
        /// below reads its property at the moment it is invoked.
        /// </summary>
        private Func<RectTransform> GetCurrentViewObjectTransformAction { get; set; }
        private Action SelectPreviousSoundtrackViewAction { get; set; }
        private Action SelectNextSoundtrackViewAction { get; set; }
        private Action UpSoundVolumeAction { get; set; }
        private Action DownSoundVolumeAction { get; set; }
        private Action PlaySoundtrackAction { get; set; }
        private Action CuePlayingSoundtrackAction { get; set; }
        private Action PlayNextSoundtrackAction { get; set; }
        private Action ChangeMuteAction { get; set; }
        private Action<float> ScrollAction { get; set; }
        private Action SwitchSoundtrackVisibilityAction { get; set; }
        private Action ExportSoundtrackAction { get; set; }
        private Action SkipPreviousSoundtrackAction { get; set; }
        private Action SkipNextSoundtrackAction { get; set; }
        private Action UpdatePlayingCursorUIAction { get; set; }
        private Action UpdateSelectedImageAction { get; set; }
        private Action TransitionToTopSceneAction { get; set; }
        private Action ShowSoundPlayInfoUIAction { get; set; }
        /// <summary>
        /// These two predicates are asked, not acted on: the first feeds the long-press check at
        /// the bottom of the list, the second decides whether page skipping is allowed.
        /// </summary>
        private Func<bool> IsSelectedMaxSoundtrackIndexAction { get; set; }
        private Func<bool> CanScrollSoundtrackListAction { get; set; }

        #endregion

        #endregion

        #region //=============public=============//

        /// <summary>
        /// 各処理を初期化するメソッド
        /// </summary>
        public void Init(
            Func<RectTransform> getCurrentViewObjectTransformAction,
            Action selectPreviousSoundtrackViewAction,
            Action selectNextSoundtrackViewAction,
            Action upSoundVolumeAction,
            Action downSoundVolumeAction,
            Action playSoundtrackAction,
            Action cuePlayingSoundtrackAction,
            Action playNextSoundtrackAction,
            Action changeMuteAction,
            Action<float> scrollAction,
            Action switchSoundtrackVisibilityAction,
            Action exportSoundtrackAction,
            Action skipPreviousSoundtrackAction,
            Action skipNextSoundtrackAction,
            Action updatePlayingCursorUIAction,
            Action updateSelectedImageAction,
            Action transitionToTopSceneAction,
            Action showSoundPlayInfoUIAction,
            Func<bool> isSelectedMaxSoundtrackIndexAction,
            Func<bool> canScrollSoundtrackListAction
        )
        {
            GetCurrentViewObjectTransformAction = getCurrentViewObjectTransformAction;

            SelectPreviousSoundtrackViewAction = selectPreviousSoundtrackViewAction;
            SelectNextSoundtrackViewAction = selectNextSoundtrackViewAction;
            UpSoundVolumeAction = upSoundVolumeAction;
            DownSoundVolumeAction = downSoundVolumeAction;
            PlaySoundtrackAction = playSoundtrackAction;
            CuePlayingSoundtrackAction = cuePlayingSoundtrackAction;
            PlayNextSoundtrackAction = playNextSoundtrackAction;
            ChangeMuteAction = changeMuteAction;
            ScrollAction = scrollAction;
            SwitchSoundtrackVisibilityAction = switchSoundtrackVisibilityAction;
            ExportSoundtrackAction = exportSoundtrackAction;
            SkipPreviousSoundtrackAction = skipPreviousSoundtrackAction;
            SkipNextSoundtrackAction = skipNextSoundtrackAction;
            UpdatePlayingCursorUIAction = updatePlayingCursorUIAction;
            UpdateSelectedImageAction = updateSelectedImageAction;
            TransitionToTopSceneAction = transitionToTopSceneAction;
            ShowSoundPlayInfoUIAction = showSoundPlayInfoUIAction;
            IsSelectedMaxSoundtrackIndexAction = isSelectedMaxSoundtrackIndexAction;
            CanScrollSoundtrackListAction = canScrollSoundtrackListAction;

            // The key guide is set to ShowSelf mode at initialisation.
            KeyGuideViewModeType = KeyGuideViewMode.ShowSelf;

            // This must come after every assignment above, because MoveCursorUI calls
            // GetCurrentViewObjectTransformAction, UpdatePlayingCursorUIAction and
            // UpdateSelectedImageAction; it puts the cursor on the item that is selected at start.
            MoveCursorUI();
        }

        #endregion

        #region //=============private=============//

        /// <summary>
        /// 長押しを処理可能か判定するメソッド
        /// </summary>
        /// <returns>もし最上位サウンドトラック選択中に上方向の入力値が入ってきた場合、もしくは最下位サウンドトラック選択中に下方向の入力値が入ってきた場合はfalseを返します</returns>
        protected override bool IsProcessableLongPressHold()
        {
            // The top edge comes from the shared runtime data (index 0), while the bottom edge is
            // decided by the caller's delegate.
            var dpadValueY = CurrentInputDpadValue.y;
            var isMinSoundtrackAndPressUp =
                Singleton<FS04RuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex == 0 &&
                dpadValueY > 0;

            var isMaxSoundtrackAndPressDown =
                IsSelectedMaxSoundtrackIndexAction() &&
                dpadValueY < 0;

            // Example: with index 0 selected and y = 1 (up), the first test is true and false is
            // returned, so holding up at the top stops repeating; holding down (y = -1) at index 0
            // returns true and the repeat goes on.
            return !(isMinSoundtrackAndPressUp || isMaxSoundtrackAndPressDown);
        }

        /// <summary>
        /// 方向ボタンの入力された値を各処理で利用するためのメソッド
        /// </summary>
        protected override void ApplyDpadInputValue()
        {
            // Both axes are handled in one call, so a diagonal input such as (x = -1, y = 1)
            // selects the previous item and lowers the volume in the same step.
            MoveCursorInVertical();
            ChangeVolume();
            
            // Play info is refreshed after every applied d-pad value, even when neither axis
            // caused a change.
            ShowSoundPlayInfoUIAction();
        }

        private void MoveCursorInVertical()
        {
            // Only the sign of y matters here; the magnitude is ignored.
            var dpadValueY = CurrentInputDpadValue.y;

            // Negative y (down) selects the next item and positive y (up) the previous one, which
            // matches a list that grows downward on screen.
            if (dpadValueY < 0)
            {
                SelectNextSoundtrackViewAction();
            }
            else if (dpadValueY > 0)
            {
                SelectPreviousSoundtrackViewAction();
            }
            else
            {
                // With y exactly 0 (a purely horizontal press) nothing is selected, and
                // MoveCursorUI is skipped so the cursor is not moved.
                return;
            }

            MoveCursorUI();
        }

        private void ChangeVolume()
        {
            // Horizontal d-pad sets the volume: left lowers it, right raises it, and 0 leaves it
            // unchanged; only the sign is used.
            var dpadValueX = CurrentInputDpadValue.x;

            if (dpadValueX < 0)
            {
                DownSoundVolumeAction();
            }
            else if (dpadValueX > 0)
            {
                UpSoundVolumeAction();
            }
        }

        /// <summary>
        /// [E]、[マウス左クリック]、[Bボタン]が入力された時に、選択しているサウンドトラックを再生するメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void PlaySoundtrack(InputAction.CallbackContext context)
        {
            // The delegate is looked up when the input fires, not when the action array is built,
            // so an array read before Init still reaches the delegates set later.
            PlaySoundtrackAction();
        }

        /// <summary>
        /// [Q]、or[マウス左クリック長押し]、[Xボタン]が入力された時に、再生中のサウンドトラックにカーソルを移動し、点滅させるメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void CuePlayingSoundtrack(InputAction.CallbackContext context)
        {
            CuePlayingSoundtrackAction();
        }

        /// <summary>
        /// [R]、or[Yボタン]が入力された時に、次に再生するサウンドトラックの情報表示の切り替えるメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void PlayNextSoundtrack(InputAction.CallbackContext context)
        {
            PlayNextSoundtrackAction();
        }

        /// <summary>
        /// [M]、[Aボタン]が入力された時に、サウンドのミュート状態を切り替えるメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void ChangeMute(InputAction.CallbackContext context)
        {
            ChangeMuteAction();
        }

        /// <summary>
        /// マウスを上下にスクロールした値を各処理で利用するためのコールバックメソッド
        /// </summary>
        /// <param name="context">マウス入力時の情報</param>
        private void ScrollList(InputAction.CallbackContext context)
        {
            // Only the vertical part of the scroll vector is passed on, with its sign and size
            // unchanged; horizontal scrolling is dropped.
            ScrollAction(context.ReadValue<Vector2>().y);
        }

        /// <summary>
        /// 何か入力された時に、入力アクションガイドを表示するメソッドを実行するコールバックメソッド
        /// 「最初のキー入力で入力アクションガイドを表示させるだけ」という機能の為に、何もさせないコールバックを定義する
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void ShowUserInputGuideListView(InputAction.CallbackContext context)
        {
            // This is bound to Any, so any input shows the input guide view and also refreshes the
            // play info UI.
            SingletonMonoBehaviour<UserInputManager>.Instance.ShowUserInputGuideView();
            ShowSoundPlayInfoUIAction();
        }

        /// <summary>
        /// [Tab]、[Yボタン]が入力された時に、サウンドトラック一覧を画面上で見せる・非表示にするメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void SwitchSoundtrackVisibility(InputAction.CallbackContext context)
        {
            SwitchSoundtrackVisibilityAction();
        }

        /// <summary>
        /// [R]、[Shift+E]、[Yボタン]が入力された時に、選択中の曲のデータをエクスポートをする為の準備を行うメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void ExportSoundtrack(InputAction.CallbackContext context)
        {
            ExportSoundtrackAction();
        }

        /// <summary>
        /// [PageUp]、[上方向ボタン]が入力された時に、前のページにサウンドトラック一覧を遷移させるメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void SkipPreviousSoundtrack(InputAction.CallbackContext context)
        {
            SkipPreviousSoundtrackAction();
        }

        /// <summary>
        /// [PageDown]、[下方向ボタン]が入力された時に、次のページにサウンドトラック一覧を遷移させるメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void SkipNextSoundtrack(InputAction.CallbackContext context)
        {
            SkipNextSoundtrackAction();
        }

        /// <summary>
        /// [マウス移動]した時にサウンドトラック再生情報を表示するメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void ShowSoundPlayInfoUI(InputAction.CallbackContext context)
        {
            ShowSoundPlayInfoUIAction();
        }

        public void MoveCursorUI()
        {
            // When the caller reports no current item, the method returns at once: the cursor
            // keeps its last place and visibility, and the playing cursor and selected image are
            // not refreshed.
            var currentViewObjectTransform = GetCurrentViewObjectTransformAction();
            if (currentViewObjectTransform == null)
            {
                return;
            }

            // カーソルのParentを変更して、選択中の要素に移動できるようにする
            var originalParent = cursorImage.transform.parent;
            // The cursor is placed for a moment under the item's parent, so the anchors, position
            // and size copied below are read in the same parent space as the item's own.
            cursorImage.transform.SetParent(currentViewObjectTransform.parent.transform);

            // カーソルのRectTransform上の座標を変更するのに必要なコンポーネントの値を要素と同じ値に変更する
            cursorImage.rectTransform.anchorMax = currentViewObjectTransform.anchorMax;
            cursorImage.rectTransform.anchorMin = currentViewObjectTransform.anchorMin;
            cursorImage.rectTransform.anchoredPosition = currentViewObjectTransform.anchoredPosition;
            cursorImage.rectTransform.sizeDelta = currentViewObjectTransform.sizeDelta;
            cursorImage.rectTransform.offsetMax = currentViewObjectTransform.offsetMax;
            // Offsets are derived from the anchors, anchoredPosition and sizeDelta; assigning the
            // item's offsets after the other values gives the same rect as the item, which keeps
            // the copy consistent.
            cursorImage.rectTransform.offsetMin = currentViewObjectTransform.offsetMin;

            // Parentを元に戻す
            cursorImage.transform.SetParent(originalParent);

            // 選択中カーソルを表示する
            ChangeActiveCursorUI(true);
            
            // 再生中カーソルを点滅させる
            UpdatePlayingCursorUIAction();

            // The selected image is updated last, after the cursor is in place and the playing
            // cursor has been refreshed.
            UpdateSelectedImageAction();
        }

        /// <summary>
        /// Public so the owning screen can hide the cursor too, for example together with the list;
        /// MoveCursorUI always turns it back on when it succeeds.
        /// </summary>
        public void ChangeActiveCursorUI(bool isActive)
        {
            cursorImage.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// [Backspace]、[Bボタン]が入力された時に、ゲームの始めのシーンに遷移するメソッドを実行するコールバックメソッド
        /// </summary>
        /// <param name="context">入力時の情報</param>
        private void TransitionToTopScene(InputAction.CallbackContext context)
        {
            TransitionToTopSceneAction();
        }

        /// <summary>
        /// A method is used rather than the property itself, so the predicate is read each time it
        /// is asked, after Init has stored it, and not when the action array is built.
        /// </summary>
        private bool CanScrollSoundtrackList()
        {
            return CanScrollSoundtrackListAction();
        }

        /// <summary>
        /// True for every instance, so this viewer turns on the base class's long-hold input
        /// handling; IsProcessableLongPressHold above then decides whether each repeat goes ahead.
        /// </summary>
        public override bool IsLongHoldInputProcess { get; } = true;

        #endregion
    }
}
