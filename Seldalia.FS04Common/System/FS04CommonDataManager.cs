namespace Seldalia.FS04Common.System
{
    /// <summary>
    /// FS04共通データマネージャー
    /// </summary>
    public class FS04CommonDataManager
    {
        /// <summary>
        /// サウンドトラックのエクスポート先ディレクトリ名
        /// </summary>
        public string SoundtrackExportDirectoryName { get; set; }
    }
}
