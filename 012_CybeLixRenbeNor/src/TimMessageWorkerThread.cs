/*
 * Receives TIM SDK messages through AddMessage, drains them on a background polling loop, and
 * routes each message element through MessageMediator by element type to handlers for chat
 * content, friend changes and consultation call signalling. Custom elements are a second-stage
 * dispatch: their data is parsed as consultation info and re-dispatched by call status, with
 * customConsultationInfo holding the call in progress (null when idle). For about five seconds
 * after StartThread, incoming custom messages are buffered, and when the timer fires only the
 * newest one is handled. The constructor registers all listeners, StartThread starts the loop and
 * timer, and UnInit removes the listeners and stops the loop. contactViewModel and
 * messageViewModel must be assigned before incoming calls or friend changes arrive.
 */
using Autofac;
using Caliburn.Micro;
using Infrastructure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Volo.Abp.DependencyInjection;
namespace CybeLix.RenbeNor
{
    /// <summary>
    ///会诊连接
    /// </summary>
    public class TimMessageWorkerThread
    {
        private readonly WavSoundPlayThread wavSoundPlayThread;
        private readonly ILifetimeScope lifetimeScope;
        private readonly IWindowManager windowManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// The message that opened the current incoming-call dialog; its sender is compared when
        /// deciding whether to ignore a Cancel for another call, and it is cleared whenever the
        /// call state is reset.
        /// </summary>
        private TIM.Message _message;
        private readonly Random _random;
        public ContactViewModel contactViewModel;
        public MessageViewModel messageViewModel;
        /// <summary>
        /// The processing loop keeps running while this is true; UnInit clears it and the loop
        /// exits after its current pass.
        /// </summary>
        private bool isStart;
        /// <summary>
        /// The consultation currently ringing or in progress; while it is non-null, requests
        /// carrying another Call_Id are answered busy.
        /// </summary>
        public TIM.CustomConsultationInfo customConsultationInfo;

        /// <summary>
        /// ETOUCH掌媒通讯录信息（会诊信息）
        /// </summary>
        public TIM.CustomConsultationInfo etouchConsulationInfo;

        /// <summary>
        /// Filled by AddMessage and drained by GetMessage, both under mLocker; UnInit sets it to
        /// null and AddMessage recreates it.
        /// </summary>
        private Queue<TIM.Message> timMessage { get; set; }
        /// <summary>
        /// While true, incoming custom elements are buffered in ConsultationList instead of
        /// handled; the first-load timer clears it.
        /// </summary>
        private Boolean IsFirstLoad = true;//第一次登陆标记
        private List<TIM.Message> ConsultationList = new List<TIM.Message>();//离线会诊消息

        /// <summary>
        /// 普通会诊窗体
        /// </summary>
        private ConRequestViewModel conRequestViewModel;


        public TimMessageWorkerThread(WavSoundPlayThread wavSoundPlayThread, ILifetimeScope lifetimeScope, IWindowManager windowManager, IEventAggregator eventAggregator)
        {
            this.wavSoundPlayThread = wavSoundPlayThread;
            this.lifetimeScope = lifetimeScope;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;

            // Listeners are registered here, before the queue exists, so they are in place before
            // StartThread can dispatch anything.
            CreateMessageMediator();
            timMessage = new Queue<TIM.Message>();
            isStart = true;


        }

        #region 创建处理Elem消息

