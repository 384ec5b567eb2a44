using ImSdk;
using Newtonsoft.Json;
using Xunit;

namespace TIM.Tests
{
    /// <summary>
    /// One Sdk is shared by all tests here, and its queues keep whatever earlier tests left, so
    /// every wait filters by user or id.
    /// </summary>
    public class TImSdkServiceTests : IClassFixture<Sdk>
    {
        private readonly Sdk sdk;
        private readonly TImSdkService tim;

        public TImSdkServiceTests(Sdk sdk)
        {
            this.sdk = sdk;
            tim = sdk.Tim;
        }

        [Fact]
        public void Login_after_init_answers_the_login_callback_with_success()
        {
            // Init is checked only here; the fixture never asserts it.
            Assert.Equal(0, sdk.Init.Code);
            sdk.Login("ann");
        }

        [Fact]
        public void Message_sent_to_self_comes_back_through_the_send_callback_and_the_listener()
        {
            sdk.Login("ben");
            Assert.Equal(0, tim.TIMMsgSendNewMsg("ben", TIMConvType.kTIMConv_C2C, Sdk.Text("hello"), 42).Code);
            // Sending to oneself queues two lists: first the send callback's copy carrying the 42
            // given, then the listener's copy with 0. Both match the same filter, so the order of
            // these two takes matters.
            var sent = sdk.Next<List<Message>>("recv", l => l[0].Message_Sender == "ben").Single();
            var received = sdk.Next<List<Message>>("recv", l => l[0].Message_Sender == "ben").Single();
            Assert.Equal((42, 0), (sent.Client_Send_Self_Id, received.Client_Send_Self_Id));
            Assert.Equal("hello", Assert.IsType<TextElem>(received.Message_Elem_Array.Single()).Text_Elem_Content);

            // The call goes out as a custom element whose JSON reads back with Request as DIALING
            // and Audio as AudioCall.
            var call = new CustomConsultationInfo { Call_Id = "c1", Call_Status = CallStatus.kTIMCallStatus_Request, Call_Type = CallType.Audio };
            Assert.Equal(0, tim.TIMMsgSendConsultationMsg("ben", call).Code);
            var custom = Assert.IsType<CustomElem>(sdk.Next<List<Message>>("recv", l => l[0].Message_Elem_Array[0] is CustomElem)[0].Message_Elem_Array[0]);
            var info = JsonConvert.DeserializeObject<CustomConsultationInfo>(custom.Custom_Elem_Data);
            Assert.Equal((CallStatus.DIALING, CallType.AudioCall), (info.Call_Status, info.Call_Type));
        }

        [Fact]
        public void History_returns_what_was_sent()
        {
            sdk.Login("cat");
            // dan never signs in. The history is read on cat's side, so the message counts as sent
            // from self.
            Assert.Equal(0, tim.TIMMsgSendNewMsg("dan", TIMConvType.TIM_C2C, Sdk.Text("one"), 1).Code);
            Assert.Equal(0, tim.TIMMsgGetMsgList("dan", TIMConvType.TIM_C2C, new MsgGetMsgListParam { Msg_Getmsglist_Param_Count = 20 }).Code);
            // Count > 0 is tested first because other history lists, possibly empty, can be
            // queued.
            var history = sdk.Next<List<Message>>("history", l => l.Count > 0 && l[0].Message_Conv_Id == "dan");
            Assert.Equal("one", Assert.IsType<TextElem>(Assert.Single(history).Message_Elem_Array[0]).Text_Elem_Content);
            Assert.True(history[0].Message_Is_From_Self);
        }

        [Fact]
        public void Conversation_list_reaches_the_conversation_callback()
        {
            sdk.Login("eve");
            // Return codes are not checked here. The list must then hold exactly two
            // conversations: eve's own and fay's.
            tim.TIMMsgSendNewMsg("eve", TIMConvType.TIM_C2C, Sdk.Text("note"), 1);
            tim.TIMMsgSendNewMsg("fay", TIMConvType.TIM_C2C, Sdk.Text("hi"), 2);
            Assert.Equal(0, tim.TIMConvGetLocalConvList().Code);
            var list = sdk.Next<List<ConvInfo>>("conv", l => l.Count == 2);
            Assert.Equal(new[] { "eve", "fay" }, list.Select(c => c.Conv_Id).OrderBy(c => c));
            Assert.Equal("hi", ((TextElem)list.Single(c => c.Conv_Id == "fay").Conv_Last_Msg.Message_Elem_Array[0]).Text_Elem_Content);
        }

