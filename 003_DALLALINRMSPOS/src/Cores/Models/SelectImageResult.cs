using System;
using System.IO;

namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 选者图片的结果
    /// </summary>
    public class SelectImageResult
    {
        /// <summary>
        /// 选中的图片的流
        /// </summary>
        public Stream Stream { get; set; }

        /// <summary>
        /// 选中的图片的路径
        /// </summary>
        public string  Uri { get; set; }

        /// <summary>
        /// 是否选择图片成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string ErrMsg { get; set; }
    }
}