        /// <summary>
        /// Three key spaces share the mediator: element types, friend-change types and call
        /// statuses, each listener receiving the message plus its typed payload.
        /// </summary>
        private void CreateMessageMediator()
        {
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_Custom, ProcessElemCustomEvent);
            // Text, sound, file, image and video elements all go through ProcessElem, which
            // re-dispatches them by conversation type.
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_Text, ProcessElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_Sound, ProcessElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_File, ProcessElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_Image, ProcessElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_Video, ProcessElem);

            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_FriendChange, ProcessFriendChangeElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_ProfileChange, ProcessProfileChangeElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_GroupReport, ProcessGroupReportElem);
            MessageMediator.AddListener<TIM.Message, TIM.Elem>(TIM.TIMElemType.kTIMElem_GroupTips, ProcessGroupTipsElem);

            // Friend-change listeners are reached from ProcessFriendChangeElem, keyed by the
            // change type inside the element.
            MessageMediator.AddListener<TIM.Message, TIM.FriendChangeElem>(TIM.TIMFriendChangeType.kTIMFriendChange_FriendProfileUpdate, kTIMFriendChangeFriendProfileUpdate);
            MessageMediator.AddListener<TIM.Message, TIM.FriendChangeElem>(TIM.TIMFriendChangeType.kTIMFriendChange_FriendAdd, TIMFriendChangeFriendAdd);
            MessageMediator.AddListener<TIM.Message, TIM.FriendChangeElem>(TIM.TIMFriendChangeType.kTIMFriendChange_FriendDel, TIMFriendChangeFriendDel);
            MessageMediator.AddListener<TIM.Message, TIM.FriendChangeElem>(TIM.TIMFriendChangeType.kTIMFriendChange_PendencyAdd, TIMFriendChangePendencyAdd);

            // Call-status listeners are reached from ProcessElemCustomMessage with a parsed
            // CustomConsultationInfo payload.
            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.kTIMCallStatus_Request, ConfDiaLing);
            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.kTIMCallStatus_Cancel, ConfBeHandUp);
            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.KTIMCallStatus_Notify_Free, ConfChangeSignalInfo);
            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.kTIMCallStatus_Reply_Busy, ConfLineBusy);

            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.kTIMCallStatus_Agree, ETouchAgree);
            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.kTIMCallStatus_ETouchReject, ETouchReject);
            MessageMediator.AddListener<TIM.Message, TIM.CustomConsultationInfo>(TIM.CallStatus.kTIMCallStatus_Confirm, ETouchClose);
        }

        #endregion 创建处理Elem消息

        /// <summary>
        /// Enqueues in list order under the shared lock, so the loop sees messages first in, first
        /// out.
        /// </summary>
        public void AddMessage(List<TIM.Message> messages)
        {
            lock (mLocker)
            {
                if (timMessage == null)
                {
                    timMessage = new Queue<TIM.Message>();
                }

                for (int i = 0; i < messages.Count; i++)
                {
                    timMessage.Enqueue(messages[i]);
                }
            }
        }

        /// <summary>
        /// 获取消息（从消息队列中）
        /// </summary>
        /// <returns></returns>
        public TIM.Message GetMessage()
        {
            // The emptiness check and Dequeue share one lock so the count cannot change between
            // them; null means empty or after UnInit.
            lock (mLocker)
            {
                if (timMessage != null && timMessage.Count > 0)
                {
                    return timMessage.Dequeue();
                }
            }

            return null;
        }

        //启动线程
        public void StartThread()
        {


            // The loop runs on a thread-pool thread and is not awaited, so StartThread returns at
            // once.
            var t1 = Task.Run(() =>
            {
                ProcessMessageThread();
            }).ConfigureAwait(false);

            FirstLoadTimerEvent();
        }

        //第一次登陆
        private void FirstLoadTimerEvent()
        {

            var t1 = Task.Run(() =>
            {

                // One-shot timer: the first Elapsed stops and disposes it, processes the buffered
                // messages, and only then clears IsFirstLoad.
                System.Timers.Timer firstLoadTimer = new System.Timers.Timer();
                firstLoadTimer.Interval = 5000;
                firstLoadTimer.Elapsed += (s, e) =>
                {
                    firstLoadTimer.Stop();
                    firstLoadTimer.Dispose();
                    ProsesOffLineConMessage();
                    IsFirstLoad = false;
                };
                firstLoadTimer.Start();
            }).ConfigureAwait(false);

        }

        /// <summary>
        /// Each message's elements are dispatched in array order; the 10 ms sleep follows every
        /// pass, even one that handled a message, so at most about 100 messages per second are
        /// handled.
        /// </summary>
        private void ProcessMessageThread()
        {
            while (isStart)
            {
                TIM.Message message = GetMessage();
                try
                {
                if (message != null)
                {
                    for (int i = 0; i < message.Message_Elem_Array.Count; i++)
                    {
                        // Keyed by element type to the listeners registered in
                        // CreateMessageMediator.
                        MessageMediator.DispathMessage<TIM.Message, TIM.Elem>(message.Message_Elem_Array[i].Elem_Type, message, message.Message_Elem_Array[i]);
                    }
                }
                }
                catch (Exception ex)
                {
                    // 一条消息处理失败不能结束消息线程
                    ConsoleManager.WriteError("ProcessMessageThread:" + ex.Message);
                }
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Removes every mediator listener, stops the loop, and drops queued messages that were not
        /// yet taken.
        /// </summary>
        public void UnInit()
        {
            MessageMediator.RemoveAllListener();
            isStart = false;
            timMessage = null;
        }


        /// <summary>
        /// Builds a new outgoing request with a fresh GUID Call_Id. Room_Id comes from local time
        /// as HHmmssfff, e.g. 14:05:09.123 gives 140509123; the largest value, 235959999, fits in a
        /// uint.
        /// </summary>
        public TIM.CustomConsultationInfo CreateConsultaionMsg(string[] inviteList)
        {
            TIM.CustomConsultationInfo callInfo = new TIM.CustomConsultationInfo
            {
                Call_Id = Guid.NewGuid().ToString(),
                Call_Type = TIM.CallType.kTIMCallType_Active, //主动请求
                Call_Status = TIM.CallStatus.kTIMCallStatus_Request, //请求呼叫
                inviteList = inviteList,
                Room_Id = Convert.ToUInt32(DateTime.Now.ToString("HHmmssfff"))
            };
            return callInfo;
        }

        /// <summary>
        /// 向目标列表发送ETOUCH应用状态(确认收到ETOUCH应用态申请)
        /// </summary>
        public async void ETouchApp(string deviceId, string deviceName)
        {
        }

        /// <summary>
        /// 确认ETOUCH应用态结束
        /// </summary>
        public async void ETouchClose(TIM.Message message, TIM.CustomConsultationInfo customConsultationInfo)
        {
            // Registered for the Confirm status; it completes without doing anything.
            await Task.CompletedTask;
        }

        /// <summary>
        /// 被叫方拒绝ETOUCH应用态
        /// </summary>
        public async void ETouchRejectBySelf()
        {
            await Task.CompletedTask;
        }

        private async void ETouchAgree(TIM.Message messag, TIM.CustomConsultationInfo customConsultationInfo)
        {
            await Task.CompletedTask;
        }

        private async void ETouchReject(TIM.Message messag, TIM.CustomConsultationInfo customConsultationInfo)
        {
            await Task.CompletedTask;
        }



        /// <summary>
        /// 收集会诊信息
        /// </summary>
        /// <param name="message"></param>
        private void AddConMessage(TIM.Message message)
        {
            lock (mLocker)
            {
                ConsultationList.Add(message);
                TIM.TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type, TIM.JsonExtension.ToJsonString(message));//已读上报
                Console.WriteLine($"刚登陆收到会诊信息:当前:总条数{ConsultationList.Count}");
            }
        }

        /// <summary>
        /// 处理会诊会诊信息
        /// </summary>
        private void ProsesOffLineConMessage()
        {
            // Only the newest buffered message is handled, e.g. server times 10, 30 and 20 select
            // the one at 30; the rest stay reported read but unhandled.
            if (ConsultationList.Count > 0)
            {
                TIM.Message message = ConsultationList.OrderBy(t => t.Message_Server_Time).ToList().LastOrDefault();

                // Only element 0 is handled, as the custom element.
                ProcessElemCustomMessage(message, message.Message_Elem_Array[0] as TIM.CustomElem);

                //消息已读
                TIM.TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type);
            }
        }

        /// <summary>
        /// 处理自定义消息类型
        /// </summary>
        /// <param name="message"></param>
        /// <param name="elem"></param>
        public void ProcessElemCustomEvent(TIM.Message message, TIM.Elem elem)
        {
            // Own messages are dropped; during the first-load window the rest are buffered rather
            // than handled.
            if (message.Message_Is_From_Self == false) //自己发的消息不处理
            {
                if (IsFirstLoad)
                {
                    AddConMessage(message);
                    return;
                }
                ProcessElemCustomMessage(message, elem as TIM.CustomElem);
            }
        }

        /// <summary>
        /// Two fixed data strings are handled as simple notifications; any other data is parsed as
        /// consultation info and routed according to whether a call is active and whether the
        /// Call_Id matches it.
        /// </summary>
        public async void ProcessElemCustomMessage(TIM.Message message, TIM.CustomElem elem)
        {
            var data = elem.Custom_Elem_Data;
            if (data == "group_create")
            {
                TIM.TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type);
                return;
            }

            if (data == "ebs_community_like")
            {

                TIM.TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type);
                await eventAggregator.PublishOnUIThreadAsync(new EbsCommunityLikeMsg());
                return;
            }


            // When parsing yields null, nothing is dispatched and the message is only reported
            // read at the end.
            TIM.CustomConsultationInfo consultationInfo = elem.Custom_Elem_Data.ToEntityData<TIM.CustomConsultationInfo>();

            if (consultationInfo != null)
            {
                if (customConsultationInfo == null)
                {
                    // Idle: the signal is dispatched straight by its status, e.g. Request reaches
                    // ConfDiaLing.
                    MessageMediator.DispathMessage(consultationInfo.Call_Status, message, consultationInfo);
                }
                else
                {
                    // A call is active and this signal belongs to a different call.
                    if (consultationInfo.Call_Id != customConsultationInfo.Call_Id)
                    {
                        // A Cancel from someone other than the current caller, while an incoming
                        // dialog is open, is ignored and returns without reporting the message
                        // read.
                        if (message.Message_Sender != _message?.Message_Sender && conRequestViewModel != null && consultationInfo.Call_Status == TIM.CallStatus.kTIMCallStatus_Cancel)
                        {
                            return;
                        }

                        // The incoming Request is answered with Reply_Busy in the same
                        // conversation, so the other caller gets a busy signal.
                        if (consultationInfo.Call_Status == TIM.CallStatus.kTIMCallStatus_Request)
                        {
                            consultationInfo.Call_Status = TIM.CallStatus.kTIMCallStatus_Reply_Busy; //会诊中，自动处理为忙线
                            TIM.TImSdkService.GetInstance.TIMMsgSendConsultationMsg(message.Message_Conv_Id, consultationInfo);
                        }
                        else if (consultationInfo.Call_Status == TIM.CallStatus.kTIMCallStatus_Cancel)
                        {
                            // A Cancel for another call reaches ConfBeHandUp, and then all call
                            // state is reset.
                            MessageMediator.DispathMessage(consultationInfo.Call_Status, message, consultationInfo);

                            customConsultationInfo = null;
                            etouchConsulationInfo = null; //会诊结束清空
                            _message = null;
                        }

                        TIM.TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type);
                        return;
                    }



                    //被叫收到忙线消息
                    if (consultationInfo.Call_Status == TIM.CallStatus.kTIMCallStatus_Reply_Busy)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new LineBusyMsg());
                    }
                    //被叫收到 取消、拒绝 消息
                    else if (consultationInfo.Call_Status == TIM.CallStatus.kTIMCallStatus_Cancel || consultationInfo.Call_Status == TIM.CallStatus.kTIMCallStatus_Reject)
                    {
                        // The stored call object is dispatched, not the parsed one, before the
                        // state is reset.
                        MessageMediator.DispathMessage(consultationInfo.Call_Status, message, customConsultationInfo);

                        customConsultationInfo = null;
                        etouchConsulationInfo = null; //会诊结束清空
                        _message = null;
                    }
                    else
                    {
                        // Status and VideoId are copied into the stored object, so listeners and
                        // later checks see the same instance.
                        customConsultationInfo.Call_Status = consultationInfo.Call_Status;
                        customConsultationInfo.VideoId = consultationInfo.VideoId;
                        MessageMediator.DispathMessage(consultationInfo.Call_Status, message, customConsultationInfo);
                    }
                }

            }

            // Reached when parsing failed or after any same-call branch.
            TIM.TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type);
        }

        //被叫收到会诊请求 会诊中
        public void ConfDiaLing(TIM.Message message, TIM.CustomConsultationInfo customInfo)
        {
            // Already in a call: the request is left unanswered here; busy replies are sent by
            // ProcessElemCustomMessage.
            if (customConsultationInfo != null)
            {
                //忙线
                return;
            }

            if (message.Message_Conv_Id == "administrator")
            {
                return;
            }

            // The call state is claimed before any UI work, so a second request arriving meanwhile
            // is treated as busy.
            customConsultationInfo = customInfo;
            // The caller is the Sponsor when given, otherwise the message sender; the later Cancel
            // also goes to this identifier.
            var identifier = string.IsNullOrWhiteSpace(customInfo.Sponsor) ? message.Message_Sender : customInfo.Sponsor;
            var profile = contactViewModel.GetConfSendUserInfo(identifier);

            // Without a profile, a Cancel is sent back in the same conversation and the state is
            // reset.
            if (profile == null)
            {
                //不能找到用户信息
                customConsultationInfo.Call_Status = TIM.CallStatus.kTIMCallStatus_Cancel;
                TIM.TImSdkService.GetInstance.TIMMsgSendConsultationMsg(message.Message_Conv_Id, customConsultationInfo);
                customConsultationInfo = null;
                etouchConsulationInfo = null; //会诊结束清空
                _message = null;
                return;
            }

            // Runs on the UI thread: any previous dialog is closed, a new one is resolved from the
            // container and shown modally, and the outcome is read after it closes.
            Execute.OnUIThreadAsync(async () =>
            {
                //是否存在这个confRequest窗体，存在就关闭原来的窗体，打开新的窗体
                if (this.conRequestViewModel != null)
                {
                    await conRequestViewModel.TryCloseAsync();
                }

                //使用容器对象解析以构造新的窗体
                conRequestViewModel = lifetimeScope.Resolve<ConRequestViewModel>();

                conRequestViewModel.Init(customConsultationInfo, profile.Idenitifer, profile.FaceUrl, profile.GetNickName());

                // Set just before the dialog opens, so the ignore-Cancel check compares against
                // this caller.
                this._message = message;

                await windowManager.ShowDialogAsync(conRequestViewModel);

                if (conRequestViewModel?.CallNotConnectedType == CallNotConnectedType.Accept)//如果被叫人点击了捆绑监控视频，主叫人会收到通知
                {
                    await eventAggregator.PublishOnUIThreadAsync(new AcceptConRequestCloseVideoMsg(customConsultationInfo, string.IsNullOrWhiteSpace(customInfo.Sender) ? profile.Idenitifer : customInfo.Sender));
                }
                else if (conRequestViewModel?.CallNotConnectedType == CallNotConnectedType.OwnerRefuse)//自己拒绝
                {
                    // Returning here skips clearing conRequestViewModel at the end, so it keeps
                    // the closed dialog's view model and the call state is left as is.
                    return;
                }
                else
                {
                    //忙线或超时
                    if (customConsultationInfo != null)
                    {
                        customConsultationInfo.Call_Status = TIM.CallStatus.kTIMCallStatus_Cancel;
                        // The Cancel goes to the caller: Sponsor when present, otherwise the sender.
                        TIM.TImSdkService.GetInstance.TIMMsgSendConsultationMsg(identifier, customConsultationInfo);
                        customConsultationInfo = null;
                        etouchConsulationInfo = null; //会诊结束清空
                        _message = null;
                    }
                }
                conRequestViewModel = null;
            });
        }

        //主叫自己挂断
        public async void ConfBeHandUpBySelf(TIM.CustomConsultationInfo customConsultationInfo)
        {
            if (customConsultationInfo == null) { return; }
            try
            {
                customConsultationInfo.Call_Status = TIM.CallStatus.kTIMCallStatus_Cancel;
                //发送群消息有问题，群里面发消息会显示忙线
                for (int i = 0; i < customConsultationInfo.inviteList.Length; i++)
                {
                    TIM.TImSdkService.GetInstance.TIMMsgSendConsultationMsg(customConsultationInfo.inviteList[i], customConsultationInfo);
                }
            }
            catch (Exception)
            {
            }
            await Task.CompletedTask;
        }

        //发起方收到忙线
        private async void ConfLineBusy(TIM.Message t1, TIM.CustomConsultationInfo t2)
        {
            // Reached through the idle dispatch when a Reply_Busy signal arrives.
            await eventAggregator.PublishOnUIThreadAsync(new LineBusyMsg());
        }

        /// <summary>
        /// 会诊呼叫超时取消
        /// </summary>
        /// <param name="message"></param>
        /// <param name="customInfo"></param>

        //发起方自己挂断收到超时
        public async void ConfBeHandUp(TIM.Message message, TIM.CustomConsultationInfo customInfo)
        {
            // Published on every Cancel, whether or not a dialog is open.
            await eventAggregator.PublishOnUIThreadAsync(new VoiceRejectMsg());

            if (conRequestViewModel != null)
            {
                customInfo.Call_Status = TIM.CallStatus.kTIMCallStatus_Cancel;
                // Marking OwnerRefuse makes ConfDiaLing's continuation take its early-return path,
                // so no Cancel is sent back to the caller.
                conRequestViewModel.CallNotConnectedType = CallNotConnectedType.OwnerRefuse;
                await conRequestViewModel?.TryCloseAsync();
            }
        }

        /// <summary>
        /// 处理会诊改变信号
        /// </summary>
        /// <param name="message"></param>
        /// <param name="customConsultationInfo"></param>
        public void ConfChangeSignalInfo(TIM.Message message, TIM.CustomConsultationInfo customConsultationInfo)
        {
            // The parameter shadows the field; the incoming VideoId is forwarded to
            // ConsultationSignalChangeEvent listeners.
            if (customConsultationInfo != null)
            {
                MessageMediator.DispathMessage(EventBusType.ConsultationSignalChangeEvent, customConsultationInfo.VideoId);
            }
        }


        #region 处理Elem消息
        public void ProcessElem(TIM.Message message, TIM.Elem elem)
        {
            //只处理别人发的消息的提示音
            if (!message.Message_Is_From_Self)
            {
                // Only messages from others play the sound; every message is still dispatched.
                wavSoundPlayThread.PlayWav(Resource.msg);
            }
            // Second-stage dispatch by conversation type, with the element passed through
            // unchanged.
            MessageMediator.DispathMessage(message.Message_Conv_Type, message, elem);
        }

        public void ProcessFriendChangeElem(TIM.Message message, TIM.Elem elem)
        {
            TIM.FriendChangeElem friendChangeElem = elem as TIM.FriendChangeElem;
            // Second-stage dispatch by change type to the handlers registered in
            // CreateMessageMediator.
            MessageMediator.DispathMessage(friendChangeElem.Friend_Change_Elem_Change_Type, message, friendChangeElem);
        }
        #endregion 处理Elem消息

        #region 处理FriendChange消息
        //好友资料变更
        private void kTIMFriendChangeFriendProfileUpdate(TIM.Message message, TIM.FriendChangeElem elem)
        {
            ConsoleManager.WriteInfo("kTIMFriendChangeFriendProfileUpdate-好友资料变更");
            List<TIM.ProfileInfoItem> list = elem.Friend_Change_Elem_Friend_Profile_Update_Item_Array;
        }

        //好友变更通知 我同意好友收到的通知
        private void TIMFriendChangeFriendAdd(TIM.Message message, TIM.FriendChangeElem elem)
        {
            ConsoleManager.WriteInfo("TIMFriendChangeFriendAdd-好友变更通知 我同意好友收到的通知");
            string[] identifiers = elem.Friend_Change_Elem_Friend_Add_Identifier_Array;

            // Fetches the profiles of the newly added identifiers.
            TIM.TImSdkService.GetInstance.TIMProfileGetUserProfileList(identifiers, true, 2);
        }
        //好友变更通知 别人删除我通知
        private void TIMFriendChangeFriendDel(TIM.Message message, TIM.FriendChangeElem elem)
        {
            ConsoleManager.WriteInfo("TIMFriendChangeFriendDel-好友变更通知 别人删除我通知");
            string[] identifiers = elem.Friend_Change_Elem_Friend_Del_Identifier_Array;
            // Both view models drop the deleted identifiers, so both must be assigned.
            contactViewModel.ReceiveDeleted(identifiers);
            messageViewModel.ReceiveDeleted(identifiers);
        }

        //好友未决
        private void TIMFriendChangePendencyAdd(TIM.Message message, TIM.FriendChangeElem elem)
        {
            ConsoleManager.WriteInfo("TIMFriendChangePendencyAdd-好友未决");
            //自己发送好友申请后，我的会话列表会有 “等待验证”（隐藏会话）
            if (!message.Message_Is_From_Self)
            {

                List<TIM.FriendAddPendency> FriendChange_Elem_Friend_Add_Pendency_Array = elem.Friend_Change_Elem_Friend_Add_Pendency_Array;

                // The badge is the number of pending requests in this element, e.g. three entries
                // give 3.
                int badge = FriendChange_Elem_Friend_Add_Pendency_Array.Count;
                contactViewModel.UpdateBadgeAsync(badge);

                wavSoundPlayThread.PlayWav(Resource.msg);//来消息声音
            }
        }
        #endregion 处理FriendChange消息

        #region 处理ProfileChange消息

        private void ProcessProfileChangeElem(TIM.Message messag, TIM.Elem elem)
        {
            // Profile changes are only logged.
            ConsoleManager.WriteInfo("ProcessProfileChangeElem-个人资料变更");
        }
        #endregion 处理ProfileChange消息

        #region 处理ProcessGroupReportElem消息

        private void ProcessGroupReportElem(TIM.Message messag, TIM.Elem elem)
        {
            // Group report elements are only logged.
            ConsoleManager.WriteInfo("ProcessGroupReportElem-群组系统通知元素");
        }
        #endregion 处理ProcessGroupReportElem消息

        #region 处理GroupTipsElem消息
        private void ProcessGroupTipsElem(TIM.Message messag, TIM.Elem elem)
        {
            // Group tips elements are only logged.
            ConsoleManager.WriteInfo("ProcessGroupTipsElem-群组系统消息元素");
        }
        #endregion 处理GroupTipsElem消息

        /// <summary>
        /// Static, so the queue and offline buffers of every instance serialise on this one lock.
        /// </summary>
        private static object mLocker = new object();
    }
}
