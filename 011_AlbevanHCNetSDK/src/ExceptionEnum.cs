using System.ComponentModel;

namespace Albevan.HCNetSDK;

/// <summary>
/// 异常类型
/// </summary>
public enum ExceptionEnum : uint
{

    #region 通用异常定义

    /// <summary>
    ///  用户交互时异常（注册心跳超时，心跳间隔为2分钟）
    /// </summary>
    [Description("用户交互时异常（注册心跳超时，心跳间隔为2分钟） ")]
    EXCEPTION_EXCHANGE = 0x8000,

    /// <summary>
    /// 语音对讲异常
    /// </summary>
    [Description("语音对讲异常")]
    EXCEPTION_AUDIOEXCHANGE,

    /// <summary>
    ///  报警异常
    /// </summary>
    [Description("报警异常")]
    EXCEPTION_ALARM,

    /// <summary>
    ///  网络预览异常
    /// </summary>
    [Description("网络预览异常")]
    EXCEPTION_PREVIEW,

    /// <summary>
    ///  透明通道异常
    /// </summary>
    [Description("透明通道异常")]
    EXCEPTION_SERIAL,

    /// <summary>
    ///  预览时重连
    /// </summary>
    [Description("预览时重连")]
    EXCEPTION_RECONNECT,

    /// <summary>
    ///  报警时重连
    /// </summary>
    [Description("报警时重连")]
    EXCEPTION_ALARMRECONNECT,

    /// <summary>
    ///  透明通道重连
    /// </summary>
    [Description("透明通道重连")]
    EXCEPTION_SERIALRECONNECT,

    /// <summary>
    ///  透明通道重连成功
    /// </summary>
    [Description("透明通道重连成功")]
    SERIAL_RECONNECTSUCCESS,

    /// <summary>
    ///  回放异常
    /// </summary>
    [Description("回放异常")]
    EXCEPTION_PLAYBACK = 0x8010,

    /// <summary>
    ///  硬盘格式化
    /// </summary>
    [Description("硬盘格式化")]
    EXCEPTION_DISKFMT,

    /// <summary>
    ///  被动解码异常
    /// </summary>
    [Description("被动解码异常")]
    EXCEPTION_PASSIVEDECODE,

    /// <summary>
    ///  邮件测试异常
    /// </summary>
    [Description("邮件测试异常")]
    EXCEPTION_EMAILTEST,

    /// <summary>
    ///  备份异常
    /// </summary>
    [Description("备份异常")]
    EXCEPTION_BACKUP,

    /// <summary>
    ///  预览时重连成功
    /// </summary>
    [Description("预览时重连成功")]
    PREVIEW_RECONNECTSUCCESS,

    /// <summary>
    ///  报警时重连成功
    /// </summary>
    [Description("报警时重连成功")]
    ALARM_RECONNECTSUCCESS,

    /// <summary>
    ///  用户交互恢复
    /// </summary>
    [Description("用户交互恢复")]
    RESUME_EXCHANGE,

    /// <summary>
    ///  网络流量检测异常
    /// </summary>
    [Description("网络流量检测异常")]
    NETWORK_FLOWTEST_EXCEPTION,

    /// <summary>
    ///  图片预览重连
    /// </summary>
    [Description("图片预览重连")]
    EXCEPTION_PICPREVIEWRECONNECT = 0x8019,

    /// <summary>
    ///  图片预览重连成功
    /// </summary>
    [Description("图片预览重连成功")]
    PICPREVIEW_RECONNECTSUCCESS = 0x8020,

    /// <summary>
    ///  图片预览异常
    /// </summary>
    [Description("图片预览异常")]
    EXCEPTION_PICPREVIEW,

    /// <summary>
    ///  报警信息缓存已达上限
    /// </summary>
    [Description("报警信息缓存已达上限")]
    EXCEPTION_MAX_ALARM_INFO,

    /// <summary>
    ///  报警丢失
    /// </summary>
    [Description("报警丢失")]
    EXCEPTION_LOST_ALARM,

    /// <summary>
    ///  被动转码重连
    /// </summary>
    [Description("被动转码重连")]
    EXCEPTION_PASSIVETRANSRECONNECT,

    /// <summary>
    ///  被动转码重连成功
    /// </summary>
    [Description("被动转码重连成功")]
    PASSIVETRANS_RECONNECTSUCCESS,

    /// <summary>
    ///  被动转码异常
    /// </summary>
    [Description("被动转码异常")]
    EXCEPTION_PASSIVETRANS,

    /// <summary>
    ///  用户重登陆
    /// </summary>
    [Description("用户重登陆")]
    EXCEPTION_RELOGIN = 0x8040,

    /// <summary>
    ///  用户重登陆成功
    /// </summary>
    [Description("用户重登陆成功")]
    RELOGIN_SUCCESS,

    /// <summary>
    ///  被动解码重连
    /// </summary>
    [Description("被动解码重连")]
    EXCEPTION_PASSIVEDECODE_RECONNNECT,

    /// <summary>
    ///  集群报警异常
    /// </summary>
    [Description("集群报警异常")]
    EXCEPTION_CLUSTER_CS_ARMFAILED,

    /// <summary>
    ///  重登陆失败,停止重登陆
    /// </summary>
    [Description("重登陆失败,停止重登陆")]
    EXCEPTION_RELOGIN_FAILED,

    /// <summary>
    ///  关闭预览重连功能
    /// </summary>
    [Description("关闭预览重连功能")]
    EXCEPTION_PREVIEW_RECONNECT_CLOSED,

    /// <summary>
    ///  关闭报警重连功能
    /// </summary>
    [Description("关闭报警重连功能")]
    EXCEPTION_ALARM_RECONNECT_CLOSED,

    /// <summary>
    ///  关闭透明通道重连功能
    /// </summary>
    [Description("关闭透明通道重连功能")]
    EXCEPTION_SERIAL_RECONNECT_CLOSED,

    /// <summary>
    ///  关闭回显重连功能
    /// </summary>
    [Description("关闭回显重连功能")]
    EXCEPTION_PIC_RECONNECT_CLOSED,

    /// <summary>
    ///  关闭被动解码重连功能
    /// </summary>
    [Description("关闭被动解码重连功能")]
    EXCEPTION_PASSIVE_DECODE_RECONNECT_CLOSED,

    /// <summary>
    ///  关闭被动转码重连功能
    /// </summary>
    [Description("关闭被动转码重连功能")]
    EXCEPTION_PASSIVE_TRANS_RECONNECT_CLOSED,

    #endregion
}
