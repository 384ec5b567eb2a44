using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TIM;
using Message = TIM.Message;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 消息模块：一对一会话列表。每个会话是一个 MessageContentViewModel，选中即为 ActiveItem；
    /// 会话事件与单聊消息经 MessageMediator 到达这里，再交给对应的会话。
    /// </summary>
    public class MessageViewModel : BaseModuleViewModel, IHandle<ElemDownloadedEventBus>
    {
        /// <summary>
        /// 全部会话（Items 只是其中与搜索匹配、且已显示的部分）
        /// </summary>
        private readonly List<MessageContentViewModel> allConvs = new List<MessageContentViewModel>();
        /// <summary>
        /// Backing field for the text that filters the conversation list.
        /// </summary>
        private string searchBox;

        public string SearchBox
        {
            get { return searchBox; }
            set
            {
                // Ordinal comparison. An identical value skips the refilter that rebuilds Items.
                if (string.Equals(searchBox, value, StringComparison.Ordinal))
                {
                    return;
                }
                searchBox = value;
                NotifyOfPropertyChange(nameof(SearchBox));
                FilterConvs();
            }
        }

        public MessageViewModel(ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, IWindowManager windowManager)
            : base(lifetimeScope, eventAggregator, windowManager)
        {
            ModuleSort = 2;
            DisplayName = "消息";
            ToolTip = "消息";
            PathData = ResourceHelper.GetGeometry(ConstValue.Path_Geometry_Menu_Message);

            // 会话事件（ShellViewModel.OnNewConvNotify）与单聊消息（TimMessageWorkerThread.ProcessElem）
            MessageMediator.AddListener<List<ConvInfo>, bool>(TIMConvEvent.kTIMConvEvent_Add, ConvAddEvent);
            // Add and Update share one handler, so an update for an unknown conversation creates
            // it.
            MessageMediator.AddListener<List<ConvInfo>, bool>(TIMConvEvent.kTIMConvEvent_Update, ConvAddEvent);
            MessageMediator.AddListener<List<ConvInfo>, bool>(TIMConvEvent.kTIMConvEvent_Del, ConvDelEvent);
            // Single-chat messages are keyed by the C2C conversation type.
            MessageMediator.AddListener<Message, Elem>(TIMConvType.TIM_C2C, ReceiveC2CMessageEvent);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // 模块不在前台时新增的会话只记入 allConvs，打开模块时补进列表
            if (string.IsNullOrEmpty(SearchBox))
            {
                // Reversing and then inserting at 0 keeps allConvs order at the top. For missing A
                // and B, inserting B then A gives A, B. ToList is needed because Items changes
                // during the loop.
                foreach (var conv in allConvs.Where(t => !Items.Contains(t)).Reverse().ToList())
                {
                    Items.Insert(0, conv);
                }
            }
            // The base runs first so IsActive is true when the read report checks it.
            await base.OnActivateAsync(cancellationToken);
            ReportActiveConvRead();
        }

        protected override async Task ChangeActiveItemAsync(Screen newItem, bool closePrevious, CancellationToken cancellationToken)
        {
            // Reports read for the newly activated conversation after the base switch.
            await base.ChangeActiveItemAsync(newItem, closePrevious, cancellationToken);
            ReportActiveConvRead();
        }

        /// <summary>
        /// 打开的会话未读清零并上报已读
        /// </summary>
        private void ReportActiveConvRead()
        {
            // Only when the module is shown. A null MessageConvInfo makes the test false.
            if (IsActive && ActiveItem is MessageContentViewModel vm && vm.MessageConvInfo?.ConvUnReadNum > 0)
            {
                vm.MessageConvInfo.ConvUnReadNum = 0;
                TImSdkService.GetInstance.TIMMsgReportReaded(vm.MessageConvInfo.ConvId, vm.MessageConvInfo.ConvType);
                UpdateBadge();
            }
        }

        private void UpdateBadge()
        {
            // Counts every conversation, including those hidden by the search.
            Badge = allConvs.Sum(t => t.MessageConvInfo?.ConvUnReadNum ?? 0);
        }

        private MessageContentViewModel FindConv(string convId)
        {
            // Returns the first match. Callers add a conversation only after this returns null.
            return allConvs.FirstOrDefault(t => t.MessageConvInfo?.ConvId == convId);
        }

        /// <summary>
        /// 新建会话：昵称、头像先取好友资料，没有时用会话 id
        /// </summary>
        private MessageContentViewModel AddConv(Action<MessageContentViewModel> init, string convId, bool show)
        {
            var vm = lifetimeScope.Resolve<MessageContentViewModel>();
            init(vm);
            UserProfileInfoEntity profile = null;
            // A null dictionary or a missing profile leaves the initial info.
            if (ConferenceUtils.AllUserProfileListDic?.TryGetValue(convId, out profile) == true)
            {
                vm.UpdateConvInfo(profile);
            }
            // The newest conversation goes first. With show false it lives only in allConvs until
            // OnActivateAsync.
            allConvs.Insert(0, vm);
            if (show && (string.IsNullOrEmpty(SearchBox) || IsMatch(vm, SearchBox)))
            {
                Items.Insert(0, vm);
            }
            return vm;
        }

        /// <summary>
        /// 会话新增/更新：已有的刷新，没有的新建（addFlag 为 false 时先不显示）
        /// </summary>
        private void ConvAddEvent(List<ConvInfo> list, bool addFlag)
        {
            // Conversation events arrive off the UI thread, and Items is bound to the UI.
            Execute.OnUIThread(() =>
            {
                // Group conversations are skipped here.
                foreach (var convInfo in list.Where(t => t.Conv_Type == TIMConvType.TIM_C2C))
                {
                    var vm = FindConv(convInfo.Conv_Id);
                    if (vm == null)
                    {
                        AddConv(t => t.InitMessageConvInfo(convInfo), convInfo.Conv_Id, addFlag);
                    }
                    else
                    {
                        vm.MessageConvInfo.UpdateChatConvInfo(convInfo);
                    }
                }
                UpdateBadge();
                ReportActiveConvRead();
            });
        }

        private void ConvDelEvent(List<ConvInfo> list, bool addFlag)
        {
            RemoveConvs(list.Select(t => t.Conv_Id).ToArray());
        }

        /// <summary>
        /// 好友删除了我：移除与其的会话
        /// </summary>
        internal void ReceiveDeleted(string[] identifiers)
        {
            RemoveConvs(identifiers);
        }

        private void RemoveConvs(string[] convIds)
        {
            // ToList snapshots the matches so allConvs can be changed inside the loop.
            Execute.OnUIThread(async () =>
            {
                foreach (var vm in allConvs.Where(t => convIds.Contains(t.MessageConvInfo?.ConvId)).ToList())
                {
                    allConvs.Remove(vm);
                    // Closes the view model before dropping it from Items.
                    await DeactivateItemAsync(vm, true);
                    Items.Remove(vm);
                }
                UpdateBadge();
            });
        }

        /// <summary>
        /// 单聊消息：交给已载入历史的会话显示；会话不存在时以这条消息新建
        /// </summary>
        private void ReceiveC2CMessageEvent(Message message, Elem elem)
        {
            Execute.OnUIThread(() =>
            {
                var vm = FindConv(message.Message_Conv_Id);
                if (vm == null)
                {
                    // Builds the conversation from the message itself, with 1 unread unless the
                    // message was sent by this user.
                    var convInfo = new ConvInfo
                    {
                        Conv_Id = message.Message_Conv_Id,
                        Conv_Type = TIMConvType.TIM_C2C,
                        Conv_Active_Time = message.Message_Server_Time,
                        Conv_Unread_Num = message.Message_Is_From_Self ? 0 : 1,
                        Conv_Is_Has_LastMsg = true,
                        Conv_Last_Msg = message
                    };
                    // Shown only while the module is active. Otherwise OnActivateAsync adds it
                    // later.
                    AddConv(t => t.InitMessageConvInfo(convInfo), convInfo.Conv_Id, IsActive);
                    UpdateBadge();
                    return;
                }
                var convInfoRow = vm.MessageConvInfo;
                convInfoRow.LastMsg = message;
                convInfoRow.FromSelf = message.Message_Is_From_Self;
                convInfoRow.LastMsgContent = convInfoRow.GetLastMsgContent(message.Message_Elem_Array);
                convInfoRow.ConvActiveTime = convInfoRow.GetDateTime(message.Message_Server_Time);
                // Forwarded only once history is loaded. Until then only the row info above is
                // updated.
                if (vm.IsLoadHistory && vm.ElemTypeEventDic != null && vm.ElemTypeEventDic.ContainsKey(elem.Elem_Type))
                {
                    vm.ElemTypeEventDic[elem.Elem_Type]?.Invoke(message, elem);
                }
                if (!message.Message_Is_From_Self)
                {
                    // 正在看的会话直接上报已读，否则计入未读
                    if (IsActive && ActiveItem == vm)
                    {
                        TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type, TIM.JsonExtension.ToJsonString(message));
                    }
                    else
                    {
                        convInfoRow.ConvUnReadNum++;
                        UpdateBadge();
                    }
                }
            });
        }

        /// <summary>
        /// 历史消息（TIMMsgGetMsgList 的回调）：单聊交给对应会话，其余（会诊群）交给会诊窗口
        /// </summary>
        public void GetMsgListHistory(List<Message> messInfos)
        {
            if (messInfos == null || messInfos.Count == 0)
            {
                return;
            }
            // The first message's type and id decide the whole batch.
            var vm = messInfos[0].Message_Conv_Type == TIMConvType.TIM_C2C ? FindConv(messInfos[0].Message_Conv_Id) : null;
            if (vm == null)
            {
                // Group history goes to the meeting window, not on the UI thread.
                MessageMediator.DispathMessage(EventBusType.GetMsgListEventCallBack, messInfos);
                return;
            }
            Execute.OnUIThread(() =>
            {
                if (vm.ElemTypeEventDic != null)
                {
                    vm.InitHistoryMessageData(messInfos);
                }
            });
        }

        /// <summary>
        /// 从好友卡片发消息：有会话则打开，没有则新建后打开
        /// </summary>
        internal void CreateOrUpdateConv(UserProfileInfoEntity profileEntity)
        {
            var vm = FindConv(profileEntity.Idenitifer);
            if (vm == null)
            {
                vm = AddConv(t => t.InitMessageConvInfo(profileEntity), profileEntity.Idenitifer, true);
            }
            else
            {
                vm.UpdateConvInfo(profileEntity);
                if (!Items.Contains(vm))
                {
                    // Clearing the search refills Items with every conversation, so this one
                    // becomes visible.
                    SearchBox = "";
                }
            }
            ActiveItem = vm;
        }

        /// <summary>
        /// 好友列表到达后刷新会话的昵称、头像（ContactViewModel.SetFriendData 已把这批好友的资料放进 AllUserProfileListDic）
        /// </summary>
        internal void UpdateMessageConvInfo(List<FriendProfile> friendProfiles)
        {
            // The indexer throws if a friend's profile is missing from AllUserProfileListDic.
            UpdateMessageConvInfo(friendProfiles.Select(t => ConferenceUtils.AllUserProfileListDic[t.Friend_Profile_Identifier]).ToList());
        }

        /// <summary>
        /// 好友资料（备注等）修改后刷新会话的昵称、头像
        /// </summary>
        internal void UpdateMessageConvInfo(List<UserProfileInfoEntity> profileEntities)
        {
            Execute.OnUIThread(() =>
            {
                foreach (var profile in profileEntities)
                {
                    FindConv(profile.Idenitifer)?.UpdateConvInfo(profile);
                }
            });
        }

        private static bool IsMatch(MessageContentViewModel vm, string input)
        {
            var info = vm.MessageConvInfo;
            // Case-sensitive substring match on nickname or conversation id.
            return info != null && ((info.NickName?.Contains(input) ?? false) || (info.ConvId?.Contains(input) ?? false));
        }

        private void FilterConvs()
        {
            var input = SearchBox;
            // Rebuilds Items from allConvs. ActiveItem is not changed here.
            Items.Clear();
            Items.AddRange(string.IsNullOrEmpty(input) ? allConvs : allConvs.Where(t => IsMatch(t, input)));
        }

        public async Task HandleAsync(ElemDownloadedEventBus message, CancellationToken cancellationToken)
        {
            // 语音、视频下载完成
            FindConv(message.ConvId)?.MessageItems?.FirstOrDefault(t => t.Message_Unique_Id == message.MessageId)?.DownloadComplated();
            await Task.CompletedTask;
        }
    }
}
