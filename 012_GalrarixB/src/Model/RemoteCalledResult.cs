namespace Galrarix.B.Model
{
    /// <summary>
    /// 远程调用返回结果对象
    /// </summary>
    class RemoteCalledResult
    {
    }
}
