// Replacement for the maker's Seldalia.AppCommon library (see System.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Seldalia.AppCommon.System;

namespace Seldalia.AppCommon.UserInput
{
    public enum UserInputKey { Submit, Previous, Next, Vertical, Horizontal, SkipPrevious, SkipNext, Mute, KeyGuide, Cancel, Export }

    /// <summary>
    /// 入力アクション名(InputActionAsset内のアクション名と同じ)
    /// </summary>
    public enum UserInputActionMap { Submit, Previous, Next, Navigate, SkipPrevious, SkipNext, Mute, KeyGuide, ScrollWheel, Any, Cancel, Export, MouseUpdate, Ui, Title, ScreenMode }

    public enum ActionType { Started, Performed, Canceled }

    public enum KeyGuideViewMode { ShowSelf, SwitchUpDownMove }

    /// <summary>
    /// 入力アクションと、その入力で実行する処理
    /// </summary>
    public class UserInputAction
    {
        public UserInputKey? Key { get; }
        public UserInputActionMap ActionMap { get; }
        public Action<InputAction.CallbackContext> ContextAction { get; }
        public Action<Vector2> VectorAction { get; }
        public Func<bool> Condition { get; }
        public ActionType Type { get; }

        private UserInputAction(UserInputKey? key, UserInputActionMap actionMap, Action<InputAction.CallbackContext> contextAction, Action<Vector2> vectorAction, Func<bool> condition, ActionType type)
        {
            Key = key;
            ActionMap = actionMap;
            ContextAction = contextAction;
            VectorAction = vectorAction;
            Condition = condition;
            Type = type;
        }

        public UserInputAction(UserInputKey key, UserInputActionMap actionMap, Action<InputAction.CallbackContext> contextAction, ActionType type)
            : this(key, actionMap, contextAction, null, null, type) { }

        public UserInputAction(UserInputKey key, UserInputActionMap actionMap, Action<InputAction.CallbackContext> contextAction, Action<Vector2> vectorAction, ActionType type)
            : this(key, actionMap, contextAction, vectorAction, null, type) { }

        public UserInputAction(UserInputKey key, UserInputActionMap actionMap, Action<InputAction.CallbackContext> contextAction, Func<bool> condition, ActionType type)
            : this(key, actionMap, contextAction, null, condition, type) { }

        public UserInputAction(UserInputActionMap actionMap, Action<InputAction.CallbackContext> contextAction, Action<Vector2> vectorAction, ActionType type)
            : this(null, actionMap, contextAction, vectorAction, null, type) { }

        public UserInputAction(UserInputActionMap actionMap, Action<InputAction.CallbackContext> contextAction, ActionType type = ActionType.Performed)
            : this(null, actionMap, contextAction, null, null, type) { }
    }

    /// <summary>
    /// 入力を受け付けるビューアーの基底クラス
    /// </summary>
    public abstract class ABaseUserInputViewer : MonoBehaviour
    {
        private const float LongHoldDelay = 0.4f;
        private const float LongHoldInterval = 0.1f;

        private UserInputAction[] activeUserInputActions;
        private float holdTime;
        private float nextRepeatTime;

        public abstract UserInputAction[] UserInputActionArray { get; }

        public virtual bool IsLongHoldInputProcess { get; } = false;

        public KeyGuideViewMode KeyGuideViewModeType { get; protected set; }

        protected Vector2 CurrentInputDpadValue { get; private set; }

        /// <summary>
        /// 入力を受け付け始める
        /// </summary>
        public void Active()
        {
            activeUserInputActions = UserInputActionArray;
            SingletonMonoBehaviour<UserInputManager>.Instance.AddUserInputActions(activeUserInputActions);
        }

        /// <summary>
        /// 入力の受け付けをやめる
        /// </summary>
        public void Inactive()
        {
            if (activeUserInputActions == null) return;
            SingletonMonoBehaviour<UserInputManager>.Instance.RemoveUserInputActions(activeUserInputActions);
            activeUserInputActions = null;
        }

