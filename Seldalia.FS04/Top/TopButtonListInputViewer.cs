/*
 * Maps top-menu input actions to callbacks supplied through Init. D-pad start and cancel go to the
 * base class's PressDpad and ReleaseDpad, the Title action clicks the selected button, and the
 * ScreenMode action toggles screen mode. With long-hold processing enabled, the base class decides
 * when to call ApplyDpadInputValue, which moves the cursor by the sign of the vertical D-pad
 * value. It also consults IsProcessableLongPressHold to refuse holds at either end of the list.
 * Init must be called before any input arrives, since every handler invokes a stored delegate.
 */
using System;
using Seldalia.AppCommon.UserInput;
using UnityEngine.InputSystem;

namespace Seldalia.FS04.Top
{
    /// <summary>
    /// タイトルのボタンリストの入力ビューアー
    /// </summary>
    public class TopButtonListInputViewer : ABaseUserInputViewer
    {
        /// <summary>
        /// ユーザー入力のアクション配列
        /// </summary>
        public override UserInputAction[] UserInputActionArray => new[]
        {
            new UserInputAction(UserInputActionMap.Ui, PressDpad, PressDpad, ActionType.Started),
            new UserInputAction(UserInputActionMap.Ui, context => ReleaseDpad(), _ => ReleaseDpad(), ActionType.Canceled),
                
            new UserInputAction(UserInputActionMap.Title, ClickButton),
            new UserInputAction(UserInputActionMap.ScreenMode, ChangeScreenMode),
        };

        /// <summary>
        /// 長押しの入力処理を利用するか
        /// </summary>
        public override bool IsLongHoldInputProcess { get; } = true;

        /// <summary>
        /// ボタンを選択するアクション
        /// </summary>
        private Action SelectNextButtonAction { get; set; }

        /// <summary>
        /// ボタンを選択するアクション(戻る)
        /// </summary>
        private Action SelectPreviousButtonAction { get; set; }
        
        /// <summary>
        /// ボタンをクリックするアクション
        /// </summary>
        private Action ClickButtonAction { get; set; }
        
        /// <summary>
        /// スクリーンモードを変更するアクション
        /// </summary>
        private Action ChangeScreenModeAction { get; set; }
        
        /// <summary>
        /// 選んでいるボタンがインデックスの最小かどうか
        /// </summary>
        public Func<bool>  IsSelectedMinButtonIndexAction { get; set; }
        
        /// <summary>
        /// 選んでいるボタンがインデックスの最大かどうか
        /// </summary>
        public Func<bool>  IsSelectedMaxButtonIndexAction { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Action selectNextButtonAction, Action selectPreviousButtonAction, Action clickButtonAction, Action changeScreenModeAction, Func<bool> isSelectedMinButtonIndexAction, Func<bool> isSelectedMaxButtonIndexAction)
        {
            SelectNextButtonAction = selectNextButtonAction;
            SelectPreviousButtonAction = selectPreviousButtonAction;
            ClickButtonAction = clickButtonAction;
            ChangeScreenModeAction = changeScreenModeAction;
            IsSelectedMinButtonIndexAction = isSelectedMinButtonIndexAction;
            IsSelectedMaxButtonIndexAction = isSelectedMaxButtonIndexAction;
            
            // Sets the key guide to the up/down movement mode used by this vertical list.
            KeyGuideViewModeType = KeyGuideViewMode.SwitchUpDownMove;
        }

        /// <summary>
        /// 長押しの入力処理を受け付けるかどうかの判定
        /// </summary>
        protected override bool IsProcessableLongPressHold()
        {
            // Example: with the first button selected and the D-pad held up (y > 0), the first
            // check sets isSkip and the hold is refused, so holding up at the top does not wrap to
            // the last button. Holding down (y < 0) from the top is accepted. At the last button,
            // the second check refuses down in the same way.
            var isSkip = false;
            var inputValue= CurrentInputDpadValue.y;
            
            isSkip |= IsSelectedMinButtonIndexAction.Invoke() && inputValue > 0;
            isSkip |= IsSelectedMaxButtonIndexAction.Invoke() && inputValue < 0;

            return !isSkip;
        }
        
        /// <summary>
        /// 押し続ける入力を適用
        /// </summary>
        protected override void ApplyDpadInputValue()
        {
            MoveCursorInVertical();
        }
        
        /// <summary>
        /// 縦方向にカーソル移動
        /// </summary>
        private void MoveCursorInVertical()
        {
            var value = CurrentInputDpadValue.y;

            // Negative y (down) selects the next button and positive y (up) the previous one; y of
            // exactly 0 does nothing.
            if (value < 0)
            {
                SelectNextButtonAction.Invoke();
            }
            else if (value > 0)
            {
                SelectPreviousButtonAction.Invoke();
            }
        }
        
        /// <summary>
        /// ボタンをクリックした時の入力イベントを持つアクション
        /// </summary>
        /// <param name="context"></param>
        private void ClickButton(InputAction.CallbackContext context)
        {
            // The context is unused; the click goes to whichever button the list currently has
            // selected.
            ClickButtonAction.Invoke();
        }
        
        /// <summary>
        /// スクリーンモードを変更する時の入力イベントを持つアクション
        /// </summary>
        /// <param name="context"></param>
        private void ChangeScreenMode(InputAction.CallbackContext context)
        {
            ChangeScreenModeAction.Invoke();
        }
    }
}
