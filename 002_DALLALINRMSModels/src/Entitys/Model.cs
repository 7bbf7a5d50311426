namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 模型抽象父类
/// </summary>
public abstract class Model
{ }
