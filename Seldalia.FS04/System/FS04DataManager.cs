/*
 * On singleton initialisation, copies the serialized soundtrack export directory name into the
 * shared FS04CommonDataManager, so that manager holds the name this build uses.
 */
using Seldalia.AppCommon.System;
using Seldalia.FS04Common.System;

namespace Seldalia.FS04.System
{
    /// <summary>
    /// FS04データマネージャー
    /// </summary>
    public class FS04DataManager : SingletonMonoBehaviour<FS04DataManager>
    {
        private string soundtrackExportDirectoryPathName = "ELDEN RING NIGHTREIGN Mini Soundtrack";

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Init()
        {
            Singleton<FS04CommonDataManager>.Instance.SoundtrackExportDirectoryName = soundtrackExportDirectoryPathName;
        }
    }
}
