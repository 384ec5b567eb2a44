/*
 * Wraps a native instant-messaging SDK, reached through the NativeTIM bindings, in one shared
 * service object. InitTImSdk has to run first: it stores a delegate for each handler, most in
 * static fields of NativeTIM, then applies the SDK configuration, initializes the SDK and
 * registers event listeners. The request wrappers pass delegates that are set only during that
 * step. Each request serializes its arguments to JSON, usually as UTF-8 bytes, calls the native
 * function and returns only the code that call gives back at once, wrapped in a DoTIMResult. The
 * real outcome arrives later in a private handler, which decodes the native text, parses it and
 * forwards objects to whichever listener property is set. Helpers at the end move structs and
 * strings between managed and unmanaged memory.
 */
using ManageLiteAV;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace TIM
{
    /// <summary>
    /// Shared entry point for the SDK. GetInstance hands out one instance, and the listener
    /// properties are the only route by which results leave the class. A listener left null
    /// silently drops that kind of event, because every forward uses ?.
    /// </summary>
    public class TImSdkService
    {


        /// <summary>
        /// Lock object for GetInstance. It is static so that all threads racing on the first call
        /// contend on the same monitor.
        /// </summary>
        private static object lockobj = new object();
        /// <summary>
        /// 单实例
        /// </summary>
        private static TImSdkService mInstance;

        /// <summary>
        /// 配置类
        /// </summary>
        private ConfigSetting configSetting { get; set; }

        /// <summary>
        /// 被踢下线通知
        /// </summary>
        public ITIMKickedOfflineCallabck tIMKickedOfflineCallabck { get; set; }

        /// <summary>
        /// 会话回调监听
        /// </summary>
        public ITIMConvCallback tIMConvCallback { get; set; }

        /// <summary>
        /// 消息回调监听
        /// </summary>
        public ITIMsgCallback tIMsgCallback { get; set; }

        /// <summary>
        /// 登录回调监听
        /// </summary>
        public ITIMLoginCallabck tIMLoginCallabck { get; set; }


        /// <summary>
        /// 关系链回调陆续
        /// </summary>
        public ITIMRelationShipCallabck tIMRelationShipCallabck { get; set; }

        /// <summary>
        /// 用户资料回调
        /// </summary>
        public ITIMProfileCallback tIMProfileCallback { get; set; }



        /// <summary>
        /// 文件下载回调
        /// </summary>
        public ITimDownLoadCallBack timDownLoadCallBack { get; set; }
        /// <summary>
        /// 群回调事件
        /// </summary>
        public ITIMGroupCallback tIMGroupCallback { get; set; }
        /// <summary>
        /// 设置配置文件路径
        /// </summary>
        /// <param name="path"></param>
        public void SetConfigJsonPath(string path)
        {
        }

        /// <summary>
        /// 获取单例
        /// </summary>
        public static TImSdkService GetInstance
        {
            get
            {
                // The outer null test lets every call after the first return without taking the
                // lock.
                if (mInstance == null)
                {
                    lock (lockobj)
                    {
                        // Checked again inside the lock because two threads can both pass the
                        // outer test. This second test ensures only the first thread to enter
                        // constructs the instance.
                        if (mInstance == null)
                        {
                            mInstance = new TImSdkService();
                        }
                    }
                }

                return mInstance;
            }
        }


        public TImSdkService()
        {
        }

        private void UnInitCallbackDelegate()
        {

        }




        /// <summary>
        /// 初始化SDK
        /// </summary>
        /// <param name="sdkAppID"></param>
        /// <returns></returns>
        public DoTIMResult InitTImSdk(int sdkAppID)
        {
            // The callbacks are created first, since SetTImConfig and AddListenerCallback pass
            // them. The SDK configuration is applied next, and TIMInit is not attempted if that
            // call returns a non-zero code.
            InitCallbackDelegate();
            DoTIMResult result = SetTImConfig();
            if (result.Code == 0)
            {
                // A freshly constructed SdkConfig is serialized on every call, so sdkAppID is the
                // only per-call value that reaches TIMInit.
                string jsonsdkconfig = JsonConvert.SerializeObject(new SdkConfig());
                int hr = NativeTIM.TIMInit(sdkAppID, jsonsdkconfig);
                // Listeners are registered only when TIMInit succeeds.
                if (hr == (int)TIMEROORCODE.ERR_SUCC)
                {
                    AddListenerCallback();
                }
                // Reaching this line means SetTImConfig returned 0, so the wrapped code here is
                // TIMInit's alone.
                return GetTIMResult<TIMResult>(hr);
            }
            // A non-zero SetTImConfig code is returned unchanged and TIMInit is never called.
            return result;
        }

        /// <summary>
        /// 释放
        /// </summary>
        /// <returns></returns>
        public DoTIMResult UnInitTImSdk()
        {
            // Only the native code is wrapped; the delegates stored during InitTImSdk are left
            // untouched.
            return GetTIMResult<TIMResult>(NativeTIM.TIMUninit());

        }

        /// <summary>
        /// 获取sdk版本
        /// </summary>
        /// <returns></returns>
        public string GetTIMGetSDKVersion()
        {
            IntPtr ptr = NativeTIM.TIMGetSDKVersion();
            // The version comes back as a native pointer and is read as a zero-terminated ANSI
            // string; a zero pointer yields null from Marshal.PtrToStringAnsi.
            string temp = PtrToString(ptr);
            return temp;
        }



        /// <summary>
        /// 获取通用错误内容
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <returns></returns>
        public static DoTIMResult GetTIMResult<T>(int code)
        {
            // Pairs the raw code with the text the GetEnumDescription extension gives for it under
            // enum type T. The wrappers in this class all pass TIMResult as T, so every native
            // return value gets its message from that enum.
            return new DoTIMResult(code, code.GetEnumDescription<T>());
        }
        /// <summary>
        /// 获取自定义错误
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static DoTIMResult GetTIMResult(int code, string message)
        {
            // Lets callers attach their own message where no enum description fits the code.
            return new DoTIMResult(code, message);
        }


        #region 网络监听

        private static void OnIMNetworkStatusListenerCallbackEvent(TIMNetworkStatus status, int code, string desc, IntPtr user_data)
        {

        }
        #endregion

        #region 被T监听
        private void OnTIMKickedOfflineCallbackEvent(IntPtr user_data)
        {
            Console.WriteLine("被踢下线");
            // Logs to the console and then notifies the kick-offline listener, if one is set; no
            // state in this class changes.
            tIMKickedOfflineCallabck?.OnTIMKickedOfflineNotifyEvent();
        }
        #endregion

        #region 新建会话
        /// <summary>
        /// 新创建会话
        /// </summary>
        /// <param name="conv_id">
        /// 会话id
        /// 对于 C2C 会话，为对方 userID，
        /// 对于 Group Chat 会话，为群ID，
        /// 对于 客服 会话，为客服账号
        /// </param>
        /// <param name="conv_type">
        /// 会话类型
        /// </param>
        public int IMConvCreate(string conv_id, TIMConvType conv_type)
        {
            // Returns the raw native code rather than a DoTIMResult. The created conversation
            // arrives later in OnIMConvCreateCallBack, and the zero user-data pointer means that
            // callback gets no request context.
            return NativeTIM.TIMConvCreate(conv_id, conv_type, NativeTIM.onTIMConvCreateCallbackDelegate, (IntPtr)0);
        }

        /// <summary>
        /// 创建会话回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="json_params"></param>
        /// <param name="user_data"></param>
        private void OnIMConvCreateCallBack(uint code, string desc, IntPtr json_params, IntPtr user_data)
        {
            // Only a success with a non-empty JSON body reaches the conversation listener;
            // failures and empty payloads end here without notice.
            if (code == (uint)TIMEROORCODE.ERR_SUCC)
            {
                string jsonstr = this.MarshalNativeToManaged(json_params);
                if (!string.IsNullOrEmpty(jsonstr))
                {
                    var _obj = JsonExtension.StringToObject<ConvInfo>(jsonstr);
                    tIMConvCallback?.OnIMConvCreateCallBack(_obj);
                }
            }

        }
        #endregion

        #region 新建会话监听回调
        /// <summary>
        /// Serves two roles. It is registered as the SDK's conversation-event listener, and
        /// OnTIMConvGetLocalConvListCallBack also calls it directly, so both paths parse the same
        /// JSON array of ConvInfo.
        /// </summary>
        public void OnTIMConvCreateCallBackEvent(TIMConvEvent tIMConvEvent, IntPtr jsonConvArray, IntPtr user_data)
        {
            string jsonstr = this.MarshalNativeToManaged(jsonConvArray);
            if (!string.IsNullOrEmpty(jsonstr))
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<List<ConvInfo>>(jsonstr);
                    // An empty array, or a JSON null that deserializes to null, is not forwarded,
                    // so listeners never get an empty list from here.
                    if (result != null && result.Count > 0)
                    {
                        tIMConvCallback?.OnNewConvNotify(tIMConvEvent, result);
                    }
                }
                catch (Exception e)
                {
                    // The listener call sits inside the try, so an exception thrown by the
                    // listener itself is caught and logged here too, not only parse errors.
                    Console.WriteLine("OnTIMConvCreateCallBackEvent:" + e.Message);
                }
            }
        }
        #endregion

        #region 获取会话列表
        public DoTIMResult TIMConvGetLocalConvList()
        {
            // The native call used is TIMConvGetConvList; its results arrive at
            // OnTIMConvGetLocalConvListCallBack.
            return GetTIMResult<TIMResult>(NativeTIM.TIMConvGetConvList(NativeTIM.onTIMConvGetLocalConvListCallBackDelegate, (IntPtr)0));
        }
        private void OnTIMConvGetLocalConvListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                // The fetched list is reported as an Add event. Existing conversations therefore
                // reach the listener through the same OnNewConvNotify path as newly created ones.
                OnTIMConvCreateCallBackEvent(TIMConvEvent.kTIMConvEvent_Add, jsonParams, user_data);
            }
        }
        #endregion


        #region 删除某个会话
        public DoTIMResult TIMConvDelete(string convId, TIMConvType tIMConvType)
        {
            return GetTIMResult<TIMResult>(NativeTIM.TIMConvDelete(convId, tIMConvType, NativeTIM.onTIMConvDeleteCallbackDelegate, (IntPtr)0));
        }
        private void OnTIMConvDeleteCallbackDelegate(uint code, string desc, string json_params, IntPtr user_data)
        {
        }

        #endregion









        #region 设置SDK配置
        public DoTIMResult SetTImConfig()
        {
            // A freshly constructed TIMSetConfig is serialized each time. The asynchronous result
            // is only written to the console by TIMSetConfigCallbackEvent.
            return GetTIMResult<TIMResult>(NativeTIM.TIMSetConfig(JsonConvert.SerializeObject(new TIMSetConfig()), NativeTIM.onTIMSetConfigCallbackDelegate, (IntPtr)0));
        }

        private void TIMSetConfigCallbackEvent(uint code, string desc, string json_params, IntPtr user_data)
        {
            Console.WriteLine("TIMSetConfigCallbackEvent:code:" + code + ";desc:" + desc + ";json_params=" + json_params);
        }

        #endregion

        #region 登陆
        /// <summary>
        /// 发起登录
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userSign"></param>
        /// <returns></returns>
        public DoTIMResult Login(string userId, string userSign)
        {
            // The returned code only says whether the request was accepted. The login outcome
            // reaches tIMLoginCallabck later through OnTIMLoginCallbackEvent.
            return GetTIMResult<TIMResult>(NativeTIM.TIMLogin(userId, userSign, NativeTIM.onTIMLoginCallbackDelegate, (IntPtr)0));
        }
        /// <summary>
        /// 登出操作
        /// </summary>
        public DoTIMResult TIMLogout()
        {
            // Passes the instance field onTIMLogoutCallbackDelegate, which is assigned only in
            // InitCallbackDelegate, so this call depends on InitTImSdk having run first. Logout
            // results are only logged to the console.
            return GetTIMResult<TIMResult>(NativeTIM.TIMLogout(onTIMLogoutCallbackDelegate, (IntPtr)0));
        }

        /// <summary>
        /// 登出回调，与登录回调分开
        /// </summary>
        private NativeTIM.OnTIMLoginCallbackDelegate onTIMLogoutCallbackDelegate;

        private void OnTIMLogoutCallbackEvent(uint code, string desc, string json_params, IntPtr user_data)
        {
            Console.WriteLine("OnTIMLogoutCallbackEvent:code:" + code + ";desc:" + desc);
        }

        private void OnTIMLoginCallbackEvent(uint code, string desc, string json_params, IntPtr user_data)
        {
            // Passes the SDK code and description straight through; the JSON parameters are not
            // parsed.
            tIMLoginCallabck?.OnTIMLoginCallback(code, desc);

        }
        #endregion

        #region 消息设已读
        public void TIMMsgReportReaded(string conv_id, TIMConvType conv_type, string json_param_string = null)
        {
            // A null or empty parameter string is sent as an empty string; anything else goes
            // through the ToUTF8String extension. The native return code is not kept, so the
            // caller gets no result from this method.
            NativeTIM.TIMMsgReportReaded(conv_id, conv_type, string.IsNullOrEmpty(json_param_string) ? "" : json_param_string.ToUTF8String(), NativeTIM.onTIMSendTIMMsgReportReadedDelegate, (IntPtr)0);
        }



        private void OnSendTIMMsgReportReadedCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            var jsonstr = this.MarshalNativeToManaged(jsonParams);
            // The converted JSON is only written to the console; no listener is told that messages
            // were marked read.
            Console.WriteLine("OnSendTIMMsgReportReadedCallBack:code:" + code + ";desc:" + desc + ";json_params=" + jsonstr);

        }

        #endregion



        #region 获取消息列表
        public DoTIMResult TIMMsgGetMsgList(string conv_id, TIMConvType tIMConvType, MsgGetMsgListParam msgGetMsg)
        {
            // The query parameters go out as UTF-8 JSON bytes. The conversation id is copied into
            // unmanaged memory with Marshal.StringToCoTaskMemAuto and passed as the user data.
            return GetTIMResult<TIMResult>(NativeTIM.TIMMsgGetMsgList(conv_id, tIMConvType, JsonExtension.ToJsonString(msgGetMsg).ToUTF8Bytes(), NativeTIM.onTIMMsgGetMsgListCallbackDelegate, Marshal.StringToCoTaskMemAuto(conv_id)));
        }

        private void OnTIMMsgGetMsgListCallback(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            var jsonstr = this.MarshalNativeToManaged(jsonParams);
            // The JSON is converted before the code is checked but used only on success; a failing
            // code produces no output at all.
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                if (!string.IsNullOrEmpty(jsonstr))
                {
                    try
                    {
                        // The payload is parsed as a JSON array of Message and handed to the
                        // listener in one call; parse errors are caught and logged.
                        var result = JsonConvert.DeserializeObject<List<Message>>(jsonstr);
                        tIMsgCallback?.OnTIMMsgGetMsgList(result);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("OnTIMRecvNewMsgCallbackEvent:" + e.Message);
                    }
                }
            }
        }
        #endregion



        #region 发送新消息
        /// <summary>
        /// sendId is passed to the SDK as the callback's user data and comes back in
        /// OnTIMMsgSendNewMsgCallBack. There it is stamped onto the sent message as
        /// Client_Send_Self_Id.
        /// </summary>
        public DoTIMResult TIMMsgSendNewMsg(string convId, TIMConvType tIMConvType, Message message,int sendId)
        {
            return GetTIMResult<TIMResult>(NativeTIM.TIMMsgSendNewMsg(convId, tIMConvType, JsonExtension.ToJsonString(message).ToUTF8Bytes(), NativeTIM.onTIMMsgSendNewMsgCallBackDelegate,sendId));
        }

        /// <summary>
        /// Same path as the overload above, but takes message JSON already built by the caller and
        /// only encodes it as UTF-8 bytes.
        /// </summary>
        public DoTIMResult TIMMsgSendNewMsg(string convId, TIMConvType tIMConvType, string jsonParams, int sendId)
        {

            return GetTIMResult<TIMResult>(NativeTIM.TIMMsgSendNewMsg(convId, tIMConvType, jsonParams.ToUTF8Bytes(), NativeTIM.onTIMMsgSendNewMsgCallBackDelegate, sendId));
        }


        public DoTIMResult TIMMsgSendConsultationMsg(string convId, CustomConsultationInfo customConsultationInfo)
        {
            // The consultation info becomes the message's single custom element.
            var elem = new CustomElem(customConsultationInfo);
            Message message = new Message
            {
                Message_Elem_Array = new List<Elem>() { elem }
            };
            // This is always sent to a one-to-one conversation with sendId 0, so its echo in
            // OnTIMMsgSendNewMsgCallBack carries Client_Send_Self_Id 0.
            var result = NativeTIM.TIMMsgSendNewMsg(convId, TIMConvType.kTIMConv_C2C, JsonExtension.ToJsonString(message).ToUTF8Bytes(), NativeTIM.onTIMMsgSendNewMsgCallBackDelegate, 0);
            message=null;
            return GetTIMResult<TIMResult>(result);
        }
        /// <summary>
        /// Handles the SDK's answer to every send made through this class. On success the echoed
        /// message is parsed, tagged with the sender's sendId and delivered through
        /// OnTIMRecvNewMsg. That is the same listener method used for incoming messages, so
        /// listeners see their own sent messages there too.
        /// </summary>
        public void OnTIMMsgSendNewMsgCallBack(uint code, string desc, IntPtr jsonParams, int sendId)
        {
            var jsonstr = this.MarshalNativeToManaged(jsonParams);
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                // Only the empty string is skipped here. A null from a zero pointer passes this
                // test and reaches the deserializer inside the try.
                if (jsonstr != "")
                {
                    Console.WriteLine("OnTIMMsgSendNewMsgCallBack:" + jsonstr);
                    try
                    {
                        Message message = JsonConvert.DeserializeObject<Message>(jsonstr);
                        if (message != null)
                        {
                            List<Message> list = new List<Message>();
                            // Example: a send issued with sendId 7 produces a one-element list
                            // whose message has Client_Send_Self_Id 7. The listener can use that
                            // value to match the echo to the send it made.
                            message.Client_Send_Self_Id = sendId;
                            list.Add(message);
                            tIMsgCallback?.OnTIMRecvNewMsg(list);
                            list = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("OnTIMMsgSendNewMsgCallBack:" + e.Message);
                    }
                }
            }

        }
        #endregion


        #region 关系链


        /// <summary>
        /// 获取好友资料
        /// </summary>
        public DoTIMResult TIMFriendshipGetFriendProfileList()
        {
            // Takes no filter; the full friend profile list arrives in
            // OnTIMFriendshipGetFriendProfileListCallBack.
            return GetTIMResult<TIMResult>(NativeTIM.TIMFriendshipGetFriendProfileList(NativeTIM.onTIMFriendshipGetFriendProfileListCallBackDelegate, (IntPtr)0));
        }
        private void OnTIMFriendshipGetFriendProfileListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                // A JSON null yields null and is not forwarded. On a failing code only desc is
                // written to the console.
                List<FriendProfile> _profiles = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FriendProfile>>(this.MarshalNativeToManaged(jsonParams));
                if (_profiles != null)
                {
                    tIMRelationShipCallabck?.OnTIMFriendshipGetFriendProfileList(_profiles);
                }
            }
            else
            {
                Console.WriteLine(desc);
            }
        }


        /// <summary>
        /// 更新好友资料
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="json_modify_friend_info_param"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipModifyFriendProfile(string identifier, FriendProfileItem json_modify_friend_info_param)
        {
            // The anonymous object's member names become the JSON keys, so the SDK receives
            // exactly identifier and json_modify_friend_info_param.
            return GetTIMResult<TIMResult>(NativeTIM.TIMFriendshipModifyFriendProfile(JsonConvert.SerializeObject(new { identifier, json_modify_friend_info_param }).ToUTF8Bytes(), NativeTIM.onTIMFriendshipModifyFriendProfileCallBackDelegate, (IntPtr)0));
        }

        private void OnTIMFriendshipModifyFriendProfileCallBack(uint code, string desc, string jsonParams, IntPtr user_data)
        {
        }



        /// <summary>
        /// 分页获取未决请求列表
        /// </summary>
        /// <param name="seq">首次拉取填 0，后续分页拉取，填上一次分页拉取返回的 Cookie 字段</param>
        /// <param name="tIMFriendPendencyType">拉取的未决类型</param>
        public DoTIMResult TIMFriendshipGetPendencyList(int seq = 0, TIMFriendPendencyType tIMFriendPendencyType = TIMFriendPendencyType.FriendPendencyTypeComeIn)
        {
            // seq and the pendency type are wrapped in FriendshipGetPendencyListParam. With the
            // defaults, seq 0 and incoming requests, this asks for the first page.
            return GetTIMResult<TIMResult>(NativeTIM.TIMFriendshipGetPendencyList(new FriendshipGetPendencyListParam(seq, tIMFriendPendencyType).ToJsonString().ToUTF8Bytes(), NativeTIM.onTIMFriendshipGetPendencyListCallBackDelegate, (IntPtr)0));
        }

        private void OnTIMFriendshipGetPendencyListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {

            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                PendencyPage pendencyPage = Newtonsoft.Json.JsonConvert.DeserializeObject<PendencyPage>(this.MarshalNativeToManaged(jsonParams));
                if (pendencyPage != null)
                {
                    // The parsed page is forwarded whole to the relationship listener; a JSON null
                    // is dropped, and a failing code reports nothing.
                    tIMRelationShipCallabck?.OnTIMFriendshipGetPendencyList(pendencyPage);
                }
            }

        }

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="friendshipAddFriend"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipAddFriend(FriendshipAddFriendParam friendshipAddFriend)
        {
            // The parameter object is serialized through the ToJsonString extension and sent as
            // UTF-8 bytes.
            return GetTIMResult<TIMResult>(NativeTIM.TIMFriendshipAddFriend(friendshipAddFriend.ToJsonString().ToUTF8Bytes(), NativeTIM.onTIMFriendshipAddFriendCallBackDelegate, (IntPtr)0));
        }
        private void OnTIMFriendshipAddFriendCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
        }
        /// <summary>
        /// 添加好友回复
        /// </summary>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipHandleFriendAddRequest(FriendRespone friendRespone)
        {
            return GetTIMResult<TIMResult>(NativeTIM.TIMFriendshipHandleFriendAddRequest(friendRespone.ToJsonString().ToUTF8Bytes(), NativeTIM.onTIMFriendshipHandleFriendAddRequestCallbackDelegate, (IntPtr)0));
        }
        private void HandleFriendAddRequestCallBack(uint code, string desc, string json_params, IntPtr user_data)
        {
            // The outcome is only logged; the code and description are not examined.
            Console.WriteLine("HandleFriendAddRequestCallBack");
        }



        public DoTIMResult TIMFriendshipDeleteFriend(FriendshipDeleteFriendParam friendshipDeleteFriendParam)
        {
            return GetTIMResult<TIMResult>(NativeTIM.TIMFriendshipDeleteFriend(friendshipDeleteFriendParam.ToJsonString().ToUTF8Bytes(), NativeTIM.onTIMFriendshipDeleteFriendCallbackDelegate, (IntPtr)0));
        }
        private void OnTIMFriendshipDeleteFriendCallBack(uint code, string desc, string json_params, IntPtr user_data)
        {
            Console.WriteLine("OnTIMFriendshipDeleteFriendCallBack");
        }
        #endregion



        #region 获取我的资料列表

        /// <summary>
        /// 获取用户资料列表
        /// </summary>
        /// <param name="identifierArr"></param>
        /// <param name="force_update"></param>
        /// <returns></returns>
        public DoTIMResult TIMProfileGetUserProfileList(string[] identifierArr, bool force_update = false, int module = 0)
        {
            // module is passed to the SDK as integer user data and returned unchanged in the
            // callback, so a caller can tell apart profile requests that are in flight together.
            // The anonymous object yields the JSON keys force_update and identifierArr.
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileGetUserProfileList(JsonConvert.SerializeObject(new { force_update, identifierArr }).ToUTF8Bytes(), NativeTIM.onTIMProfileGetUserProfileListCallBackDelegate, module));
        }

        private void OnTIMProfileGetUserProfileListCallBack(uint code, string desc, IntPtr jsonParams, int user_data)
        {
            string jsonstr = this.MarshalNativeToManaged(jsonParams);
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                var list = JsonExtension.StringToObject<List<UserProfile>>(jsonstr);
                // On success the parsed list and the module value go to GetUserProfileList; on
                // failure nothing is reported.
                tIMProfileCallback?.GetUserProfileList(list, user_data);
            }
        }


        #endregion

        #region 修改自己资料
        /// <summary>
        /// 修改自己资料
        /// </summary>
        /// <param name="modifyInfo"></param>
        /// <returns></returns>
        public DoTIMResult TIMProfileModifySelfUserProfile(Dictionary<string, object> modifyInfo)
        {
            // The dictionary is serialized as-is, so its keys become the JSON field names
            // unchanged.
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileModifySelfUserProfile(JsonConvert.SerializeObject(modifyInfo).ToUTF8Bytes(), NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate, (IntPtr)0));
        }





        /// <summary>
        /// 修改个性化资料
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public DoTIMResult TIMProfileModifySelfUserProfileCustom(string key, string value)
        {
            // Builds a custom string array with one entry from key and value. No other profile
            // fields appear in the JSON, so only this entry is sent.
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileModifySelfUserProfile(JsonConvert.SerializeObject(new
            {
                User_Profile_Custom_String_Info_Array = new List<UserProfileCustemStringInfo>() { new UserProfileCustemStringInfo {
                    User_Profile_Custom_String_Info_Key=key,
                    User_Profile_Custom_String_Info_Value=value
                }
            }
            }).ToUTF8Bytes(), NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate, (IntPtr)0));
        }
        /// <summary>
        /// 修改头像
        /// </summary>
        /// <param name="faceUrl"></param>
        public DoTIMResult TIMProfileModifySelfUserProfileFaceUrl(string faceUrl)
        {
            // Sends an object holding only User_Profile_Face_Url. The nickname and signature
            // setters below follow the same one-field pattern.
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileModifySelfUserProfile(JsonConvert.SerializeObject(new
            {
                User_Profile_Face_Url = faceUrl

            }).ToUTF8Bytes(), NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate, (IntPtr)0));
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        /// <param name="nickName"></param>
        public DoTIMResult TIMProfileModifySelfUserProfileNickName(string nickName)
        {
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileModifySelfUserProfile(JsonConvert.SerializeObject(new
            {
                User_Profile_Nick_Name=nickName

            }).ToUTF8Bytes(), NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate, (IntPtr)0));
        }

        /// <summary>
        /// 修改签名
        /// </summary>
        /// <param name="signature"></param>
        public DoTIMResult TIMProfileModifySelfUserProfileSign(string signature)
        {
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileModifySelfUserProfile(JsonConvert.SerializeObject(new
            {
                User_Profile_Signature = signature

            }).ToUTF8Bytes(), NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate, (IntPtr)0));
        }




        /// <summary>
        /// 修改好友验证类型
        /// </summary>
        /// <param name="tIMProfileAddPermission"></param>
        public DoTIMResult TIMProfileModifySelfUserProfile(int tIMProfileAddPermission)
        {
            // The integer is cast to TIMProfileAddPermission before serialization, and the JSON
            // key is the member name TIMProfileAddPermission. No range check is made, so an int
            // that matches no enum member is still cast and sent.
            return GetTIMResult<TIMResult>(NativeTIM.TIMProfileModifySelfUserProfile(JsonConvert.SerializeObject(new
            {
                TIMProfileAddPermission =(TIMProfileAddPermission)tIMProfileAddPermission

            }).ToUTF8Bytes(), NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate, (IntPtr)0));
        }


  
        private void OnTIMProfileModifySelfUserProfileListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            string result = this.MarshalNativeToManaged(jsonParams);
        }
        #endregion


        #region 下载文件
        /// <summary>
        /// 下载消息中的文件到指定路径
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="messgaeUniqueId"></param>
        /// <param name="downloadElemParam"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgDownloadElemToPath(string convId, long messgaeUniqueId, DownloadElemParam downloadElemParam, string savePath)
        {
            // The conversation id and message id are written into unmanaged memory from
            // StructToIntPtr and passed as user data. OnTIMMsgDownloadElemToPathCallback reads
            // them back, and that read frees the block.
            IntPtr userData = StructToIntPtr(new MsgDownloadStruct { ConvId = convId, MessageId = messgaeUniqueId });
            // Both the element parameters and the save path are passed as UTF-8 bytes.
            return GetTIMResult<TIMResult>(NativeTIM.TIMMsgDownloadElemToPath(JsonExtension.ToJsonString(downloadElemParam).ToUTF8Bytes(), savePath.ToUTF8Bytes(), NativeTIM.onTIMMsgDownloadElemToPathCallbackDelegate, userData));
        }

        public void OnTIMMsgDownloadElemToPathCallback(uint code, string desc, IntPtr jsonParams, IntPtr userData)
        {
            var jsonstr = this.MarshalNativeToManaged(jsonParams);
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                if (jsonstr != "")
                {
                    var downloadResult = JsonExtension.StringToObject<MsgDownloadElemResult>(jsonstr);
                    // Reports where the current size is below the total are ignored, and
                    // completion is declared only when the two are equal. Example: 512 of 2048
                    // does nothing, while 2048 of 2048 fires DownloadComplate.
                    if (downloadResult.Msg_Download_Elem_Result_Current_Size == downloadResult.Msg_Download_Elem_Result_Total_Size)
                    {
                        // IntPtrToStruct frees the user-data block after reading it. The block is
                        // therefore read only here, once the download reports completion.
                        MsgDownloadStruct downloadStruct = IntPtrToStruct<MsgDownloadStruct>(userData);
                        timDownLoadCallBack?.DownloadComplate(downloadStruct.ConvId, downloadStruct.MessageId);
                    }
                }
            }
        }

        #endregion

        #region 群信息
        /// <summary>
        /// 获取群信息列表
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public DoTIMResult TIMGroupGetGroupInfoList(string[] groupid)
        {
            // The group id array is serialized as a JSON array and sent as UTF-8 bytes.
            return GetTIMResult<TIMResult>(NativeTIM.TIMGroupGetGroupInfoList(JsonExtension.ToJsonString(groupid).ToUTF8Bytes(), NativeTIM.onTIMGroupGetGroupInfoListCallbackDelegate, (IntPtr)0));
        }

        private void OnTIMGroupGetGroupInfoListCallback(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            if (code == (int)TIMEROORCODE.ERR_SUCC)
            {
                // Each result entry carries its own code. Entries with a non-zero ResultCode are
                // dropped and the rest are reduced to their ResultInfo. Example: three entries
                // with codes 0, a non-zero value, and 0 yield two GroupDetailInfo objects.
                List<GroupDetailInfo> groupInfos = JsonExtension.StringToObject<List<GroupInfoResult>>(this.MarshalNativeToManaged(jsonParams))
                    .Where(item => item.ResultCode == 0)
                    .Select(item => item.ResultInfo)
                    .ToList();
                // If no entry succeeded, the group listener is not called.
                if (groupInfos.Count > 0)
                {
                    tIMGroupCallback?.OnTIMGroupGetGroupInfoList(groupInfos);
                }
            }
        }
        #endregion





        #region 监听回调
        /// <summary>
        /// 监听回调
        /// </summary>
        private void InitCallbackDelegate()
        {

            //账号登录

            NativeTIM.onTIMLoginCallbackDelegate = new NativeTIM.OnTIMLoginCallbackDelegate(OnTIMLoginCallbackEvent);
            // Each handler is wrapped in a delegate and stored in a field, most of them static
            // fields of NativeTIM. Holding these references keeps the delegates reachable by the
            // garbage collector while native code may invoke them. The logout delegate is kept on
            // this instance and reuses the login delegate type.
            onTIMLogoutCallbackDelegate = new NativeTIM.OnTIMLoginCallbackDelegate(OnTIMLogoutCallbackEvent);
            //添加监听器
            NativeTIM.tIMRecvNewMsgCallbackDelegate = new NativeTIM.TIMRecvNewMsgCallbackDelegate(OnTIMRecvNewMsgCallbackEvent);
            NativeTIM.tIMRemoveRecvNewMsgCallbackDelegate = new NativeTIM.TIMRemoveRecvNewMsgCallbackDelegate(OnTIMRecvNewMsgCallbackEvent);
            NativeTIM.tIMMsgRevokeCallbackDelegate = new NativeTIM.TIMMsgRevokeCallbackDelegate(OnIMMsgRevokeCallbackEvent);
            NativeTIM.tIMMsgElemUploadProgressCallbackDelegate = new NativeTIM.TIMMsgElemUploadProgressCallbackDelegate(OnIMMsgElemUploadProgressCallbackEvent);
            NativeTIM.tIMGroupTipsEventCallbackDelegate = new NativeTIM.TIMGroupTipsEventCallbackDelegate(OnIMGroupTipsEventCallbackEvent);
            // The conversation-event listener and the local conversation list both end in
            // OnTIMConvCreateCallBackEvent.
            NativeTIM.tIMConvEventCallbackDelegate = new NativeTIM.TIMConvEventCallbackDelegate(OnTIMConvCreateCallBackEvent);
            NativeTIM.tIMNetworkStatusListenerCallbackDelegate = new NativeTIM.TIMNetworkStatusListenerCallbackDelegate(OnIMNetworkStatusListenerCallbackEvent);
            NativeTIM.tIMKickedOfflineCallbackDelegate = new NativeTIM.TIMKickedOfflineCallbackDelegate(OnTIMKickedOfflineCallbackEvent);
            NativeTIM.tIMUserSigExpiredCallbackDelegate = new NativeTIM.TIMUserSigExpiredCallbackDelegate(OnTIMUserSigExpiredCallbackEvent);
            NativeTIM.tIMOnAddFriendCallbackDelegate = new NativeTIM.TIMOnAddFriendCallbackDelegate(OnTIMOnAddFriendCallbackEvent);
            NativeTIM.tIMOnDeleteFriendCallbackDelegate = new NativeTIM.TIMOnDeleteFriendCallbackDelegate(OnOnDeleteFriendCallbackEvent);
            NativeTIM.tIMUpdateFriendProfileCallbackDelegate = new NativeTIM.TIMUpdateFriendProfileCallbackDelegate(OnTIMUpdateFriendProfileCallbackEvent);
            NativeTIM.tIMFriendAddRequestCallbackDelegate = new NativeTIM.TIMFriendAddRequestCallbackDelegate(OnIMFriendAddRequestCallbackEvent);
            NativeTIM.tIMLogCallbackDelegate = new NativeTIM.TIMLogCallbackDelegate(OnIMLogCallbackCallbackEvent);
            NativeTIM.tIMMsgUpdateCallbackDelegate = new NativeTIM.TIMMsgUpdateCallbackDelegate(OnIMMsgUpdateCallbackEvent);

            //消息已读
            NativeTIM.onTIMSendTIMMsgReportReadedDelegate = new NativeTIM.OnTIMSendTIMMsgReportReadedDelegate(OnSendTIMMsgReportReadedCallBack);


            //获取好友列表
            NativeTIM.onTIMFriendshipGetFriendProfileListCallBackDelegate = new NativeTIM.OnTIMFriendshipGetFriendProfileListCallBackDelegate(OnTIMFriendshipGetFriendProfileListCallBack);

            //获取会话列表
            NativeTIM.onTIMConvGetLocalConvListCallBackDelegate = new NativeTIM.OnTIMConvGetLocalConvListCallBackDelegate(OnTIMConvGetLocalConvListCallBack);


            // This callback takes its user data as an int, which carries the module value from
            // TIMProfileGetUserProfileList.
            NativeTIM.onTIMProfileGetUserProfileListCallBackDelegate = new NativeTIM.OnTIMProfileGetUserProfileListCallBackDelegate(OnTIMProfileGetUserProfileListCallBack);

            //修改自己信息
            NativeTIM.onTIMProfileModifySelfUserProfileCallBackDelegate = new NativeTIM.OnTIMProfileModifySelfUserProfileCallBackDelegate(OnTIMProfileModifySelfUserProfileListCallBack);
            //修改好友信息
            NativeTIM.onTIMFriendshipModifyFriendProfileCallBackDelegate = new NativeTIM.OnTIMFriendshipModifyFriendProfileCallBackDelegate(OnTIMFriendshipModifyFriendProfileCallBack);

            //获取消息列表
            NativeTIM.onTIMMsgGetMsgListCallbackDelegate = new NativeTIM.OnTIMMsgGetMsgListCallbackDelegate(OnTIMMsgGetMsgListCallback);


            NativeTIM.onTIMMsgDownloadElemToPathCallbackDelegate = new NativeTIM.OnTIMMsgDownloadElemToPathCallbackDelegate(OnTIMMsgDownloadElemToPathCallback);
            // The send callback's user data is an int, matching the sendId the send methods pass
            // in.
            NativeTIM.onTIMMsgSendNewMsgCallBackDelegate = new NativeTIM.OnTIMMsgSendNewMsgCallBackDelegate(OnTIMMsgSendNewMsgCallBack);
            //获取未决列表
            NativeTIM.onTIMFriendshipGetPendencyListCallBackDelegate = new NativeTIM.OnTIMFriendshipGetPendencyListCallBackDelegate(OnTIMFriendshipGetPendencyListCallBack);

            //添加好友
            NativeTIM.onTIMFriendshipAddFriendCallBackDelegate = new NativeTIM.OnTIMFriendshipAddFriendCallBackDelegate(OnTIMFriendshipAddFriendCallBack);
            //拉取其它群信息

            NativeTIM.onTIMGroupGetGroupInfoListCallbackDelegate = new NativeTIM.OnTIMGroupGetGroupInfoListCallbackDelegate(OnTIMGroupGetGroupInfoListCallback);
            NativeTIM.onTIMSetConfigCallbackDelegate = new NativeTIM.OnTIMSetConfigCallbackDelegate(TIMSetConfigCallbackEvent);


            NativeTIM.onTIMConvCreateCallbackDelegate = new NativeTIM.OnTIMConvCreateCallbackDelegate(OnIMConvCreateCallBack);
            NativeTIM.onTIMConvDeleteCallbackDelegate = new NativeTIM.OnTIMConvDeleteCallbackDelegate(OnTIMConvDeleteCallbackDelegate);
            NativeTIM.onTIMFriendshipHandleFriendAddRequestCallbackDelegate = new NativeTIM.OnTIMFriendshipHandleFriendAddRequestCallbackDelegate(HandleFriendAddRequestCallBack);
            NativeTIM.onTIMFriendshipDeleteFriendCallbackDelegate = new NativeTIM.OnTIMFriendshipDeleteFriendCallbackDelegate(OnTIMFriendshipDeleteFriendCallBack);


        }

        #region 添加监听器回调
        /// <summary>
        /// 添加监听器回调
        /// </summary>
        public void AddListenerCallback()
        {

            //添加监听
            NativeTIM.TIMAddRecvNewMsgCallback(NativeTIM.tIMRecvNewMsgCallbackDelegate, (IntPtr)0);//新消息
            // Registers the stored listener delegates with the SDK, each with a zero user-data
            // pointer. InitTImSdk calls this only after InitCallbackDelegate has filled the fields
            // and TIMInit has succeeded.
            NativeTIM.TIMSetMsgReadedReceiptCallback(NativeTIM.tIMMsgReadedReceiptCallbackDelegate, (IntPtr)0);//已读回执
            NativeTIM.TIMSetMsgRevokeCallback(NativeTIM.tIMMsgRevokeCallbackDelegate, (IntPtr)0);//消息撤回
            NativeTIM.TIMSetMsgElemUploadProgressCallback(NativeTIM.tIMMsgElemUploadProgressCallbackDelegate, (IntPtr)0);//上传进度
            NativeTIM.TIMSetGroupTipsEventCallback(NativeTIM.tIMGroupTipsEventCallbackDelegate, (IntPtr)0);//群会话事件
            NativeTIM.TIMSetConvEventCallback(NativeTIM.tIMConvEventCallbackDelegate, (IntPtr)0);//会话监听


            NativeTIM.TIMSetNetworkStatusListenerCallback(NativeTIM.tIMNetworkStatusListenerCallbackDelegate, (IntPtr)0);//网络状态变更
            NativeTIM.TIMSetKickedOfflineCallback(NativeTIM.tIMKickedOfflineCallbackDelegate, (IntPtr)0);//被T回调
            NativeTIM.TIMSetUserSigExpiredCallback(NativeTIM.tIMUserSigExpiredCallbackDelegate, (IntPtr)0);//账号登录票据过期
            NativeTIM.TIMSetOnAddFriendCallback(NativeTIM.tIMOnAddFriendCallbackDelegate, (IntPtr)0);//新增好友
            NativeTIM.TIMSetOnDeleteFriendCallback(NativeTIM.tIMOnDeleteFriendCallbackDelegate, (IntPtr)0);//删除好友   
            NativeTIM.TIMSetUpdateFriendProfileCallback(NativeTIM.tIMUpdateFriendProfileCallbackDelegate, (IntPtr)0);//更新好友资料
            NativeTIM.TIMSetFriendAddRequestCallback(NativeTIM.tIMFriendAddRequestCallbackDelegate, (IntPtr)0);//收到好友请求
            NativeTIM.TIMSetMsgUpdateCallback(NativeTIM.tIMMsgUpdateCallbackDelegate, (IntPtr)0);//消息变更

        }

        private void OnIMMsgUpdateCallbackEvent(IntPtr jsonMsgArray, IntPtr user_data)
        {
            string jsonstr = this.MarshalNativeToManaged(jsonMsgArray);
            Console.WriteLine("OnIMMsgUpdateCallbackEvent:");
        }

        private void OnIMLogCallbackCallbackEvent(TIMLogLevel tIMLogLevel, string log, IntPtr user_data)
        {
            // Every SDK log line is echoed to the console with its level.
            Console.WriteLine($"OnIMLogCallbackCallbackEvent:tIMLogLevel:{tIMLogLevel};log:{log}");
        }

        private void OnIMFriendAddRequestCallbackEvent(IntPtr jsonFriendProfileUpdateArray, IntPtr user_data)
        {
        }

        private void OnTIMUpdateFriendProfileCallbackEvent(IntPtr jsonFriendProfileUpdateArray, IntPtr user_data)
        {
            Console.WriteLine("OnTIMUpdateFriendProfileCallbackEvent:");
        }

        private void OnTIMOnAddFriendCallbackEvent(IntPtr jsonIdentifierArray, IntPtr user_data)
        {
            Console.WriteLine("OnTIMOnAddFriendCallbackEvent:");
        }

        private void OnOnDeleteFriendCallbackEvent(IntPtr jsonIdentifierArray, IntPtr user_data)
        {
            Console.WriteLine("OnTIMOnAddFriendCallbackEvent:");
        }

        private void OnIMGroupTipsEventCallbackEvent(IntPtr jsonGroupTipArray, IntPtr user_data)
        {
            Console.WriteLine("OnIMGroupTipsEventCallbackEvent:");
        }

        private void OnTIMUserSigExpiredCallbackEvent(IntPtr jsonIdentifierArray, IntPtr user_data)
        {
            Console.WriteLine("OnTIMUserSigExpiredCallbackEvent:");
            // Besides logging, a user-signature expiry is forwarded to the login listener.
            tIMLoginCallabck?.OnTIMUserSigExpiredCallback();
        }
        //消息上传进度
        private void OnIMMsgElemUploadProgressCallbackEvent(IntPtr jsonMsg, uint index, uint cur_size, uint total_size, IntPtr user_data)
        {
            // Upload progress is only written to the console as current and total sizes; no
            // listener receives it.
            Console.WriteLine($"OnIMMsgElemUploadProgressCallbackEvent:cur_size-{cur_size};total_size-{total_size}");
        }


        private void OnIMMsgRevokeCallbackEvent(IntPtr jsonMsgLocatorArray, IntPtr user_data)
        {
            Console.WriteLine("OnIMMsgRevokeCallbackEvent:");
        }

        private void OnIMMsgReadedReceiptCallbackEvent(IntPtr jsonMsgReadedReceiptArray, IntPtr user_data)
        {
            Console.WriteLine("OnIMMsgReadedReceiptCallbackEvent:");
        }


        /// <summary>
        /// 收到消息回调
        /// </summary>
        /// <param name="jsonMsgArray"></param>
        /// <param name="user_data"></param>
        private void OnTIMRecvNewMsgCallbackEvent(IntPtr jsonMsgArray, IntPtr user_data)
        {
            string jsonstr = this.MarshalNativeToManaged(jsonMsgArray);
            if (!string.IsNullOrEmpty(jsonstr))
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<List<Message>>(jsonstr);
                    // The whole array goes to the listener in one call. Parse failures and
                    // exceptions thrown by the listener are both caught and logged.
                    tIMsgCallback?.OnTIMRecvNewMsg(result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("OnTIMRecvNewMsgCallbackEvent:" + e.Message);
                }
            }
        }


        #endregion

        #endregion












        /// <summary>
        /// 结构体转指针
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IntPtr StructToIntPtr<T>(T info)
        {
            // Allocates an unmanaged block of exactly Marshal.SizeOf bytes with AllocHGlobal and
            // writes the struct into it. The caller owns the block, and IntPtrToStruct frees it.
            // fDeleteOld is false because the block is new and holds no earlier structure.
            int NativeInt = (int)System.Runtime.InteropServices.Marshal.SizeOf(info);
            byte[] InfoByte = new byte[NativeInt];
            IntPtr StringPtr = Marshal.AllocHGlobal(NativeInt);
            System.Runtime.InteropServices.Marshal.StructureToPtr(info, StringPtr, false);
            Marshal.Copy(StringPtr, InfoByte, 0, NativeInt);
            return StringPtr;
        }

        /// <summary>
        /// 指针转结构体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public static T IntPtrToStruct<T>(IntPtr ptr)
        {
            T result = default(T);
            // Reads the struct first and only then frees the block with FreeHGlobal. ptr must
            // therefore come from AllocHGlobal, as StructToIntPtr's does, and must not be used
            // after this call.
            object obj = Marshal.PtrToStructure(ptr, typeof(T));
            Marshal.FreeHGlobal(ptr);
            // If the read object is not a T, default(T) is returned.
            if (obj is T)
            {
                result = (T)((object)obj);
            }
            return result;
        }

        public static unsafe void Copy(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            // These checks throw a bare ArgumentException for null arrays, negative offsets or
            // count, or a range past either array's end. Example: source length 10, sourceOffset
            // 8, count 3 fails because only 2 bytes remain.
            if (source == null || target == null)
            {
                throw new ArgumentException();
            }
            if (sourceOffset < 0 || targetOffset < 0 || count < 0)
            {
                throw new ArgumentException();
            }
            if (source.Length - sourceOffset < count || target.Length - targetOffset < count)
            {
                throw new ArgumentException();
            }
            // Both arrays are pinned so the raw pointers stay valid while bytes are copied one at
            // a time, front to back; a count of 0 copies nothing.
            fixed (byte* ptr = source)
            {
                fixed (byte* ptr2 = target)
                {
                    byte* ptr3 = ptr + sourceOffset;
                    byte* ptr4 = ptr2 + targetOffset;
                    while (count-- > 0)
                    {
                        *(ptr4++) = *(ptr3++);
                    }
                }
            }
        }
        /// <summary>
        /// 指针转string
        /// </summary>
        /// <param name="intPtr"></param>
        /// <returns></returns>
        private static string PtrToString(IntPtr intPtr)
        {
            // Used only for the version string. JSON payloads go through MarshalNativeToManaged,
            // which decodes UTF-8.
            return Marshal.PtrToStringAnsi(intPtr);

        }

        /// <summary>
        /// Native指针转C#字符串
        /// </summary>
        /// <param name="pNativeData">原始指针</param>
        /// <returns>C#下的字符串</returns>
        public  string MarshalNativeToManaged(IntPtr pNativeData)
        {
            // A zero pointer gives null while an empty native string gives "", so callers can tell
            // a missing payload from an empty one.
            if (pNativeData == IntPtr.Zero)
                return null;

            var size = GetNativeDataSize(pNativeData);
            if (size == 0)
                return "";

            // size counts the bytes before the terminator, so all of them are copied.
            var bytes = new byte[size];
            Marshal.Copy(pNativeData, bytes, 0, size);

            // Decoded as UTF-8, unlike PtrToString, which reads ANSI. Example: native bytes 7B 7D
            // 00 give size 2 and the string "{}".
            return Encoding.UTF8.GetString(bytes);
        }

        public int GetNativeDataSize(IntPtr ptr)
        {
            int size = 0;
            size = 0;
            // Scans for the first zero byte; ReadByte returns an unsigned byte, so every non-zero
            // value counts. Example: bytes 61 62 00 give 2. The pointer must lead to a
            // zero-terminated buffer, because the loop has no upper bound.
            while (Marshal.ReadByte(ptr, size) > 0)
            {
                size++;
            }
            return size;
        }
    }
}
