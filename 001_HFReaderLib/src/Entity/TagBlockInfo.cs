/*
 * Holds one tag's UID, its block contents as an array of strings, and two further string fields.
 * It is a plain data carrier that does no validation or parsing.
 */
namespace HF_ReaderLib.Entity
{
    public class TagBlockInfo
    {
        private string _tagUID;
        /// <summary>
        /// 标签UID
        /// </summary>
        public string TagUID
        {
            get
            {
                return _tagUID;
            }
            set
            {
                _tagUID = value;
            }
        }

        /// <summary>
        /// The setter stores the array reference and the getter returns that same array, so
        /// changing its elements after assignment also changes this object's data.
        /// </summary>
        private string[] _blockdata;
        /// <summary>
        /// 块数据
        /// </summary>
        public string[] BlockData
        {
            get
            {
                return _blockdata;
            }
            set
            {
                _blockdata = value;
            }
        }

        /// <summary>
        /// 标签数据存储安全标志
        /// </summary>
        public string DSFID { get; set; }

        /// <summary>
        /// 标签类型
        /// </summary>
        public string TR_Type { get; set; }
    }

}
