/*
 * Carries a tag's UID, DSFID, manufacturer and antenna ID as strings. Each value sits in a private
 * field behind a get/set property with no checks, so null or empty values pass through unchanged.
 * The file also declares the EASStatus enum, whose members have the explicit values 0 through 3.
 */
namespace HF_ReaderLib.Entity
{
    public class TagInfoEntity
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
        private string _dsfid;
        /// <summary>
        /// 标签数据存储安全标志
        /// </summary>
        public string DSFID
        {
            get
            {
                return _dsfid;
            }
            set
            {
                _dsfid = value;
            }
        }

        /// <summary>
        /// Stored as given, so any formatting is left to the code that fills it and the code that
        /// reads it.
        /// </summary>
        private string _manufacturer;
        /// <summary>
        /// 标签生产商
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                _manufacturer = value;
            }
        }

        /// <summary>
        /// Kept as a string like the other fields, so code comparing antennas must agree on one
        /// textual format for the ID.
        /// </summary>
        private string _antennaID;
        /// <summary>
        /// 天线ID
        /// </summary>
        public string AntennaID
        {
            get
            {
                return _antennaID;
            }
            set
            {
                _antennaID = value;
            }
        }
    }
}

namespace HF_ReaderLib
{
    /// <summary>
    /// EAS状态
    /// </summary>
    public enum EASStatus
    {
        /// <summary>
        /// 设置EAS
        /// </summary>
        SetEAS = 0,
        /// <summary>
        /// 重置EAS
        /// </summary>
        ResetEAS = 1,
        /// <summary>
        /// 锁定EAS
        /// </summary>
        LockEAS = 2,
        /// <summary>
        /// 无数据
        /// </summary>
        Null = 3,
    }
}
