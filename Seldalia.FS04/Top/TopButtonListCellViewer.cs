/*
 * Represents one entry of the top menu. Init wires the button's click to the given action and
 * stores the cell's index and a selection callback. Hovering the pointer over the cell reports
 * that index back to the list. The list shows or hides this cell's cursor image and can trigger
 * the click through ClickButtonAction.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Seldalia.FS04.Top
{
    /// <summary>
    /// トップボタンリストのそれぞれのセルビューアー
    /// </summary>
    public class TopButtonListCellViewer : MonoBehaviour, IPointerEnterHandler
    {
        /// <summary>
        /// カーソルのイメージ
        /// </summary>
        [SerializeField] private Image cursorImage;
        
        /// <summary>
        /// ボタン
        /// </summary>
        [SerializeField] private Button targetButton;
        
        /// <summary>
        /// ボタンのインデックス
        /// </summary>
        private int ButtonIndex { get; set; }

        /// <summary>
        /// 選んだボタンを変える処理クラス
        /// </summary>
        private Action<int> SelectedButtonAction { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Action clickButtonAction, Action<int> selectedButtonAction, int buttonIndex)
        {
            // The click action is registered as an onClick listener, so both a pointer click and
            // ClickButtonAction, which invokes onClick, run it.
            targetButton.onClick.AddListener(() =>
            {
                clickButtonAction.Invoke();
            });
            
            SelectedButtonAction = selectedButtonAction;
            ButtonIndex = buttonIndex;
        }

        /// <summary>
        /// カーソルの画像を描画するかどうかを設定
        /// </summary>
        /// <param name="isActive"></param>
        public void SetActiveCursorImage(bool isActive)
        {
            cursorImage.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// ボタンを押す動作を実行する
        /// </summary>
        public void ClickButtonAction()
        {
            targetButton.onClick.Invoke();
        }

        /// <summary>
        /// マウスカーソルがボタンに入ったら
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover reports only the stored index and leaves cursor updates to the list. Init must
            // have run first, or SelectedButtonAction is null.
            SelectedButtonAction.Invoke(ButtonIndex);
        }
    }
}
