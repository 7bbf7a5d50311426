namespace DALLALIN.RMS.WinService.Cores.ApiBiz.WebApiCloudPosVModels
{
    /// <summary>
    /// 模型基类
    /// </summary>
    public class BaseModel
    {
    }
}
