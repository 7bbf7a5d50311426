// Stand-in for the IC-card reader drivers (their vendor protocol is not known): one card lying on the reader, kept in memory.
using DALLALIN.RMS.Common.CardOperateApi;

namespace CardDeviceStub
{
    /// <summary>
    /// 内存中的读卡器：读卡器上放着一张卡（或没有卡），卡内容为 商户编码 + 卡号，空白卡内容为空串。
    /// 所有实例共用同一张卡，测试用 <see cref="PlaceCard"/> / <see cref="RemoveCard"/> / <see cref="Connected"/> 摆放。
    /// </summary>
    public class MemoryCardDevice : AbstractCardDeviceApi
    {
        private static readonly object _locker = new object();

        /// <summary>
        /// 读卡器上的卡内容；null 为没有卡
        /// </summary>
        private static string _cardContent;

        /// <summary>
        /// 支持的读卡器型号
        /// </summary>
        public static readonly string[] SupportedReaderTypes = { "RF-EYE-U010", "URF-R330", "MRF-35", "URD-R310" };

        /// <summary>
        /// 读卡器是否连接
        /// </summary>
        public static bool Connected { get; set; } = true;

        public MemoryCardDevice(string readerType, string port, int baudRate) : base(readerType, port, baudRate)
        {
        }

        /// <summary>
        /// 在读卡器上放一张卡（content 为空串即空白卡）
        /// </summary>
        public static void PlaceCard(string content)
        {
            lock (_locker)
            {
                _cardContent = content ?? string.Empty;
            }
        }

        /// <summary>
        /// 拿走读卡器上的卡
        /// </summary>
        public static void RemoveCard()
        {
            lock (_locker)
            {
                _cardContent = null;
            }
        }

        /// <summary>
        /// 读卡器上的卡内容；null 为没有卡
        /// </summary>
        public static string CardContent
        {
            get
            {
                lock (_locker)
                {
                    return _cardContent;
                }
            }
        }

        public override (bool, string) IsEmptyCard(ref bool isDisConnect)
        {
            lock (_locker)
            {
                if (!Connected)
                {
                    isDisConnect = true;
                    return (false, "读卡器未连接");
                }
                if (_cardContent == null)
                {
                    return (false, "未检测到卡片");
                }
                return _cardContent.Length == 0 ? (true, "空白卡") : (false, "非空白卡");
            }
        }

        public override (bool, string) ReadCardNo(ref bool isDisConnect)
        {
            lock (_locker)
            {
                if (!Connected)
                {
                    isDisConnect = true;
                    return (false, "读卡器未连接");
                }
                if (_cardContent == null)
                {
                    return (false, "未检测到卡片");
                }
                return (true, _cardContent);
            }
        }

        public override (bool, string) WriteCard(string cardNo, string merchantCode)
        {
            lock (_locker)
            {
                if (!Connected)
                {
                    return (false, "读卡器未连接");
                }
                if (_cardContent == null)
                {
                    return (false, "未检测到卡片");
                }
                if (string.IsNullOrWhiteSpace(cardNo) || string.IsNullOrWhiteSpace(merchantCode))
                {
                    return (false, "卡号或商户编码为空");
                }
                if (_cardContent.Length > 0 && !_cardContent.StartsWith(merchantCode, StringComparison.Ordinal))
                {
                    return (false, "非本商户卡");
                }
                _cardContent = merchantCode + cardNo;
                return (true, cardNo);
            }
        }

        public override (bool, string) ResetToEmptyCard(string merchantCode)
        {
            lock (_locker)
            {
                if (!Connected)
                {
                    return (false, "读卡器未连接");
                }
                if (_cardContent == null)
                {
                    return (false, "未检测到卡片");
                }
                if (_cardContent.Length > 0 && (string.IsNullOrEmpty(merchantCode) || !_cardContent.StartsWith(merchantCode, StringComparison.Ordinal)))
                {
                    return (false, "非本商户卡");
                }
                _cardContent = string.Empty;
                return (true, "已重置为空白卡");
            }
        }
    }
}
