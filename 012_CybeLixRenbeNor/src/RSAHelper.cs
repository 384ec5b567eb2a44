namespace CybeLix.RenbeNor
{
    /// <summary>
    /// RSA 帮助类：在容器中注册为单例，程序中没有调用它的成员
    /// </summary>
    public class RSAHelper
    {
    }
}
