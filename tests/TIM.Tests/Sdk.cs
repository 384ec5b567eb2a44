using System.Collections.Concurrent;
using ImSdk;
using TIM;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TIM.Tests
{
    /// <summary>
    /// The program's side of TImSdkService: one process-wide SDK, initialised once on the IM stand-in, whose
    /// callbacks are recorded per kind so each test can wait for the ones it caused.
    /// </summary>
    public class Sdk : ITIMLoginCallabck, ITIMsgCallback, ITIMConvCallback, ITIMProfileCallback, ITIMRelationShipCallabck, ITimDownLoadCallBack, ITIMKickedOfflineCallabck
    {
        /// <summary>
        /// One blocking queue per callback kind. An event stays queued until some Next call takes
        /// it, so events left by earlier tests can still be waiting there.
        /// </summary>
        private readonly ConcurrentDictionary<string, BlockingCollection<object>> events = new ConcurrentDictionary<string, BlockingCollection<object>>();
        public readonly TImSdkService Tim = TImSdkService.GetInstance;
        public readonly DoTIMResult Init;

        public Sdk()
        {
            // The server has to be running before InitTImSdk is called below.
            ImServer.Start();
            // Every callback is routed to this object before initialising, so anything raised from
            // InitTImSdk onward reaches a queue.
            Tim.tIMLoginCallabck = this;
            Tim.tIMsgCallback = this;
            Tim.tIMConvCallback = this;
            Tim.tIMProfileCallback = this;
            Tim.tIMRelationShipCallabck = this;
            Tim.timDownLoadCallBack = this;
            Tim.tIMKickedOfflineCallabck = this;
            // The result is kept instead of asserted, so a failed init shows up in the test that
            // checks Init.Code rather than while the fixture is built.
            Init = Tim.InitTImSdk(1400000001);
        }

        /// <summary>
        /// GetOrAdd lets a waiter and a callback reach the same queue, whichever of them asks
        /// first.
        /// </summary>
        private BlockingCollection<object> Of(string kind) => events.GetOrAdd(kind, _ => new BlockingCollection<object>());

        /// <summary>
        /// Takes events of one kind in arrival order until one matches. Non-matching events are
        /// consumed, not put back. The 5 seconds cover the whole search, not each take, and an
        /// event of another type than T makes the cast throw.
        /// </summary>
        public T Next<T>(string kind, Func<T, bool> match = null)
        {
            var deadline = DateTime.UtcNow.AddSeconds(5);
            // The remaining time is clamped at zero because TryTake rejects negative timeouts
            // other than -1 ms, which would mean waiting forever.
            while (Of(kind).TryTake(out var e, deadline - DateTime.UtcNow > TimeSpan.Zero ? deadline - DateTime.UtcNow : TimeSpan.Zero))
            {
                if (match == null || match((T)e)) return (T)e;
            }
            throw new TimeoutException("no " + kind);
        }

        /// <summary>
        /// Counts without taking, so a stray event can be detected without consuming it.
        /// </summary>
        public bool Pending(string kind) => Of(kind).Count > 0;

        /// <summary>
        /// Checks both the synchronous result and the login callback, which reports success as 0u.
        /// </summary>
        public void Login(string user)
        {
            Assert.Equal(0, Tim.Login(user, "sig-" + user).Code);
            Assert.Equal(0u, Next<uint>("login"));
        }

        public List<FriendProfile> FriendList()
        {
            Assert.Equal(0, Tim.TIMFriendshipGetFriendProfileList().Code);
            return Next<List<FriendProfile>>("friends");
        }

        public static Message Text(string text) => new Message { Message_Elem_Array = new List<Elem> { new TextElem { Elem_Type = TIMElemType.kTIMElem_Text, Text_Elem_Content = text } } };

        public void OnTIMLoginCallback(uint code, string desc) => Of("login").Add(code);
        public void OnTIMUserSigExpiredCallback() => Of("sigExpired").Add(true);
        public void OnTIMKickedOfflineNotifyEvent() => Of("kicked").Add(true);
        public void OnTIMRecvNewMsg(List<Message> messInfo) => Of("recv").Add(messInfo);
        public void OnTIMMsgGetMsgList(List<Message> messInfo) => Of("history").Add(messInfo);
        public void OnNewConvNotify(TIMConvEvent tIMConvEvent, List<ConvInfo> list) => Of("conv").Add(list);
        public void OnIMConvCreateCallBack(ConvInfo convInfo) { }
        public void GetUserProfileList(List<UserProfile> userProfiles, int module) => Of("profiles").Add((userProfiles, module));
        public void OnTIMFriendshipGetFriendProfileList(List<FriendProfile> friendProfiles) => Of("friends").Add(friendProfiles);
        public void OnTIMFriendshipGetPendencyList(PendencyPage pendencyPage) => Of("pendency").Add(pendencyPage);
        public void DownloadComplate(string convId, long messgaeUniqueId) => Of("download").Add((convId, messgaeUniqueId));
    }
}
