namespace DALLALIN.RMS.POS.Cores.Models
{
    //基本的支付完成事件事件参数
    public class BasePayEventArgs
    {
        //操作员ID
        public long OperatorId { get; set; }

        //操作员名称
        public string OperatorName { get; set; }
    }
}
