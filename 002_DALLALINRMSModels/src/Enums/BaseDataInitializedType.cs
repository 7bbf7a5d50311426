/*
 * Tracks whether base data is initialized; Download shares value 2 with Initialized.
 */
namespace DALLALIN.RMS.Models.Enums
{
    /// <summary>
    /// 基础数据是否初始化
    /// </summary>
    public enum BaseDataInitializedType
    {
        NoInitialized = 0,
        Initializing = 1,
        Initialized = 2,
        Download = Initialized,
    }
}
