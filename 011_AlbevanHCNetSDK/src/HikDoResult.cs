namespace Albevan.HCNetSDK;

/// <summary> 海康SDK操作反馈消息 </summary>
public record HikDoResult
{
    public bool Success { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// Holds the payload: login id, image bytes, handle or progress, depending on the call.
    /// </summary>
    public object Data { get; set; }

    /// <summary> 设置是否成功 </summary>
    public HikDoResult(bool res)
    {
        Success = res;
    }

    /// <summary> 设置是否成功和消息 </summary> 
    public HikDoResult(bool res, string message)
    {
        Success = res;
        Message = message;
    }

    /// <summary> 设置返回的结果和数据 </summary>
    public HikDoResult(object data)
    {
        Success = true;
        Data = data;
    }

    /// <summary>
    /// With no arguments the result counts as success, with no message or data.
    /// </summary>
    public HikDoResult()
    {
        Success = true;
    }
}
