namespace DALLALIN.RMS.Models.ViewModels.Sys
{
    /// <summary>
    /// 发往云端的请求体：业务数据放在 Data 中
    /// </summary>
    public class Req<T>
    {
        public Req(T data)
        {
            Data = data;
        }

        /// <summary>
        /// 业务数据
        /// </summary>
        public T Data { get; set; }
    }
}
