using HF_ReaderLib.Entity;

namespace HF_ReaderLib
{
    /// <summary>
    /// Values are powers of two, so each kind occupies its own bit and kinds can be combined with a
    /// bitwise OR.
    /// </summary>
    public enum PDType
    {
        /// <summary>
        /// R密码
        /// <para>读权限</para>        
        /// </summary>
        Read = 1,

        /// <summary>
        /// W密码
        /// <para>写权限</para>        
        /// </summary>
        Write = 2,

        /// <summary>
        /// Privacy密码
        /// <para>隐私保护权限</para>
        /// </summary>
        Privacy = 4,

        /// <summary>
        /// KILL密码
        /// <para>灭销声明权限</para>        
        /// </summary>
        DestroySLI = 8,

        /// <summary>
        /// EAS/AFI密码
        /// <para>EASAFI权限</para>        
        /// </summary>
        EASOrAFI = 16,
    }
}
