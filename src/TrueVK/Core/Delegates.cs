namespace TrueVK.Core
{
    /// <summary>
    /// Response delegate
    /// </summary>
    public delegate void VKDelegate(IResponseVK response);
}