        protected void PressDpad(InputAction.CallbackContext context) => PressDpad(context.ReadValue<Vector2>());

        protected void PressDpad(Vector2 value)
        {
            CurrentInputDpadValue = value;
            holdTime = 0;
            nextRepeatTime = LongHoldDelay;
            ApplyDpadInputValue();
        }

        protected void ReleaseDpad() => CurrentInputDpadValue = Vector2.zero;

        protected abstract bool IsProcessableLongPressHold();

        protected abstract void ApplyDpadInputValue();

        /// <summary>
        /// 長押し中は待ち時間の後、一定間隔で入力を繰り返す
        /// </summary>
        private void Update()
        {
            if (!IsLongHoldInputProcess || (CurrentInputDpadValue.x == 0 && CurrentInputDpadValue.y == 0)) return;

            holdTime += Time.deltaTime;
            while (holdTime >= nextRepeatTime)
            {
                nextRepeatTime += LongHoldInterval;
                if (IsProcessableLongPressHold()) ApplyDpadInputValue();
            }
        }
    }

    /// <summary>
    /// 入力アクションの振り分けと入力ガイドの表示
    /// </summary>
    public class UserInputManager : SingletonMonoBehaviour<UserInputManager>
    {
        [SerializeField] private InputActionAsset inputActionAsset;
        [SerializeField] private CanvasGroup userInputGuideView;
        [SerializeField] private float fadeInTime = 0.5f;
        [SerializeField] private float guideShowTime = 3f;
        [SerializeField] private float fadeOutTime = 0.5f;

        private readonly List<UserInputAction> userInputActions = new();

        /// <summary>ガイドを表示し始めてからの時間、非表示の間は負</summary>
        private float guideElapsedTime = -1;

        protected override void Init()
        {
            foreach (var actionMap in Enum.GetValues<UserInputActionMap>())
            {
                var action = inputActionAsset.FindAction(actionMap.ToString());
                if (action == null) continue;
                action.started += context => Dispatch(actionMap, ActionType.Started, context);
                action.performed += context => Dispatch(actionMap, ActionType.Performed, context);
                action.canceled += context => Dispatch(actionMap, ActionType.Canceled, context);
            }
            userInputGuideView.alpha = 0;
        }

        public void AddUserInputActions(IEnumerable<UserInputAction> actions) => userInputActions.AddRange(actions);

        public void RemoveUserInputActions(IEnumerable<UserInputAction> actions)
        {
            foreach (var action in actions) userInputActions.Remove(action);
        }

        private void Dispatch(UserInputActionMap actionMap, ActionType type, InputAction.CallbackContext context)
        {
            // An action may load a scene, which removes and adds actions while this runs.
            foreach (var action in userInputActions.ToList())
            {
                if (action.ActionMap != actionMap || action.Type != type || !userInputActions.Contains(action)) continue;
                if (action.Condition == null || action.Condition()) action.ContextAction(context);
            }
        }

        public void SetFadeInTime(float time) => fadeInTime = time;

        public void SetFadeOutTime(float time) => fadeOutTime = time;

        /// <summary>
        /// 入力ガイドをフェードインし、しばらく表示してからフェードアウトする
        /// </summary>
        public void ShowUserInputGuideView()
        {
            // A guide already on screen goes on from its current alpha instead of blinking out.
            guideElapsedTime = userInputGuideView.alpha * fadeInTime;
        }

        private void Update()
        {
            if (guideElapsedTime < 0) return;

            guideElapsedTime += Time.deltaTime;
            var fadeOutElapsedTime = guideElapsedTime - fadeInTime - guideShowTime;
            if (fadeOutElapsedTime >= fadeOutTime)
            {
                userInputGuideView.alpha = 0;
                guideElapsedTime = -1;
            }
            else if (fadeOutElapsedTime > 0)
            {
                userInputGuideView.alpha = 1 - fadeOutElapsedTime / fadeOutTime;
            }
            else
            {
                userInputGuideView.alpha = guideElapsedTime >= fadeInTime ? 1 : guideElapsedTime / fadeInTime;
            }
        }
    }
}
