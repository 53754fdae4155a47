/*
 * Extends ScreenModeChanger with a clickable button and an icon. Clicking the button calls the
 * inherited ChangeScreenMode. After the initial setup, after a switch to full screen and after a
 * window maximise, the icon is refreshed from IsFullScreen so it matches the current mode.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Seldalia.AppCommon.ScreenMode;

namespace Seldalia.FS04.Top
{
    /// <summary>
    /// スクリーンモードを変更するビューアー
    /// </summary>
    public class ScreenModeChangeViewer : ScreenModeChanger
    {
        /// <summary>
        /// スクリーンモード変更するボタン
        /// </summary>
        [SerializeField] private UnityEngine.UI.Button screenModeChangeButton;
        
        /// <summary>
        /// ボタンの画像
        /// </summary>
        [SerializeField] private Image buttonImage;
        
        /// <summary>
        /// 窓モード時ボタンのスプライト
        /// </summary>
        [SerializeField] private Sprite windowModeButtonSprite;
        
        /// <summary>
        /// 全画面モード時ボタンのスプライト
        /// </summary>
        [SerializeField] private Sprite fullScreenModeButtonSprite;
        
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // Base setup runs before the click listener is added and before IsFullScreen is read
            // to choose the first icon.
            base.Init();
            screenModeChangeButton.onClick.AddListener(() =>
            {
                ChangeScreenMode();
            });
            
            SwitchButtonImage(IsFullScreen);
        }

        /// <summary>
        /// スクリーンモードを全画面にする
        /// </summary>
        public override IEnumerator ChangeToFullScreen()
        {
            // Waits for the base coroutine to complete the switch before reading IsFullScreen, so
            // the icon reflects the new mode rather than the previous one.
            yield return base.ChangeToFullScreen();
            
            SwitchButtonImage(IsFullScreen);
        }

        /// <summary>
        /// ウィンドウのサイズを最大にする
        /// </summary>
        protected override void MaximizeWindow()
        {
            base.MaximizeWindow();
            
            SwitchButtonImage(IsFullScreen);
        }

        /// <summary>
        /// ボタンの画像を切り替え
        /// </summary>
        /// <param name="isFullScreen"></param>
        private void SwitchButtonImage(bool isFullScreen)
        {
            // true selects the full-screen sprite and false the window-mode sprite.
            buttonImage.sprite = isFullScreen ? fullScreenModeButtonSprite : windowModeButtonSprite;
        }
    }
}
