using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.POS.Cores
{
    public partial class WeightUtils
    {
        /// <summary>
        /// 映拓系列：发送去皮命令（55 AA 帧：长度 02、命令 03、校验 = 长度 + 命令，与取重命令 55 AA 02 67 69 同一帧格式）；
        /// 命令发出即返回 true，不等秤的应答
        /// </summary>
        private bool PeelSkinYT()
        {
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
                    if (serialPort.IsOpen)
                    {
                        _peelSkinResult = serialPort.Send(new byte[] { 0x55, 0xAA, 0x02, 0x03, 0x05 });
                    }
                    else
                    {
                        LogUtil.Error($"去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"去皮异常");
            }
            finally
            {
                if (serialPort != null && !serialPort.IsOpen)
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
            }
            return _peelSkinResult;
        }
    }
}
