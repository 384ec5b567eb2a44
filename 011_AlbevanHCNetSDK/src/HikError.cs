using System.ComponentModel;

namespace Albevan.HCNetSDK;

/// <summary>
/// The underlying type is uint, so a raw error code read back as an unsigned integer can be cast
/// straight to this enum. Most members take no explicit value and get the previous member's value
/// plus one. Their order therefore is their numeric value: inserting, deleting or reordering a
/// member in a run renumbers every implicit member after it, up to the next explicit "= n". Where a
/// code is cast that no member defines, the cast still succeeds, but the value has no name and no
/// Description.
/// </summary>
public enum HikError : uint
{
    /// <summary>
    /// Zero means success and carries an empty Description. A caller that shows the Description of
    /// a successful result gets an empty string rather than a message.
    /// </summary>
    [Description("")]NET_DVR_NOERROR = 0,//no error//0//没有错误
    /// <summary>
    /// From here each member is one more than the one before. This one is 1 and the run continues
    /// unbroken up to 114, matching the numbers in the trailing comments.
    /// </summary>
    [Description("用户名密码错误")]NET_DVR_PASSWORD_ERROR,//user name or password error//1//用户名密码错误
    [Description("权限不足，请检查通道号")]NET_DVR_NOENOUGHPRI,//no permission//2//权限不足
    [Description("没有初始化异常,请重新播放")]NET_DVR_NOINIT,//hanve not initialized//3//没有初始化
    [Description("通道号错误")]NET_DVR_CHANNEL_ERROR,//cannonical channel number//4//通道号错误
    [Description("连接到DVR的客户端个数超过最大")]NET_DVR_OVER_MAXLINK,//beyond max number of user's links//5//超出服务器最大连接数
    [Description("版本不匹配")]NET_DVR_VERSIONNOMATCH,//version mismatch//6//版本不匹配
    [Description("连接服务器失败")]NET_DVR_NETWORK_FAIL_CONNECT,//connecting to server failed//7//连接服务器失败
    [Description("向服务器发送失败")]NET_DVR_NETWORK_SEND_ERROR,//error in sending data//8//向服务器发送失败
    [Description("从服务器接收数据失败")]NET_DVR_NETWORK_RECV_ERROR,//error in receiving data//9//从服务器接收数据失败
    [Description("从服务器接收数据超时")]NET_DVR_NETWORK_RECV_TIMEOUT,//receiving data timeout//10//从服务器接收数据超时
    [Description("传送的数据有误")]NET_DVR_NETWORK_ERRORDATA,//transmitted data error//11//传送的数据有误
    [Description("调用次序错误")]NET_DVR_ORDER_ERROR,//invalid calling order//12//调用次序错误
    [Description("无此权限")]NET_DVR_OPERNOPERMIT,//Permission Denied//13//无此权限
    [Description("DVR命令执行超时")]NET_DVR_COMMANDTIMEOUT,//sending command timeout//14//DVR命令执行超时
    [Description("串口号错误")]NET_DVR_ERRORSERIALPORT,//serial port number is invalid//15//串口号错误
    [Description("报警端口错误")]NET_DVR_ERRORALARMPORT,//alarm port number is invalid//16//报警端口错误
    /// <summary>
    /// Several Descriptions repeat under different codes, for example the text here also appears at
    /// 403 and 603. Text alone cannot tell these codes apart, so keep the numeric value when
    /// logging.
    /// </summary>
    [Description("参数错误")]NET_DVR_PARAMETER_ERROR,//invalid parameter//17//参数错误
    [Description("服务器通道处于错误状态")]NET_DVR_CHAN_EXCEPTION,//the channel of server is in error status//18//服务器通道处于错误状态
    [Description("没有硬盘")]NET_DVR_NODISK,//error in sending to hard disk number//19//没有硬盘
    [Description("硬盘号错误")]NET_DVR_ERRORDISKNUM,//invalid hard disk number//20//硬盘号错误
    [Description("服务器硬盘满")]NET_DVR_DISK_FULL,//server hard disk is full//21//服务器硬盘满
    [Description("服务器硬盘出错")]NET_DVR_DISK_ERROR,//error occured in server hard disk//22//服务器硬盘出错
    /// <summary>
    /// The Description and the trailing comments differ slightly in places, as here. The
    /// Description attribute is the text attached to the value; the trailing comments are not part
    /// of the compiled enum.
    /// </summary>
    [Description("服务器不支持")]NET_DVR_NOSUPPORT,//server does not support//23//不支持（服务器不支持）
    [Description("服务器忙")]NET_DVR_BUSY,//server is busy//24//服务器忙
    [Description("服务器修改不成功")]NET_DVR_MODIFY_FAIL,//server modification failed//25//服务器修改不成功
    [Description("密码输入格式不正确")]NET_DVR_PASSWORD_FORMAT_ERROR,//password format invalid//26//密码输入格式不正确
    [Description("硬盘正在格式化，不能启动操作")]NET_DVR_DISK_FORMATING,//hard disk is formatting, can not start operation//27//硬盘正在格式化，不能启动操作
    [Description("DVR资源不足")]NET_DVR_DVRNORESOURCE,//DVR resources are insufficient//28//DVR资源不足
    [Description("DVR操作失败")]NET_DVR_DVROPRATEFAILED,//DVR operation failure//29//DVR操作失败
    [Description("打开PC声音失败")]NET_DVR_OPENHOSTSOUND_FAIL,//open host sound failure//30//打开PC声音失败
    [Description("服务器语音对讲被占用")]NET_DVR_DVRVOICEOPENED,//server Voice Talk is occupied//31//服务器语音对讲被占用
    [Description("时间输入不正确")]NET_DVR_TIMEINPUTERROR,//time input is not correct//32//时间输入不正确
    [Description("回放时服务器没有指定的文件")]NET_DVR_NOSPECFILE,//the server has no file to search//33//回放时服务器没有指定的文件
    [Description("创建文件出错")]NET_DVR_CREATEFILE_ERROR,//create file error//34//创建文件出错
    [Description("打开文件出错")]NET_DVR_FILEOPENFAIL,//open file error//35//打开文件出错
    [Description("上次的操作还没有完成")]NET_DVR_OPERNOTFINISH,//last operation not finished//36//上次的操作还没有完成
    [Description("获取当前播放的时间出错")]NET_DVR_GETPLAYTIMEFAIL,//get play time error//37//获取当前播放的时间出错
    [Description("播放出错")]NET_DVR_PLAYFAIL,//play back error//38//播放出错
    [Description("文件格式不正确")]NET_DVR_FILEFORMAT_ERROR,//file format is not correct//39//文件格式不正确
    [Description("路径错误")]NET_DVR_DIR_ERROR,//path error//40//路径错误
    [Description("资源分配错误")]NET_DVR_ALLOC_RESOURCE_ERROR,//allocate resource error//41//资源分配错误
    [Description("声卡模式错误")]NET_DVR_AUDIO_MODE_ERROR,//sound card mode error//42//声卡模式错误
    [Description("缓冲区太小")]NET_DVR_NOENOUGH_BUF,//buffer is not large enough//43//缓冲区太小
    [Description("创建SOCKET出错")]NET_DVR_CREATESOCKET_ERROR,//create SOCKET error//44//创建SOCKET出错
    [Description("设置SOCKET出错")]NET_DVR_SETSOCKET_ERROR,//set SOCKET error//45//设置SOCKET出错
    [Description("个数达到最大")]NET_DVR_MAX_NUM,//the number of error//46//个数达到最大
    [Description("用户不存在")]NET_DVR_USERNOTEXIST,//user does not exist//47//用户不存在
    [Description("写FLASH出错")]NET_DVR_WRITEFLASHERROR,//write FLASH error//48//写FLASH出错
    [Description("DVR升级失败")]NET_DVR_UPGRADEFAIL,//DVR upgrade failed//49//DVR升级失败
    [Description("解码卡已经初始化过")]NET_DVR_CARDHAVEINIT,//decode card is already initialized//50//解码卡已经初始化过
    [Description("调用播放库中某个函数失败")]NET_DVR_PLAYERFAILED,//call player lib function failure//51//调用播放库中某个函数失败
    [Description("设备端用户数达到最大")]NET_DVR_MAX_USERNUM,//device number is highest posible//52//设备用户数达到最大
    [Description("获得客户端的IP地址或物理地址失败")]NET_DVR_GETLOCALIPANDMACFAIL,//acquire client IP address and Mac address failure//53//获得客户端的IP地址或物理地址失败
    [Description("该通道没有编码")]NET_DVR_NOENCODEING,//this channel has not got encoding//54//该通道没有编码
    [Description("IP地址不匹配")]NET_DVR_IPMISMATCH,//IP does not match//55//IP地址不匹配
    [Description("MAC地址不匹配")]NET_DVR_MACMISMATCH,//MAC does not match//56//MAC地址不匹配
    [Description("升级文件语言不匹配")]NET_DVR_UPGRADELANGMISMATCH,//language of upgrade file does not match//57//升级文件语言不匹配
    [Description("播放器路数达到最大")]NET_DVR_MAX_PLAYERPORT,//player channel reach to the max//58//播放器路数达到最大
    [Description("备份设备中没有足够空间进行备份")]NET_DVR_NOSPACEBACKUP,//the backup device has not enough space//59//备份设备中没有足够空间进行备份
    [Description("没有找到指定的备份设备")]NET_DVR_NODEVICEBACKUP,//can no find the appointed backup device//60//没有找到指定的备份设备
    [Description("图像素位数不符，限24色")]NET_DVR_PICTURE_BITS_ERROR,//picture bit map is not 24//61//图像素位数不符，限24色
    /// <summary>
    /// The limits in this text (128*256 pixels here, 100K and 24-bit on the neighbouring members)
    /// are part of the user-facing message only. Nothing in this enum enforces them.
    /// </summary>
    [Description("图片高*宽超限， 限128*256")]NET_DVR_PICTURE_DIMENSION_ERROR,//picture hight bigger than 128 and width bigger than 256//62//图片高*宽超限， 限128*256
    [Description("图片大小超限，限100K")]NET_DVR_PICTURE_SIZ_ERROR,//picture size bigger than 100K//63//图片大小超限，限100K
    [Description("载入当前目录下Player Sdk出错")]NET_DVR_LOADPLAYERSDKFAILED,//error in loading current Player Sdk//64//载入当前目录下Player Sdk出错
    [Description("找不到Player Sdk中某个函数入口")]NET_DVR_LOADPLAYERSDKPROC_ERROR,//can not find function in Player Sdk//65//找不到Player Sdk中某个函数入口
    [Description("载入当前目录下DSsdk出错")]NET_DVR_LOADDSSDKFAILED,//error in loading DsSdk in current directory//66//载入当前目录下DSsdk出错
    [Description("找不到DsSdk中某个函数入口")]NET_DVR_LOADDSSDKPROC_ERROR,//can not find function in DsSdk//67//找不到DsSdk中某个函数入口
    [Description("调用硬解码库DsSdk中某个函数失败")]NET_DVR_DSSDK_ERROR,//error in calling function in DsSdk//68//调用硬解码库DsSdk中某个函数失败
    [Description("声卡被独占")]NET_DVR_VOICEMONOPOLIZE,//sound card is exclusived//69//声卡被独占
    [Description("加入多播组失败")]NET_DVR_JOINMULTICASTFAILED,//join multicast group failure//70//加入多播组失败
    [Description("建立日志文件目录失败")]NET_DVR_CREATEDIR_ERROR,//fail to set up log file directory//71//建立日志文件目录失败
    [Description("绑定套接字失败")]NET_DVR_BINDSOCKET_ERROR,//fail to bind socket//72//绑定套接字失败
    /// <summary>
    /// The value is implicit. Because the run from 1 is unbroken, this is 73, as the trailing
    /// comment says.
    /// </summary>
    [Description("socket连接中断，此错误通常是由于连接中断或目的地不可达")]NET_DVR_SOCKETCLOSE_ERROR,//the socket is broken, this error is usually caused by the network being disconnected or the destination being unreachable//73//socket连接中断，此错误通常是由于连接中断或目的地不可达
    [Description("注销时用户ID正在进行某操作")]NET_DVR_USERID_ISUSING,//user ID is in use when canceling//74//注销时，用户ID正在进行某操作
    [Description("监听失败")]NET_DVR_SOCKETLISTEN_ERROR,//fail to monitor//75//监听失败
    [Description("程序异常")]NET_DVR_PROGRAM_EXCEPTION,//program exception//76//程序异常
    [Description("写文件失败")]NET_DVR_WRITEFILE_FAILED,//fail to write file//77//写文件失败
    [Description("禁止格式化只读硬盘")]NET_DVR_FORMAT_READONLY,//try to format read-only disk//78//禁止格式化只读硬盘
    [Description("用户配置结构中存在相同的用户名")]NET_DVR_WITHSAMEUSERNAME,//there are the same user name in the user configuration structure//79//用户配置结构中存在相同的用户名
    [Description("导入参数时设备型号不匹配")]NET_DVR_DEVICETYPE_ERROR,//the device type mismatch when importing parameters//80//导入参数时，设备型号不匹配
    [Description("导入参数时语言不匹配")]NET_DVR_LANGUAGE_ERROR,//the language mismatch when importing parameters//81//导入参数时，语言不匹配
    [Description("导入参数时软件版本不匹配")]NET_DVR_PARAVERSION_ERROR,//software version mismatch//82//导入参数时，软件版本不匹配
    [Description("预览时外接IP通道不在线")]NET_DVR_IPCHAN_NOTALIVE,//IP channel is outline while previewing//83//预览时，外接IP通道不在线
    [Description("加载高清IPC通讯库StreamTransClient.dll失败")]NET_DVR_RTSP_SDK_ERROR,//failed to load library StreamTransClient.dll//84//加载高清IPC通讯库StreamTransClient.dll失败
    [Description("加载转码库失败")]NET_DVR_CONVERT_SDK_ERROR,//failed to load transcoding library//85//加载转码库失败
    [Description("超出最大的ip接入通道数")]NET_DVR_IPC_COUNT_OVERFLOW,//beyond the maximum number of IP access channel//86//超出最大的ip接入通道数
    [Description("添加录像标签或者其他操作超出最多支持的个数")]NET_DVR_MAX_ADD_NUM,//Adding video tag or other operations is bigger than supporting//87//添加录像标签或者其他操作超出最多支持的个数
    [Description("图像增强仪,参数模式错误")]NET_DVR_PARAMMODE_ERROR,//image intensifier parameters mode error//88//图像增强仪,参数模式错误
    [Description("码分器不在线")]NET_DVR_CODESPITTER_OFFLINE,//code divider is offline//89//码分器不在线
    [Description("设备正在备份")]NET_DVR_BACKUP_COPYING,//device is backing-up//90//设备正在备份
    [Description("通道不支持该操作")]NET_DVR_CHAN_NOTSUPPORT,//channel does not support//91//通道不支持该操作
    [Description("高度线位置太集中或长度线不够倾斜")]NET_DVR_CALLINEINVALID,//Calibration line calibration invalid, calibration line is too concentrated or height line is not deep enough//92//高度线位置太集中或长度线不够倾斜
    [Description("取消标定冲突，如果设置了规则及全局的实际大小尺寸过滤")]NET_DVR_CALCANCELCONFLICT,//cancel calibration conflict if setting the rules and global real size//93//取消标定冲突，如果设置了规则及全局的实际大小尺寸过滤
    [Description("标定点超出范围")]NET_DVR_CALPOINTOUTRANGE,//calibration point out of range//94//标定点超出范围
    [Description("尺寸过滤器不符合要求")]NET_DVR_FILTERRECTINVALID,//size filter does not meet the requirements//95//尺寸过滤器不符合要求
    [Description("设备没有注册到ddns上")]NET_DVR_DDNS_DEVOFFLINE,//device has no registered to ddns//96//设备没有注册到ddns上
    /// <summary>
    /// This Description starts with a space, and so does the one for 157. Code that compares or
    /// trims Description strings sees that leading space.
    /// </summary>
    [Description(" DDNS 服务器内部错误")]NET_DVR_DDNS_INTER_ERROR,//DDNS server internal error//97// DDNS 服务器内部错误
    [Description("此功能不支持该操作系统")]NET_DVR_FUNCTION_NOT_SUPPORT_OS,//function does not support the OS//98//此功能不支持该操作系统
    [Description("解码通道绑定显示输出次数受限")]NET_DVR_DEC_CHAN_REBIND,//limited times for decode channel's binding display output//99//解码通道绑定显示输出次数受限
    [Description("加载当前目录下的语音对讲库失败")]NET_DVR_INTERCOM_SDK_ERROR,//voice Intercom library failed to load//100//加载当前目录下的语音对讲库失败
    [Description("没有正确的升级包")]NET_DVR_NO_CURRENT_UPDATEFILE,//no correct update packages//101//没有正确的升级包
    [Description("用户还没登录成功")]NET_DVR_USER_NOT_SUCC_LOGIN,//user login is not successful//102//用户还没登录成功
    [Description("正在使用日志开关文件")]NET_DVR_USE_LOG_SWITCH_FILE,//using the log switch file//103//正在使用日志开关文件
    [Description("端口池中用于绑定的端口已耗尽")]NET_DVR_POOL_PORT_EXHAUST,//port being used for binding is exhausted//104//端口池中用于绑定的端口已耗尽
    [Description("码流封装格式错误")]NET_DVR_PACKET_TYPE_NOT_SUPPORT,//not supporting the packaging format//105//码流封装格式错误
    [Description("IP接入配置时IPID有误")]NET_DVR_IPPARA_IPID_ERROR,//configure IPID error while IP access it//106//IP接入配置时IPID有误
    [Description("预览组件加载失败")]NET_DVR_LOAD_HCPREVIEW_SDK_ERROR,//preview component is loaded unsuccessfully//107//预览组件加载失败
    [Description("语音组件加载失败")]NET_DVR_LOAD_HCVOICETALK_SDK_ERROR,//voice talk component is loaded unsuccessfully//108//语音组件加载失败
    [Description("报警组件加载失败")]NET_DVR_LOAD_HCALARM_SDK_ERROR,//alarm component is loaded unsuccessfully//109//报警组件加载失败
    [Description("回放组件加载失败")]NET_DVR_LOAD_HCPLAYBACK_SDK_ERROR,//playback component is loaded unsuccessfully//110//回放组件加载失败
    [Description("显示组件加载失败")]NET_DVR_LOAD_HCDISPLAY_SDK_ERROR,//display component is loaded unsuccessfully//111//显示组件加载失败
    [Description("行业应用组件加载失败")]NET_DVR_LOAD_HCINDUSTRY_SDK_ERROR,//industry uses component is loaded unsuccessfully//112//行业应用组件加载失败
    [Description("通用配置管理组件加载失败")]NET_DVR_LOAD_HCGENERALCFGMGR_SDK_ERROR,//the general configuration management component is loaded unsuccessfully//113//通用配置管理组件加载失败
    [Description("设备配置核心组件加载失败")]NET_DVR_LOAD_HCCOREDEVCFG_SDK_ERROR,//device configuration core component is loaded unsuccessfully//114//设备配置核心组件加载失败
    /// <summary>
    /// The explicit value restarts numbering here, so 115 to 120 have no member. Casting 117 to
    /// HikError gives an unnamed value. The following members continue implicitly as 122 to 128.
    /// </summary>
    [Description("单独加载组件时，组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH = 121,//when loading component separately, the component and core versions is unmatched//121//单独加载组件时，组件与core版本不匹配
    [Description("预览组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCPREVIEW,//preview component and core version is unmatched//122//预览组件与core版本不匹配
    [Description("语音组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCVOICETALK,//voice component and core version is unmatched//123//语音组件与core版本不匹配
    [Description("报警组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCALARM,//alarm component and core version is unmatched//124//报警组件与core版本不匹配
    [Description("回放组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCPLAYBACK,//playback component and core version is unmatched//125//回放组件与core版本不匹配
    [Description("显示组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCDISPLAY,//display component and core version is unmatched//126//显示组件与core版本不匹配
    [Description("行业应用组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCINDUSTRY,//industry uses component and core version is unmatched//127//行业应用组件与core版本不匹配
    [Description("通用配置管理组件与core版本不匹配")]NET_DVR_CORE_VER_MISMATCH_HCGENERALCFGMGR,//the general configuration management component and core version is unmatched//128//通用配置管理组件与core版本不匹配
    /// <summary>
    /// 129 to 135 have no member. This run continues implicitly from 136 to 142.
    /// </summary>
    [Description("预览组件与HCNetSDK版本不匹配")]NET_DVR_COM_VER_MISMATCH_HCPREVIEW = 136,//preview component and HCNetSDK version is unmatched//136//预览组件与HCNetSDK版本不匹配
    [Description("语音组件与HCNetSDK版本不匹配")]NET_DVR_COM_VER_MISMATCH_HCVOICETALK,//voice talk component and HCNetSDK version is unmatched//137//语音组件与HCNetSDK版本不匹配
    [Description("报警组件与HCNetSDK版本不匹配")]NET_DVR_COM_VER_MISMATCH_HCALARM,//alarm component and HCNetSDK version is unmatched//138//报警组件与HCNetSDK版本不匹配
    [Description("回放组件与HCNetSDK版本不匹配")]NET_DVR_COM_VER_MISMATCH_HCPLAYBACK,//playback component and HCNetSDK version is unmatched//139//回放组件与HCNetSDK版本不匹配
    [Description("显示组件与HCNetSDK版本不匹配")]NET_DVR_COM_VER_MISMATCH_HCDISPLAY,//display component and HCNetSDK version is unmatched//140//显示组件与HCNetSDK版本不匹配
    [Description("行业应用组件不匹配")]NET_DVR_COM_VER_MISMATCH_HCINDUSTRY,//industry uses component and HCNetSDK version is unmatched//141//行业应用组件不匹配
    [Description("通用配置管理组件与HCNetSDK版本不匹配")]NET_DVR_COM_VER_MISMATCH_HCGENERALCFGMGR,//the general configuration management component and HCNetSDK version is unmatched//142//通用配置管理组件与HCNetSDK版本不匹配
    /// <summary>
    /// Explicit 150. The next member is set to 152 explicitly, so 151 is undefined.
    /// </summary>
    [Description("别名重复")]NET_DVR_ALIAS_DUPLICATE = 150,//duplicated alias//150//别名重复
    [Description("用户名不存在")]NET_DVR_USERNAME_NOT_EXIST = 152,//user name is not existing//152//用户名不存在
    /// <summary>
    /// Implicit run from 153 to 158. 159 to 164 are undefined until the explicit 165 below.
    /// </summary>
    [Description("用户名被锁定")]NET_ERR_USERNAME_LOCKED,//the user name is locked//153//用户名被锁定
    [Description("无效用户ID")]NET_DVR_INVALID_USERID,//INVALID USED ID//154//无效用户ID
    [Description("登录版本低")]NET_DVR_LOW_LOGIN_VERSION,//login version too low//155//登录版本低
    [Description("加载libeay32.dll库失败")]NET_DVR_LOAD_LIBEAY32_DLL_ERROR,//load library libeay32.dll failed//156//加载libeay32.dll库失败
    [Description(" 加载ssleay32.dll库失败")]NET_DVR_LOAD_SSLEAY32_DLL_ERROR,//load library ssleay32.dll failed//157// 加载ssleay32.dll库失败
    [Description("加载libiconv.dll库失败")]NET_ERR_LOAD_LIBICONV,//failed to load libiconv.dll//158//加载libiconv.dll库失败
    /// <summary>
    /// Implicit run from 165 to 184. Its end must stay below 200, where the next explicit value
    /// starts. If it reached 200, two names would share one value and a value-to-name lookup could
    /// return either.
    /// </summary>
    [Description("连接测试服务器失败")]NET_DVR_TEST_SERVER_FAIL_CONNECT = 165,//failed to connect the test server//165//连接测试服务器失败
    [Description("服务器挂载目录失败")]NET_DVR_NAS_SERVER_INVALID_DIR,//NAS server mounts the directory failed//166//服务器挂载目录失败
    [Description("NAS服务器挂载目录失败，没有权限")]NET_DVR_NAS_SERVER_NOENOUGH_PRI,//NAS server mounts the directory failed, no enough privilege//167//NAS服务器挂载目录失败，没有权限
    /// <summary>
    /// The Description ends with a comma and a space, as the trailing comment does. Callers that
    /// append their own punctuation get both.
    /// </summary>
    [Description("服务器使用域名,但是没有配置DNS,可能造成域名无效, ")]NET_DVR_EMAIL_SERVER_NOT_CONFIG_DNS,//server uses the domain name, but the server is not configured with DNS, this may cause illegal domain name//168//服务器使用域名，但是没有配置DNS，可能造成域名无效，
    [Description("没有配置网关，可能造成发送邮件失败")]NET_DVR_EMAIL_SERVER_NOT_CONFIG_GATEWAY,//server is not configured with DNS, this may cause E-mail failing to send//169//没有配置网关，可能造成发送邮件失败
    [Description("用户名密码不正确，测试服务器的用户名或密码错误")]NET_DVR_TEST_SERVER_PASSWORD_ERROR,//testing server's username or password is not correct//170//用户名密码不正确，测试服务器的用户名或密码错误
    [Description("设备和smtp服务器交互异常")]NET_DVR_EMAIL_SERVER_CONNECT_EXCEPTION_WITH_SMTP,//exception appeared when device and SMTP server's interaction//171//设备和smtp服务器交互异常
    [Description("FTP服务器创建目录失败")]NET_DVR_FTP_SERVER_FAIL_CREATE_DIR,//FTP server creating directory failed //172//FTP服务器创建目录失败
    [Description("FTP服务器没有写入权限")]NET_DVR_FTP_SERVER_NO_WRITE_PIR,//FTP server has no write privilege//173//FTP服务器没有写入权限
    [Description("IP冲突")]NET_DVR_IP_CONFLICT,//IP confliction//174//IP冲突
    [Description("存储池空间已满")]NET_DVR_INSUFFICIENT_STORAGEPOOL_SPACE,//Storage pool's space is full//175//存储池空间已满
    [Description("云服务器存储池无效，没有配置存储池或者存储池ID错误")]NET_DVR_STORAGEPOOL_INVALID,//Cloud storage pool is invalid, not existing or ID error//176//存储池无效，没有配置存储池或者存储池ID错误
    [Description("生效需要重启")]NET_DVR_EFFECTIVENESS_REBOOT,//restart to make configuration valid//177//生效需要重启
    [Description("断网续传布防连接已经存在")]NET_ERR_ANR_ARMING_EXIST,//ANR arming connection already exists//178//断网续传布防连接已经存在
    [Description("断网续传上传连接已经存在")]NET_ERR_UPLOADLINK_EXIST,//ANR upload connection already exists//179//断网续传上传连接已经存在
    [Description("导入文件格式不正确")]NET_ERR_INCORRECT_FILE_FORMAT,//invalid import file format//180//导入文件格式不正确
    [Description("导入文件内容不正确")]NET_ERR_INCORRECT_FILE_CONTENT,//invalid import file content//181//导入文件内容不正确
    [Description("HRUDP连接数超过设备限制")]NET_ERR_MAX_HRUDP_LINK,//exceeded max. number of connect//182//HRUDP连接数超过设备限制
    [Description("已达到端口复用最大数目")]NET_SDK_ERR_MAX_PORT_MULTIPLEX,//The max multiplexing port limit reached//183//已达到端口复用最大数目
    [Description("创建端口复用失败")]NET_SDK_ERR_CREATE_PORT_MULTIPLEX,//failed to create port multiplexing//184//创建端口复用失败
    /// <summary>
    /// The disk-array codes run implicitly from 200 to 240. Some trailing comments omit the number,
    /// so count from here to find a value.
    /// </summary>
    [Description("名称已存在")]NET_DVR_NAME_NOT_ONLY = 200,//Name already exists//200//名称已存在
    [Description("阵列达到上限")]NET_DVR_OVER_MAX_ARRAY,//Array number reached the upper limit//201//阵列已达到上限
    [Description("虚拟磁盘达到上限")]NET_DVR_OVER_MAX_VD,//VD number reached the upper limit//202//虚拟磁盘已达到上限
    [Description("虚拟磁盘槽位已满")]NET_DVR_VD_SLOT_EXCEED,//Not enough VD space//203//虚拟磁盘槽位已满
    [Description("重建阵列所需物理磁盘状态错误")]NET_DVR_PD_STATUS_INVALID,//PD status is invalid when create array//204//重建阵列所需物理磁盘状态错误
    [Description("重建阵列所需物理磁盘为指定热备")]NET_DVR_PD_BE_DEDICATE_SPARE,//PD is designated as hot spare when create array//205//重建阵列所需物理磁盘为指定热备盘
    [Description("重建阵列所需物理磁盘非空闲")]NET_DVR_PD_NOT_FREE,//PD is not free when reinstall array//206//重建阵列所需物理磁盘非空闲
    [Description("不能从当前的阵列类型迁移到新的阵列类型")]NET_DVR_CANNOT_MIG2NEWMODE,//Cannot change current array type to new array type//207
    [Description("迁移操作已暂停")]NET_DVR_MIG_PAUSE,//Pause migration operation//208//迁移操作已暂停
    [Description("正在执行的迁移操作已取消")]NET_DVR_MIG_CANCEL,//Cancel operation on going//209//正在执行的迁移操作已取消
    [Description("阵列上存在虚拟磁盘，无法删除阵列")]NET_DVR_EXIST_VD,//VD exists in array//210//阵列上存在虚拟磁盘，无法删除阵列
    /// <summary>
    /// 211. The trailing comment on this member ends in a full-width full stop after the number;
    /// the value is still the implicit 211.
    /// </summary>
    [Description("对象物理磁盘为虚拟磁盘组成部分且工作正常")]NET_DVR_TARGET_IN_LD_FUNCTIONAL,//If the target physical disks are normal and part of the virtual disk//211。
    [Description("指定的物理磁盘被分配为虚拟磁盘")]NET_DVR_HD_IS_ASSIGNED_ALREADY,//If the specified physical disk has been allocated to a virtual disk//212
    [Description("物理磁盘数量与指定的RAID等级不匹配")]NET_DVR_INVALID_HD_COUNT,//Invalid physical disk count with specified RAID level//213
    [Description("阵列正常，无法重建")]NET_DVR_LD_IS_FUNCTIONAL,//If the array is normal, can not reconstruction//214//阵列正常，无法重建
    [Description("存在正在执行的后台任务")]NET_DVR_BGA_RUNNING,//If it has a background task in progress//215
    /// <summary>
    /// This member has no trailing comment. Counting implicitly from 200, its value is 216.
    /// </summary>
    [Description("无法用ATAPI盘创建虚拟磁盘")]NET_DVR_LD_NO_ATAPI,
    [Description("阵列无需迁移")]NET_DVR_MIGRATION_NOT_NEED,//Array does not require migration//217//阵列无需迁移
    [Description("物理磁盘不属于同意类型")]NET_DVR_HD_TYPE_MISMATCH,//PD type mismatch//218//物理磁盘不属于同意类型
    [Description("无虚拟磁盘，无法进行此项操作")]NET_DVR_NO_LD_IN_DG,//No virtual disk, unable to perform the operation//219
    [Description("磁盘空间过小，无法被指定为热备盘")]NET_DVR_NO_ROOM_FOR_SPARE,//The physical disk space is too small to allow specified to be the hot spare//220
    [Description("磁盘已被分配为某阵列热备盘")]NET_DVR_SPARE_IS_IN_MULTI_DG,//Physical disk has been designated as a hot spare//221
    [Description("阵列缺少盘")]NET_DVR_DG_HAS_MISSING_PD,//Array disk missing//222
    [Description("名称为空")]NET_DVR_NAME_EMPTY,//User name is null//223
    [Description("输入参数有误")]NET_DVR_INPUT_PARAM,//Wrong input parameter//224
    [Description("物理磁盘不可用")]NET_DVR_PD_NOT_AVAILABLE,//Physical disk unusable//225
    [Description("阵列不可用")]NET_DVR_ARRAY_NOT_AVAILABLE,//Array unusable//226
    [Description("物理磁盘数不正确")]NET_DVR_PD_COUNT,//Wrong number of physical disk//227
    [Description("虚拟磁盘太小")]NET_DVR_VD_SMALL,//VD capacity is too small//228
    [Description("不存在")]NET_DVR_NO_EXIST,//Not existing//229
    [Description("不支持该操作")]NET_DVR_NOT_SUPPORT,//Does not support the operation//230//不支持该操作
    [Description("阵列状态不是正常状态")]NET_DVR_NOT_FUNCTIONAL,//Array status is not normal//231
    [Description("虚拟磁盘设备节点不存在")]NET_DVR_DEV_NODE_NOT_FOUND,//VD device node not exist//232
    /// <summary>
    /// The Description and the Chinese trailing comment give different wording for 233. Only the
    /// Description is attached to the value.
    /// </summary>
    [Description("槽位达到上限")]NET_DVR_SLOT_EXCEED,//Slot upper limit reached//233//超出物理磁盘上限
    [Description("阵列上不存在虚拟磁盘")]NET_DVR_NO_VD_IN_ARRAY,//No logical disk exists on the array//234
    [Description("虚拟磁盘槽位无效")]NET_DVR_VD_SLOT_INVALID,//VD slot is invalid//235
    [Description("所需物理磁盘空间不足")]NET_DVR_PD_NO_ENOUGH_SPACE,//PD space is not enough//236
    [Description("只有处于正常状态的阵列才能进行迁移")]NET_DVR_ARRAY_NONFUNCTION,//Only in a normal state of the array can be migrated//237
    [Description("阵列空间不足")]NET_DVR_ARRAY_NO_ENOUGH_SPACE,//Insufficient array space//238
    [Description("正在执行安全拔盘或重新扫描")]NET_DVR_STOPPING_SCANNING_ARRAY,//Disk is under scanning//239
    /// <summary>
    /// 240. This is the last of the array run; 241 to 249 have no member.
    /// </summary>
    [Description("不支持创建大于16T的阵列")]NET_DVR_NOT_SUPPORT_16T,//Creating arrays over 16T not supported//240//不支持创建大于16T的阵列
    /// <summary>
    /// Explicit 250. The activation codes run to 252.
    /// </summary>
    [Description("设备未激活时，登录失败")]NET_DVR_ERROR_DEVICE_NOT_ACTIVATED = 250,//login failed when device is not activated//250//设备未激活时，登录失败
    [Description("设置用户密码或者激活的时候为风险密码")]NET_DVR_ERROR_RISK_PASSWORD,//the password is risky when setting user password or activating//251//设置用户密码或者激活的时候为风险密码
    [Description("已激活的设备，再次激活时返回错误")]NET_DVR_ERROR_DEVICE_HAS_ACTIVATED,//device has been activated//252//已激活的设备，再次激活时返回错误

    /// <summary>
    /// Explicit 300. The run of analytics and face-recognition codes continues implicitly to 348,
    /// so no member between here and the end of the run may be moved without shifting the values
    /// after it.
    /// </summary>
    [Description("配置ID不合理")]NET_DVR_ID_ERROR = 300,//configuration ID error//300//配置ID不合理
    [Description("多边形不符合要求")]NET_DVR_POLYGON_ERROR,//not in conformity with the polygon requirements//301//多边形不符合要求
    [Description("规则参数不合理")]NET_DVR_RULE_PARAM_ERROR,//invalid rule parameter//302//规则参数不合理
    [Description("配置信息冲突")]NET_DVR_RULE_CFG_CONFLICT,//rule configuration conflict//303//配置信息冲突
    [Description("当前没有标定信息")]NET_DVR_CALIBRATE_NOT_READY,//no calibration information at present//304//当前没有标定信息
    [Description("摄像机参数不合理")]NET_DVR_CAMERA_DATA_ERROR,//unreasonable camera parameters//305//摄像机参数不合理
    [Description("长度不够倾斜，不利于标定")]NET_DVR_CALIBRATE_DATA_UNFIT,//length is not tilt enough, not conducive to calibration//306//长度不够倾斜，不利于标定
    [Description("标定出错，以为所有点共线或者位置太集中")]NET_DVR_CALIBRATE_DATA_CONFILICT,//wrong calibration, maybe all the points are collinear or position too concentrated//307//标定出错，以为所有点共线或者位置太集中
    [Description("摄像机标定参数值计算失败")]NET_DVR_CALIBRATE_CALC_FAIL,//camera calibration parameter calculation failed//308//摄像机标定参数值计算失败
    [Description("图片分辨率不合理输入的样本标定线超出了样本外接矩形框")]NET_DVR_CALIBRATE_LINE_OUT_RECT,//the resolutions of pictures are not reasonable as the inputing sample calibration exceeds the sample bounding rectangle frame//309//图片分辨率不合理输入的样本标定线超出了样本外接矩形框
    [Description("没有设置进入区域")]NET_DVR_ENTER_RULE_NOT_READY,//no access area has been set//310//没有设置进入区域
    [Description("交通事件规则中没有包括车道")]NET_DVR_AID_RULE_NO_INCLUDE_LANE,//traffic event rules exclude land//311//交通事件规则中没有包括车道
    [Description("当前没有设置车道")]NET_DVR_LANE_NOT_READY,//no lane set//312//当前没有设置车道
    [Description("事件规则中包含2种不同方向")]NET_DVR_RULE_INCLUDE_TWO_WAY,//two different direction are included in the event rule//313//包含2种不同方向
    [Description("车道和数据规则冲突")]NET_DVR_LANE_TPS_RULE_CONFLICT,//road and data rules conflict//314//车道和数据规则冲突
    [Description("不支持的事件类型")]NET_DVR_NOT_SUPPORT_EVENT_TYPE,//unsupported event types//315//不支持的事件类型
    [Description("车道没有方向")]NET_DVR_LANE_NO_WAY,//the lane has no direction//316//车道没有方向
    [Description("尺寸过滤框不合理")]NET_DVR_SIZE_FILTER_ERROR,//size filter is unreasonable//317//尺寸过滤框不合理
    /// <summary>
    /// 318. From here several trailing comments give only the English text and the number.
    /// </summary>
    [Description("特征点定位时输入的图像没有人脸")]NET_DVR_LIB_FFL_NO_FACE,//no face is detected in the input image in locating feature point //318
    [Description("特征点定位时输入的图像太小")]NET_DVR_LIB_FFL_IMG_TOO_SMALL,//the input image is too small in locating feature point //319
    [Description("单张图像人脸检测时输入的图像没有人脸")]NET_DVR_LIB_FD_IMG_NO_FACE,//no face is in the token image in single image face detection//320
    [Description("建模时人脸太小")]NET_DVR_LIB_FACE_TOO_SMALL,//face in the token image too small in modeling//321
    [Description("建模时人脸图像质量太差")]NET_DVR_LIB_FACE_QUALITY_TOO_BAD,//quality of face image in the token image too bad in modeling//322
    [Description("高级参数设置错误")]NET_DVR_KEY_PARAM_ERR,//advanced parameter setting error//323//高级参数设置错误
    [Description("标定样本数目错误，或数据值错误，或样本点超出地平线")]NET_DVR_CALIBRATE_DATA_ERR,//wrong number of calibration samples or sample values or ample point exceeds the horizon//324
    [Description("所配置规则不允许取消标定")]NET_DVR_CALIBRATE_DISABLE_FAIL,//the configuration rules do not allow calibration cancel//325
    [Description("最大过滤框的宽高最小值超过最小过滤框的宽高最大值两倍以上")]NET_DVR_VCA_LIB_FD_SCALE_OUTRANGE,//the minimum height of maximum filtering box is more than two times of maximum height of the minimum filtering box in width//326
    [Description("当前检测区域范围过大。检测区最大为图像的2/3")]NET_DVR_LIB_FD_REGION_TOO_LARGE,//current detection is too large, the max detection area is the 2/3 of image area//327
    [Description("试用版评估期已结束")]NET_DVR_TRIAL_OVERDUE,//Trial version estimated termination//328
    [Description("设备类型与配置文件冲突")]NET_DVR_CONFIG_FILE_CONFLICT,//device type and configuration file conflicts//329
    [Description("人脸特征点定位失败")]NET_DVR_FR_FPL_FAIL,//face feature point location faliure//330
    [Description("人脸评分失败")]NET_DVR_FR_IQA_FAIL,//face scoral failed //331
    [Description("人脸特征提取失败")]NET_DVR_FR_FEM_FAIL,//face feature extraction failure//332
    [Description("特征点定位时人脸检测置信度过低")]NET_DVR_FPL_DT_CONF_TOO_LOW,//the confidence level of face detection is too low in feature point location //333
    [Description("特征点定位置信度过低")]NET_DVR_FPL_CONF_TOO_LOW,//the localization confidence level is too low //334
    [Description("数据长度不匹配")]NET_DVR_E_DATA_SIZE,//mismatching in data length//335
    [Description("人脸模型数据中的模型版本错误")]NET_DVR_FR_MODEL_VERSION_ERR,//the model version in face model data is wrong //336
    [Description("识别库中人脸检测失败")]NET_DVR_FR_FD_FAIL,//face detection failure in recognition lib//337
    [Description("人脸归一化出错")]NET_DVR_FA_NORMALIZE_ERR,//face normalization goes wrong//338
    [Description("加密狗与前端取流设备类型不匹配")]NET_DVR_DOG_PUSTREAM_NOT_MATCH,//dog type from the front-end flow device type mismatching//339
    [Description("前端取流设备版本不匹配")]NET_DVR_DEV_PUSTREAM_NOT_MATCH,//firmware version from the front-end flow device type mismatching//340
    [Description("设备的其他通道已经添加过该前端设备")]NET_DVR_PUSTREAM_ALREADY_EXISTS,//the front-end device has been added in other channel of device//341
    [Description("连接检索服务器失败")]NET_DVR_SEARCH_CONNECT_FAILED,//connection search service failed//342
    [Description("可存储的硬盘空间不足")]NET_DVR_INSUFFICIENT_DISK_SPACE,//insufficient storable disk space//343
    [Description("数据库连接失败")]NET_DVR_DATABASE_CONNECTION_FAILED,//database connection failed//344
    [Description("数据库用户名、密码错误")]NET_DVR_DATABASE_ADM_PW_ERROR,//wrong user name or password for database//345
    [Description("解码失败")]NET_DVR_DECODE_YUV,//decoding failed//346
    [Description("图片分辨率不合理")]NET_DVR_IMAGE_RESOLUTION_ERROR,//unreasonable picture resolution//347
    /// <summary>
    /// 348. This ends the run; 349 to 400 have no member.
    /// </summary>
    [Description("通道工作模式错误")]NET_DVR_CHAN_WORKMODE_ERROR,//channel work mode error//348

    /// <summary>
    /// Explicit 401. This starts the RTSP-related block, whose values are set explicitly at each
    /// tens boundary (406, 410, 420, 430, 440). Gaps such as 405 and 408 to 409 stay undefined.
    /// </summary>
    [Description(" 认证失败(没有权限)")]NET_DVR_RTSP_ERROR_NOENOUGHPRI = 401,// no rights//401// 认证失败(没有权限)
    [Description("分配资源失败")]NET_DVR_RTSP_ERROR_ALLOC_RESOURCE,//fail to allocating resource//402//分配资源失败
    [Description("参数错误")]NET_DVR_RTSP_ERROR_PARAMETER,//invalid parameter//403//参数错误
    [Description("指定的URL地址不存在")]NET_DVR_RTSP_ERROR_NO_URL,//specified URL address does not exist//404//指定的URL地址不存在
    /// <summary>
    /// Explicit 406 skips 405. The next member is implicitly 407.
    /// </summary>
    [Description("用户中途强行退出")]NET_DVR_RTSP_ERROR_FORCE_STOP = 406,//user aborted//406//用户中途强行退出
    [Description("获取RTSP端口错误")]NET_DVR_RTSP_GETPORTFAILED,//fail to get port of RTSP//407//获取RTSP端口错误
    /// <summary>
    /// 410. The DESCRIBE, SETUP, PLAY and TEARDOWN stages reuse the same short texts ("发送超时",
    /// "接收超时" and so on), so the numeric value is the only thing that shows which stage failed.
    /// </summary>
    [Description("交互错误")]NET_DVR_RTSP_DESCRIBERROR = 410,//error in interchanging//410//交互错误
    [Description("发送超时")]NET_DVR_RTSP_DESCRIBESENDTIMEOUT,//sending timeout//411//发送超时
    [Description("发送失败")]NET_DVR_RTSP_DESCRIBESENDERROR,//sending error//412//发送失败
    [Description("接收超时")]NET_DVR_RTSP_DESCRIBERECVTIMEOUT,//receiving timeout//413//接收超时
    [Description("接收数据错误")]NET_DVR_RTSP_DESCRIBERECVDATALOST,//receiving data error//414//接收数据错误
    [Description("接收失败")]NET_DVR_RTSP_DESCRIBERECVERROR,//receiving error//415//接收失败
    [Description("服务器返回错误状态")]NET_DVR_RTSP_DESCRIBESERVERERR,//error status code returned from server//416//服务器返回错误状态
    /// <summary>
    /// Explicit 420. Here 426 is a connection-limit code inserted before the server-status code, so
    /// SETUPSERVERERR is 427, not 426.
    /// </summary>
    [Description("一般是服务器返回的码流地址无法连接上")]NET_DVR_RTSP_SETUPERROR = 420,//the stream address returned by server can not be connected//420//一般是服务器返回的码流地址无法连接上
    [Description("发送超时")]NET_DVR_RTSP_SETUPSENDTIMEOUT,//sending timeout//421//发送超时
    [Description("发送错误")]NET_DVR_RTSP_SETUPSENDERROR,//sending error//422//发送错误
    [Description("接收超时")]NET_DVR_RTSP_SETUPRECVTIMEOUT,//receiving timeout//423//接收超时
    [Description("接收数据错误")]NET_DVR_RTSP_SETUPRECVDATALOST,//receiving data error//424//接收数据错误
    [Description("接收失败")]NET_DVR_RTSP_SETUPRECVERROR,//receiving error//425//接收失败
    [Description("超过服务器最大连接数")]NET_DVR_RTSP_OVER_MAX_CHAN,//exceeding the maximum number of server's connection//426//超过服务器最大连接数
    [Description("服务器返回错误状态")]NET_DVR_RTSP_SETUPSERVERERR,//error status code returned from server//427//服务器返回错误状态
    [Description("交互错误")]NET_DVR_RTSP_PLAYERROR = 430,//error in interchanging//430//交互错误
    /// <summary>
    /// 431. The Description says "PLAY发送超时" while the Chinese trailing comment says "发送超时". The
    /// Description is what is attached.
    /// </summary>
    [Description("PLAY发送超时")]NET_DVR_RTSP_PLAYSENDTIMEOUT,//sending timeout//431//发送超时
    [Description("PLAY发送错误")]NET_DVR_RTSP_PLAYSENDERROR,//sending error//432//PLAY发送错误
    [Description("PLAY接收超时")]NET_DVR_RTSP_PLAYRECVTIMEOUT,//receiving timeout//433//PLAY接收超时
    [Description("PLAY接收数据错误")]NET_DVR_RTSP_PLAYRECVDATALOST,//receiving data error//434//PLAY接收数据错误
    [Description("PLAY接收失败")]NET_DVR_RTSP_PLAYRECVERROR,//receiving error//435//PLAY接收失败
    [Description("服务器返回错误状态")]NET_DVR_RTSP_PLAYSERVERERR,//error status code returned from server//436//服务器返回错误状态
    [Description("TEARDOWN交互错误")]NET_DVR_RTSP_TEARDOWNERROR = 440,//TEARDOWN error in interchanging//440//TEARDOWN交互错误
    [Description("TEARDOWN发送超时")]NET_DVR_RTSP_TEARDOWNSENDTIMEOUT,//TEARDOWN sending timeout//441//TEARDOWN发送超时
    [Description("TEARDOWN发送错误")]NET_DVR_RTSP_TEARDOWNSENDERROR,//TEARDOWN sending error//442//TEARDOWN发送错误
    [Description("TEARDOWN接收超时")]NET_DVR_RTSP_TEARDOWNRECVTIMEOUT,//TEARDOWN receiving timeout//443//TEARDOWN接收超时
    [Description("TEARDOWN接收数据错误")]NET_DVR_RTSP_TEARDOWNRECVDATALOST,//TEARDOWN receiving data error//444//TEARDOWN接收数据错误
    [Description("TEARDOWN接收失败")]NET_DVR_RTSP_TEARDOWNRECVERROR,//TEARDOWN receiving error//445//TEARDOWN接收失败
    [Description("服务器返回错误状态")]NET_DVR_RTSP_TEARDOWNSERVERERR,//TEARDOWN error status code returned from server//446//服务器返回错误状态
    /// <summary>
    /// Explicit 500 starts the player-library block. Unlike 0 and 600, this success code carries
    /// the English text "no error" as its Description.
    /// </summary>
    [Description("no error")]NET_PLAYM4_NOERROR = 500,//no error//500//没有错误
    [Description("输入参数无效")]NET_PLAYM4_PARA_OVER,//input parameter is invalid//501//输入参数无效
    [Description("该函数的调用顺序是错误的")]NET_PLAYM4_ORDER_ERROR,//The order of the function to be called is error.//502
    [Description("创建多媒体时钟失败")]NET_PLAYM4_TIMER_ERROR,//Create multimedia clock failed//503
    [Description("视频数据解码失败")]NET_PLAYM4_DEC_VIDEO_ERROR,//Decode video data failed//504
    [Description("音频解码数据失败")]NET_PLAYM4_DEC_AUDIO_ERROR,//Decode audio data failed//505
    [Description("内存分配失败")]NET_PLAYM4_ALLOC_MEMORY_ERROR,//Allocate memory failed//506
    [Description("打开文件失败")]NET_PLAYM4_OPEN_FILE_ERROR,//Open the file failed//507//打开文件失败
    [Description("创建线程或事件失败")]NET_PLAYM4_CREATE_OBJ_ERROR,//Create thread or event failed//508//创建线程或事件失败
    [Description("创建DirectDraw对象失败")]NET_PLAYM4_CREATE_DDRAW_ERROR,//Create DirectDraw object failed//509
    [Description("创建屏幕外表面时失败")]NET_PLAYM4_CREATE_OFFSCREEN_ERROR,//failed when creating off-screen surface//510//创建屏幕外表面时失败
    [Description("缓冲区溢出")]NET_PLAYM4_BUF_OVER,//buffer overflow//511//缓冲区溢出
    [Description("创建音频设备时失败")]NET_PLAYM4_CREATE_SOUND_ERROR,//failed when creating audio device//512//创建音频设备时失败
    [Description("设定音量失败")]NET_PLAYM4_SET_VOLUME_ERROR,//Set volume failure//513//设定音量失败
    [Description("该功能仅支持播放文件")]NET_PLAYM4_SUPPORT_FILE_ONLY,//This function only supports playback file//514//该功能仅支持播放文件
    [Description("该功能仅支持播放流")]NET_PLAYM4_SUPPORT_STREAM_ONLY,//This function only supports play the stream//515//该功能仅支持播放流
    [Description("系统不支持")]NET_PLAYM4_SYS_NOT_SUPPORT,//The system is not surpport//516//系统不支持
    [Description("没有文件头")]NET_PLAYM4_FILEHEADER_UNKNOWN,//no file header//517//没有文件头
    [Description("解码器和编码器的版本不适用")]NET_PLAYM4_VERSION_INCORRECT,//the version of decoder and encoder do not accord  //518//解码器和编码器的版本不适用
    /// <summary>
    /// 519. The name reads PALYM4 where its neighbours read PLAYM4; refer to it by this exact name.
    /// </summary>
    [Description("初始化解码器失败")]NET_PALYM4_INIT_DECODER_ERROR,//Initialize the decoder failed//519//初始化解码器失败
    [Description("文件数据未知")]NET_PLAYM4_CHECK_FILE_ERROR,//The file data is unknown//520
    [Description("初始化多媒体时钟失败")]NET_PLAYM4_INIT_TIMER_ERROR,//Initialize multimedia clocks failed//521
    [Description("bit失败")]NET_PLAYM4_BLT_ERROR,//bit failing//522//bit失败
    [Description("更新失败")]NET_PLAYM4_UPDATE_ERROR,//update failing//523//更新失败
    [Description("打开文件错误，流类型为多媒体")]NET_PLAYM4_OPEN_FILE_ERROR_MULTI,//open file error, the stream type is multimedia//524//打开文件错误，流类型为多媒体
    [Description("打开文件错误，流类型为视频")]NET_PLAYM4_OPEN_FILE_ERROR_VIDEO,//open file error, the stream type is video//525//打开文件错误，流类型为视频
    [Description("JPEG压缩错误")]NET_PLAYM4_JPEG_COMPRESS_ERROR,//JPEG compression error//526//JPEG压缩错误
    [Description("不支持此文件的版本")]NET_PLAYM4_EXTRACT_NOT_SUPPORT,//Extract: from file version is not supported//527//不支持此文件的版本
    [Description("提取视频数据失败")]NET_PLAYM4_EXTRACT_DATA_ERROR,//Extract: can't find video data//528//提取视频数据失败
    /// <summary>
    /// Explicit 600 starts the audio-intercom block, whose success code has a Chinese Description.
    /// The members after it use the prefix NET_AUDIOINTECOM as spelled.
    /// </summary>
    [Description("没有错误")]NET_AUDIOINTERCOM_OK = 600,//no error//600//没有错误
    [Description("不支持")]NET_AUDIOINTECOM_ERR_NOTSUPORT,//not supported//601//不支持
    [Description("内存申请错误")]NET_AUDIOINTECOM_ERR_ALLOC_MEMERY,//memery application error//602//内存申请错误
    [Description("参数错误")]NET_AUDIOINTECOM_ERR_PARAMETER,//parameter error//603//参数错误
    [Description("调用次序错误")]NET_AUDIOINTECOM_ERR_CALL_ORDER,//invalid calling order//604//调用次序错误
    [Description("未发现设备")]NET_AUDIOINTECOM_ERR_FIND_DEVICE,//no device has been found//605//未发现设备
    [Description("不能打开设备")]NET_AUDIOINTECOM_ERR_OPEN_DEVICE,//can not open the device//606//不能打开设备
    [Description("设备上下文出错")]NET_AUDIOINTECOM_ERR_NO_CONTEXT,//device context error//607//设备上下文出错
    [Description("WAV 文件出错")]NET_AUDIOINTECOM_ERR_NO_WAVFILE,//invalid WAV files//608//WAV 文件出错
    [Description("无效的 WAV 参数类型")]NET_AUDIOINTECOM_ERR_INVALID_TYPE,//Invalid WAV parameter type //609//无效的 WAV 参数类型
    [Description("编码失败")]NET_AUDIOINTECOM_ERR_ENCODE_FAIL,//failed in encoding//610//编码失败
    [Description("解码失败")]NET_AUDIOINTECOM_ERR_DECODE_FAIL,//failed in decoding//611//解码失败
    [Description("播放失败")]NET_AUDIOINTECOM_ERR_NO_PLAYBACK,//play fail//612//播放失败
    [Description("降噪失败")]NET_AUDIOINTECOM_ERR_DENOISE_FAIL,//denoise fail//613//降噪失败
    /// <summary>
    /// Explicit 717, followed by single explicit values 780 and 791. Everything between these is
    /// undefined.
    /// </summary>
    [Description("场景正在使用")]NET_ERROR_SCENE_USING = 717,//scene is using//717//场景正在使用
    [Description("终端忙，终端处于会议中")]NET_ERR_TERMINAL_BUSY = 780,//terminal busy, the terminals are in a meeting//780//终端忙，终端处于会议中
    [Description("设备其它功能占用资源，导致该功能无法开启")]NET_DVR_FUNCTION_RESOURCE_USAGE_ERROR = 791,//device other functions are taking resources resulting that the operation cannot be processed//791//设备其它功能占用资源，导致该功能无法开启
    /// <summary>
    /// Explicit 800. The implicit run continues through 825 at the end of this block.
    /// </summary>
    [Description("网络流量超过设备能力上限")]NET_DVR_DEV_NET_OVERFLOW = 800,//net traffic is oversize, exceeding device capacity//800//网络流量超过设备能力上限
    [Description("录像文件在录像，无法被锁定")]NET_DVR_STATUS_RECORDFILE_WRITING_NOT_LOCK,//record file is recording, it cannot be locked//801//录像文件在录像，无法被锁定
    [Description("由于硬盘太小无法格式化")]NET_DVR_STATUS_CANT_FORMAT_LITTLE_DISK,//hard disk is too small, can not be formatted//802//由于硬盘太小无法格式化
    [Description("远端无法连接")]NET_SDK_ERR_REMOTE_DISCONNEC,//Remote disconnect//803//远端无法连接
    [Description("备机不能添加备机")]NET_SDK_ERR_RD_ADD_RD,//Standby can't add standby//804//备机不能添加备机
    [Description("备份盘异常")]NET_SDK_ERR_BACKUP_DISK_EXCEPT,//Backup disk exception//805//备份盘异常
    [Description("备机数已达上限")]NET_SDK_ERR_RD_LIMIT,//Standby upper limit//806//备机数已达上限
    [Description("添加的备机是工作机")]NET_SDK_ERR_ADDED_RD_IS_WD,//Added standby is work//807//添加的备机是工作机
    [Description("添加顺序出错")]NET_SDK_ERR_ADD_ORDER_WRONG,//Adding sequence error//808//添加顺序出错
    [Description("工作机不能添加工作机")]NET_SDK_ERR_WD_ADD_WD,//Work can't add work//809//工作机不能添加工作机
    [Description("CVR服务异常")]NET_SDK_ERR_WD_SERVICE_EXCETP,//CVR service exception//810//CVR服务异常
    [Description("备机CVR服务异常")]NET_SDK_ERR_RD_SERVICE_EXCETP,//Standby CVR service exception//811//备机CVR服务异常
    [Description("添加的工作机是备机")]NET_SDK_ERR_ADDED_WD_IS_RD,//Added the work machine is alternate//812//添加的工作机是备机
    [Description("性能达到上限")]NET_SDK_ERR_PERFORMANCE_LIMIT,//Equipment performance limit//813//性能达到上限
    [Description("添加的设备已经存在")]NET_SDK_ERR_ADDED_DEVICE_EXIST,//Added equipment has exited//814//添加的设备已经存在
    [Description("审讯恢复中")]NET_SDK_ERR_INQUEST_RESUMING,//Under trial recovery//815//审讯恢复中
    [Description("审讯备份中")]NET_SDK_ERR_RECORD_BACKUPING,//Under trial backup//816//审讯备份中
    [Description("光盘回放中")]NET_SDK_ERR_DISK_PLAYING,//Disk playback//817//光盘回放中
    [Description("审讯已开启")]NET_SDK_ERR_INQUEST_STARTED,//Trial has commenced//818//审讯已开启
    [Description("本地操作进行中")]NET_SDK_ERR_LOCAL_OPERATING,//Local operation//819//本地操作进行中
    /// <summary>
    /// 820. In this trailing comment the Chinese text comes before the English and the number is
    /// last, unlike its neighbours.
    /// </summary>
    [Description("审讯未开启")]NET_SDK_ERR_INQUEST_NOT_START,//未开启审讯//Trial is not open//820
    [Description("通道未绑定或绑定语音对讲失败")]NET_SDK_ERR_CHAN_AUDIO_BIND,//Voice channel binding failure//821//通道未绑定或绑定语音对讲失败
    [Description("设备当前处于N+1模式,不支持设置云存储")]NET_DVR_N_PLUS_ONE_MODE,//device now is N+1 mode, cloud storage is not supported//822//设备当前处于N+1模式,不支持设置云存储
    [Description("云存储模式已开启")]NET_DVR_CLOUD_STORAGE_OPENED,//cloud storage mode is on//823//云存储模式已开启
    [Description("设备处于N+0被接管状态")]NET_DVR_ERR_OPER_NOT_ALLOWED,//operation failed, device in N+0 mode, and being taken over//824//设备处于N+0被接管状态
    /// <summary>
    /// 825, the last implicit value. A member added after this and before Other_Error without an
    /// explicit value would become 826.
    /// </summary>
    [Description("设备处于N+0被接管状态，需要获取重定向信息")]NET_DVR_ERR_NEED_RELOCATE,//failed to login, device in N+0 mode, and being taken over//825//设备处于N+0被接管状态，需要获取重定向信息

    /// <summary>
    /// Explicit 99999, far above every device code. It is a value of this enum, not a code listed
    /// alongside the others, so it does not collide with any implicit run above.
    /// </summary>
    [Description("其他错误")]Other_Error = 99999,
}