        [Fact]
        public void Read_report_clears_the_unread_count_of_a_received_conversation()
        {
            sdk.Login("sue");
            Assert.Equal(0, tim.TIMMsgSendNewMsg("rob", TIMConvType.TIM_C2C, Sdk.Text("ping"), 4).Code);
            // Switches the one SDK to rob. Conversation lists are filtered by owner so that one
            // from sue's session is not taken.
            sdk.Login("rob");
            tim.TIMConvGetLocalConvList();
            // sue's single message leaves rob with one unread.
            Assert.Equal(("sue", 1), sdk.Next<List<ConvInfo>>("conv", l => l[0].Conv_Owner == "rob").Select(c => (c.Conv_Id, c.Conv_Unread_Num)).Single());
            // The read report makes a second list arrive, this time with unread 0.
            tim.TIMMsgReportReaded("sue", TIMConvType.TIM_C2C);
            Assert.Equal(("sue", 0), sdk.Next<List<ConvInfo>>("conv", l => l[0].Conv_Owner == "rob").Select(c => (c.Conv_Id, c.Conv_Unread_Num)).Single());
        }

        [Fact]
        public void Profile_list_shows_the_own_changes_and_passes_its_module_back()
        {
            sdk.Login("gus");
            Assert.Equal(0, tim.TIMProfileModifySelfUserProfileNickName("Gus").Code);
            Assert.Equal(0, tim.TIMProfileModifySelfUserProfileCustom("Tag_Profile_Custom_Diagnose", "1").Code);
            // The 5 passed here must come back unchanged as the callback's module.
            Assert.Equal(0, tim.TIMProfileGetUserProfileList(new[] { "gus" }, true, 5).Code);
            var (profiles, module) = sdk.Next<(List<UserProfile>, int)>("profiles");
            Assert.Equal(5, module);
            var profile = Assert.Single(profiles);
            Assert.Equal("Gus", profile.User_Profile_Nick_Name);
            Assert.Equal("1", profile.User_Profile_Custom_String_Array.Single(c => c.User_Profile_Custom_String_Info_Key == "Tag_Profile_Custom_Diagnose").User_Profile_Custom_String_Info_Value);
        }

        [Fact]
        public void Friend_added_without_confirmation_is_listed_renamed_and_deleted()
        {
            sdk.Login("hal");
            // hal accepts anyone, so ivy's request below becomes a friendship at once instead of a
            // pendency.
            Assert.Equal(0, tim.TIMProfileModifySelfUserProfile((int)TIMProfileAddPermission.kTIMProfileAddPermission_AllowAny).Code);
            sdk.Login("ivy");
            Assert.Equal(0, tim.TIMFriendshipAddFriend(new FriendshipAddFriendParam("hal", "Hal", "hi")).Code);
            Assert.Equal(new[] { "hal" }, FriendChange("ivy", TIMFriendChangeType.kTIMFriendChange_FriendAdd).Friend_Change_Elem_Friend_Add_Identifier_Array);
            Assert.Equal(("hal", "Hal"), sdk.FriendList().Select(f => (f.Friend_Profile_Identifier, f.Friend_Profile_Remark)).Single());

            var item = new FriendProfileItem();
            item.UpdateRemark("Harold");
            Assert.Equal(0, tim.TIMFriendshipModifyFriendProfile("hal", item).Code);
            Assert.Equal("Harold", sdk.FriendList().Single().Friend_Profile_Remark);
            item = new FriendProfileItem();
            item.UpdateCustomStringArray(new List<FriendProfileCustemStringInfo> { new FriendProfileCustemStringInfo("Tag_SNS_Custom_Star", "1") });
            Assert.Equal(0, tim.TIMFriendshipModifyFriendProfile("hal", item).Code);
            Assert.Equal("1", sdk.FriendList().Single().Friend_Profile_Custom_String_Array.Single(c => c.Friend_Profile_Custom_String_Info_Key == "Tag_SNS_Custom_Star").Friend_Profile_Custom_String_Info_Value);

            Assert.Equal(0, tim.TIMFriendshipDeleteFriend(new FriendshipDeleteFriendParam(new[] { "hal" })).Code);
            Assert.Equal(new[] { "hal" }, FriendChange("ivy", TIMFriendChangeType.kTIMFriendChange_FriendDel).Friend_Change_Elem_Friend_Del_Identifier_Array);
            Assert.Empty(sdk.FriendList());
        }

        /// <summary>The friend-change message the signed-in user's listener receives, as 012's message worker reads it.</summary>
        private FriendChangeElem FriendChange(string user, TIMFriendChangeType type) =>
            (FriendChangeElem)sdk.Next<List<Message>>("recv", l => l[0].Message_Sender == user && l[0].Message_Elem_Array[0] is FriendChangeElem f && f.Friend_Change_Elem_Change_Type == type)[0].Message_Elem_Array[0];

