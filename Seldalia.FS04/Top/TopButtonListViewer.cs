/*
 * Holds the top menu's buttons in display order and tracks which one is selected. Init sets up
 * each cell with its click action, the shared SelectButton callback and its position in
 * buttonList. The quit button is added only on PC, so the list has five entries there and four
 * elsewhere. Selection changes from hover (SelectButton) or from keys (SelectNextButton and
 * SelectPreviousButton, which wrap around) all end in MoveCursorUI, which shows exactly one
 * cursor. The input viewer uses ClickButtonAction and the min/max checks to act on and bound the
 * current index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.System;

namespace Seldalia.FS04.Top
{
    /// <summary>
    /// タイトルのボタンリストのビューアー
    /// </summary>
    public class TopButtonListViewer : MonoBehaviour
    {
        /// <summary>
        /// アートワークボタン
        /// </summary>
        [SerializeField] private TopButtonListCellViewer artWorkButton;
        
        /// <summary>
        /// サウンドトラックボタン
        /// </summary>
        [SerializeField] private TopButtonListCellViewer soundtrackButton;
        
        /// <summary>
        /// 言語設定ボタン
        /// </summary>
        [SerializeField] private TopButtonListCellViewer languageSettingButton;
        
        /// <summary>
        /// クレジットボタン
        /// </summary>
        [SerializeField] private TopButtonListCellViewer creditButton;
        
        /// <summary>
        /// 終了ボタン
        /// </summary>
        [SerializeField] private TopButtonListCellViewer quitButton;

        /// <summary>
        /// 現在のボタンリスト
        /// </summary>
        private List<TopButtonListCellViewer> buttonList = new ();

        /// <summary>
        /// 現在選択しているカーソルのインデックス
        /// </summary>
        private int CurrentSelectButtonIndex { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Action languageSettingShowAction)
        {
            // The list is rebuilt, and each cell's index is read from buttonList.Count just before
            // that cell is added. This makes index equal list position: art work 0, soundtrack 1,
            // language setting 2, credit 3, and quit 4 on PC.
            buttonList = new List<TopButtonListCellViewer>();
            
            artWorkButton.Init(() => { SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene(5); }, SelectButton, buttonList.Count);
            // MoveCursorUI at the end of Init sets every cursor from CurrentSelectButtonIndex, so
            // the visible cursor finally follows that index.
            artWorkButton.SetActiveCursorImage(true);
            buttonList.Add(artWorkButton);
            
            soundtrackButton.Init(()=>{ SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene(3); }, SelectButton, buttonList.Count);
            buttonList.Add(soundtrackButton);
            
            languageSettingButton.Init(languageSettingShowAction, SelectButton, buttonList.Count);
            buttonList.Add(languageSettingButton);
            
            creditButton.Init(()=>{ SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadScene(4); }, SelectButton, buttonList.Count);
            buttonList.Add(creditButton);

            // Elsewhere the quit button is hidden and never added, so wrap-around and the max
            // check work on four entries.
            if (Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnPC())
            {
                quitButton.Init(QuitApplication, SelectButton, buttonList.Count);
                buttonList.Add(quitButton);
                quitButton.gameObject.SetActive(true);
            }
            else
            {
                quitButton.gameObject.SetActive(false);
            }

            MoveCursorUI();
        }

        /// <summary>
        /// 選択するUIをインデックス指定
        /// </summary>
        public void SelectButton(int index)
        {
            // No range check is done here; callers pass a cell's stored position.
            CurrentSelectButtonIndex = index;
            
            MoveCursorUI();
        }

        /// <summary>
        /// 選択するUIを一個下にする
        /// </summary>
        public void SelectNextButton()
        {
            // Example with five buttons: from index 4, the increment gives 5, which is >= 5, so
            // selection wraps to 0.
            CurrentSelectButtonIndex++;
            if (CurrentSelectButtonIndex >= buttonList.Count)
            {
                CurrentSelectButtonIndex = 0;
            }
            
            MoveCursorUI();
        }
        
        /// <summary>
        /// 選択するUIを一個上にする
        /// </summary>
        public void SelectPreviousButton()
        {
            // From index 0, the decrement gives -1, which wraps to Count - 1 (4 on PC, 3
            // elsewhere).
            CurrentSelectButtonIndex--;
            if (CurrentSelectButtonIndex < 0)
            {
                CurrentSelectButtonIndex = buttonList.Count - 1;
            }
            
            MoveCursorUI();
        }

        /// <summary>
        /// 現在のカーソルの位置に従ってUIを動かす処理
        /// </summary>
        private void MoveCursorUI()
        {
            // Every cell is visited, so the previously selected cursor is hidden and only the
            // current one is shown.
            for (var i = 0; i < buttonList.Count; i++)
            {
                var isCurrentIndex = i == CurrentSelectButtonIndex; 
                        
                buttonList[i].SetActiveCursorImage(isCurrentIndex);
            }
        }

        /// <summary>
        /// アプリケーションの終了確認ダイアログを開く
        /// </summary>
        private void QuitApplication()
        {
            // The first dialog action quits the application; the second is an empty lambda.
            var dialogModel = new CommonDialogModel(new UnityAction[]
            {
                () =>
                {
                    UnityEngine.Application.Quit();
                },
                () => { },
            });
                
            SingletonMonoBehaviour<CommonDialogManager>.Instance.Open(CommonDialogType.ConfirmQuitApplication, dialogModel);
        }

        /// <summary>
        /// ボタンを押す動作を実行する
        /// </summary>
        public void ClickButtonAction()
        {
            // Clicks through the cell's onClick, so a confirm key runs the same listener as a
            // mouse click on the selected button.
            buttonList[CurrentSelectButtonIndex].ClickButtonAction();
        }

        /// <summary>
        /// 現在選んでいる用ボタンのインデックスが最小か
        /// </summary>
        public bool IsSelectedMinButtonIndex()
        {
            return CurrentSelectButtonIndex == 0;
        }
        
        /// <summary>
        /// 現在選んでいる用ボタンのインデックスが最大か
        /// </summary>
        public bool IsSelectedMaxButtonIndex()
        {
            // Depends on buttonList.Count, so the last index is 4 on PC and 3 otherwise.
            return CurrentSelectButtonIndex == buttonList.Count - 1;
        }
    }
}
