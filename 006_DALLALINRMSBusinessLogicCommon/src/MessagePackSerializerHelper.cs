using MessagePack;
using MessagePack.Resolvers;

namespace DALLALIN.RMS.BusinessLogicCommon;

/// <summary>
/// MessagePack 序列化（无需特性标注的类型按属性名序列化）
/// </summary>
public static class MessagePackSerializerHelper
{
    /// <summary>
    /// 序列化为 MessagePack 字节
    /// </summary>
    public static byte[] MessagePackSerialize<T>(T value)
    {
        return MessagePackSerializer.Serialize(value, ContractlessStandardResolver.Options);
    }
}