        [Fact]
        public void Friend_request_waits_as_a_pendency_until_the_other_side_agrees()
        {
            sdk.Login("leo");
            // max keeps his default permission, so the request waits as a pendency and no friend
            // is listed yet.
            Assert.Equal(0, tim.TIMFriendshipAddFriend(new FriendshipAddFriendParam("max", "", "hello")).Code);
            Assert.Equal("max", FriendChange("leo", TIMFriendChangeType.kTIMFriendChange_PendencyAdd).Friend_Change_Elem_Friend_Add_Pendency_Array.Single().Friend_Add_Pendency_Identifier);
            Assert.Empty(sdk.FriendList());

            sdk.Login("max");
            // Sequence 0 lists incoming requests from the start.
            Assert.Equal(0, tim.TIMFriendshipGetPendencyList(0, TIMFriendPendencyType.TimPendencyTypeComeIn).Code);
            var page = sdk.Next<PendencyPage>("pendency");
            var pendency = Assert.Single(page.Pendency_Page_Pendency_Info_Array);
            Assert.Equal(("leo", "hello"), (pendency.InfoIdenitifer, pendency.InfoAddWording));
            // Agreeing adds leo to max's friends.
            Assert.Equal(0, tim.TIMFriendshipHandleFriendAddRequest(new FriendRespone("leo", TIMFriendResponseAction.TIM_RESPONSE_ACTION_AGREE_AND_ADD, "Leo")).Code);
            Assert.Equal("leo", sdk.FriendList().Single().Friend_Profile_Identifier);

            // A later request is listed from the sequence the last page reported, as FriendRequestViewModel asks.
            sdk.Login("nia");
            Assert.Equal(0, tim.TIMFriendshipAddFriend(new FriendshipAddFriendParam("max", "", "hi")).Code);
            sdk.Login("max");
            Assert.Equal(0, tim.TIMFriendshipGetPendencyList(page.Pendency_Page_Current_Seq, TIMFriendPendencyType.TimPendencyTypeComeIn).Code);
            Assert.Equal("nia", Assert.Single(sdk.Next<PendencyPage>("pendency").Pendency_Page_Pendency_Info_Array).InfoIdenitifer);
        }

        [Fact]
        public void File_of_a_message_downloads_to_the_given_path()
        {
            sdk.Login("ned");
            // A fresh name for the target means any file found there afterwards can only come from
            // the download.
            string video = Path.GetTempFileName(), target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4");
            File.WriteAllBytes(video, new byte[] { 1, 2, 3 });
            // The message is passed as raw JSON with a local video path instead of as a Message
            // object.
            var json = new { Data = new object[] { new { type = TIMElemType.TIM_ELEM_TYPE_VIDEO, video_path = video } } }.ToJsonString();
            Assert.Equal(0, tim.TIMMsgSendNewMsg("ned", TIMConvType.TIM_C2C, json, 7).Code);
            // Only the send callback's copy carries the 7; the listener's copy has 0.
            var message = sdk.Next<List<Message>>("recv", l => l[0].Client_Send_Self_Id == 7)[0];
            var elem = Assert.IsType<VideoElem>(message.Message_Elem_Array[0]);

            var param = new DownloadElemParam(elem.Video_Elem_Video_Download_Flag, TIMDownloadType.TIM_VIDEO, elem.Video_Elem_Video_Id, elem.Video_Elem_Business_Id, elem.Video_Elem_Video_Url);
            Assert.Equal(0, tim.TIMMsgDownloadElemToPath("ned", message.Message_Unique_Id, param, target).Code);
            // The completion callback names the conversation and the message's unique id.
            Assert.Equal(("ned", message.Message_Unique_Id), sdk.Next<(string, long)>("download"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target));
        }

        [Fact]
        public void Kicked_offline_and_expired_sig_reach_their_callbacks()
        {
            sdk.Login("oli");
            // A login of oli elsewhere must raise the kicked notification for this session.
            ImServer.LoginElsewhere("oli");
            Assert.True(sdk.Next<bool>("kicked"));
            sdk.Login("pia");
            ImServer.ExpireUserSig("pia");
            Assert.True(sdk.Next<bool>("sigExpired"));
        }

        [Fact]
        public void Logout_does_not_answer_as_a_login_and_sending_afterwards_fails()
        {
            sdk.Login("pam");
            Assert.Equal(0, tim.TIMLogout().Code);
            var result = tim.TIMMsgSendNewMsg("pam", TIMConvType.TIM_C2C, Sdk.Text("late"), 3);
            // Both the code and its exact message text are expected.
            Assert.Equal(((int)TIMResult.TIM_ERR_NOTLOGIN, "未登录"), (result.Code, result.Message));
            // If the logout had raised a login callback, one login event would be left over after
            // this Login takes one, and Pending would be true.
            sdk.Login("pam");
            // A completed friend-list round trip comes before the check.
            sdk.FriendList();
            Assert.False(sdk.Pending("login"));
        }
    }
}
