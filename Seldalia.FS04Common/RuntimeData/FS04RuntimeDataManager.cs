namespace Seldalia.FS04Common.RuntimeData
{
    /// <summary>
    /// FS04ランタイムデータマネージャー
    /// </summary>
    public class FS04RuntimeDataManager
    {
        /// <summary>
        /// 現在選択しているサウンドトラックのインデックス
        /// </summary>
        public int CurrentSelectedSoundtrackIndex { get; set; }
    }
}
