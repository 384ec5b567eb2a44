using System;
using System.Runtime.InteropServices;

namespace TIM
{
    /// <summary>
    /// Static holder for the imsdk.dll entry points and for the managed delegates passed to them.
    /// Every callback field below is static so the delegate stays reachable for as long as native
    /// code may call it. A delegate built inline at the call site could be garbage-collected while
    /// the SDK still holds its function pointer.
    /// </summary>
    public class NativeTIM
    {

        /// <summary>
        /// Bare file name, so the loader finds the library through the normal DLL search path.
        /// Every import in this class binds to this one library.
        /// </summary>
        private const string TIM_SDK_PATH = "imsdk.dll";

        /// <summary>
        /// Assign a delegate here before handing it to the matching native call, and never replace
        /// it while a request using the old one is still pending. Otherwise the old delegate can be
        /// collected before its callback fires.
        /// </summary>
        public static OnTIMSetConfigCallbackDelegate onTIMSetConfigCallbackDelegate = null!;
        public static OnTIMConvCreateCallbackDelegate onTIMConvCreateCallbackDelegate = null!;
        public static OnTIMConvDeleteCallbackDelegate onTIMConvDeleteCallbackDelegate = null!;
        public static OnTIMGroupGetGroupInfoListCallbackDelegate onTIMGroupGetGroupInfoListCallbackDelegate = null!;
        public static OnTIMLoginCallbackDelegate onTIMLoginCallbackDelegate = null!;
        public static OnTIMSendTIMMsgReportReadedDelegate onTIMSendTIMMsgReportReadedDelegate = null!;
        public static OnTIMFriendshipGetFriendProfileListCallBackDelegate onTIMFriendshipGetFriendProfileListCallBackDelegate = null!;
        public static OnTIMConvGetLocalConvListCallBackDelegate onTIMConvGetLocalConvListCallBackDelegate = null!;
        public static OnTIMProfileGetUserProfileListCallBackDelegate onTIMProfileGetUserProfileListCallBackDelegate = null!;
        public static OnTIMProfileModifySelfUserProfileCallBackDelegate onTIMProfileModifySelfUserProfileCallBackDelegate = null!;
        public static OnTIMFriendshipModifyFriendProfileCallBackDelegate onTIMFriendshipModifyFriendProfileCallBackDelegate = null!;
        public static OnTIMMsgSendNewMsgCallBackDelegate onTIMMsgSendNewMsgCallBackDelegate = null!;
        public static OnTIMFriendshipGetPendencyListCallBackDelegate onTIMFriendshipGetPendencyListCallBackDelegate = null!;
        public static OnTIMFriendshipAddFriendCallBackDelegate onTIMFriendshipAddFriendCallBackDelegate = null!;
        public static OnTIMMsgGetMsgListCallbackDelegate onTIMMsgGetMsgListCallbackDelegate = null!;
        public static OnTIMMsgDownloadElemToPathCallbackDelegate onTIMMsgDownloadElemToPathCallbackDelegate = null!;

        // TIM Setting callback
        public static TIMRecvNewMsgCallbackDelegate tIMRecvNewMsgCallbackDelegate = null!;
        /// <summary>
        /// The only callback holder declared as a property instead of a field. Its value still
        /// lives in a static backing field, so it is kept alive the same way.
        /// </summary>
        public static TIMRemoveRecvNewMsgCallbackDelegate tIMRemoveRecvNewMsgCallbackDelegate { get; set; } = null!;
        public static TIMMsgReadedReceiptCallbackDelegate tIMMsgReadedReceiptCallbackDelegate = null!;
        public static TIMMsgRevokeCallbackDelegate tIMMsgRevokeCallbackDelegate = null!;
        public static TIMMsgElemUploadProgressCallbackDelegate tIMMsgElemUploadProgressCallbackDelegate = null!;
        public static TIMGroupTipsEventCallbackDelegate tIMGroupTipsEventCallbackDelegate = null!;
        public static TIMConvEventCallbackDelegate tIMConvEventCallbackDelegate = null!;
        public static TIMNetworkStatusListenerCallbackDelegate tIMNetworkStatusListenerCallbackDelegate = null!;
        public static TIMKickedOfflineCallbackDelegate tIMKickedOfflineCallbackDelegate = null!;
        public static TIMUserSigExpiredCallbackDelegate tIMUserSigExpiredCallbackDelegate = null!;
        public static TIMOnAddFriendCallbackDelegate tIMOnAddFriendCallbackDelegate = null!;
        public static TIMOnDeleteFriendCallbackDelegate tIMOnDeleteFriendCallbackDelegate = null!;
        public static TIMUpdateFriendProfileCallbackDelegate tIMUpdateFriendProfileCallbackDelegate = null!;
        public static TIMFriendAddRequestCallbackDelegate tIMFriendAddRequestCallbackDelegate = null!;
        public static TIMLogCallbackDelegate tIMLogCallbackDelegate = null!;
        public static TIMMsgUpdateCallbackDelegate tIMMsgUpdateCallbackDelegate = null!;

        //msg
        public static OnTIMMsgFindByMsgLocatorListCallbackDelegate onTIMMsgFindByMsgLocatorListCallbackDelegate = null!;
        public static OnTIMMsgImportMsgListCallbackDelegate onTIMMsgImportMsgListCallbackDelegate = null!;
        public static OnTIMMsgSaveMsgCallbackDelegate onTIMMsgSaveMsgCallbackDelegate = null!;
        public static OnTIMMsgDeleteCallbackDelegate onTIMMsgDeleteCallbackDelegate = null!;
        public static OnTIMMsgBatchSendCallbackDelegate onTIMMsgBatchSendCallbackDelegate = null!;
        public static OnTIMMsgRevokeCallbackDelegate onTIMMsgRevokeCallbackDelegate = null!;

        //group
        public static OnTIMGroupCreateCallbackDelegate onTIMGroupCreateCallbackDelegate = null!;
        public static OnTIMGroupDeleteCallbackDelegate onTIMGroupDeleteCallbackDelegate = null!;
        public static OnTIMGroupJoinCallbackDelegate onTIMGroupJoinCallbackDelegate = null!;
        public static OnTIMGroupQuitCallbackDelegate onTIMGroupQuitCallbackDelegate = null!;
        public static OnTIMGroupInviteMemberCallbackDelegate onTIMGroupInviteMemberCallbackDelegate = null!;
        public static OnTIMGroupDeleteMemberCallbackDelegate onTIMGroupDeleteMemberCallbackDelegate = null!;
        public static OnTIMGroupGetJoinedGroupListCallbackDelegate onTIMGroupGetJoinedGroupListCallbackDelegate = null!;
        public static OnTIMGroupModifyGroupInfoCallbackDelegate onTIMGroupModifyGroupInfoCallbackDelegate = null!;
        public static OnTIMGroupGetMemberInfoListCallbackDelegate onTIMGroupGetMemberInfoListCallbackDelegate = null!;
        public static OnTIMGroupModifyMemberInfoCallbackDelegate onTIMGroupModifyMemberInfoCallbackDelegate = null!;
        public static OnTIMGroupGetPendencyListCallbackDelegate onTIMGroupGetPendencyListCallbackDelegate = null!;
        public static OnTIMGroupReportPendencyReadedCallbackDelegate onTIMGroupReportPendencyReadedCallbackDelegate = null!;
        public static OnTIMGroupHandlePendencyCallbackDelegate onTIMGroupHandlePendencyCallbackDelegate = null!;

        //Friendship
        public static OnTIMFriendshipHandleFriendAddRequestCallbackDelegate onTIMFriendshipHandleFriendAddRequestCallbackDelegate = null!;
        public static OnTIMFriendshipDeleteFriendCallbackDelegate onTIMFriendshipDeleteFriendCallbackDelegate = null!;
        public static OnTIMFriendshipCheckFriendTypeCallbackDelegate onTIMFriendshipCheckFriendTypeCallbackDelegate = null!;
        public static OnTIMFriendshipCreateFriendGroupCallbackDelegate onTIMFriendshipCreateFriendGroupCallbackDelegate = null!;
        public static OnTIMFriendshipGetFriendGroupListCallbackDelegate onTIMFriendshipGetFriendGroupListCallbackDelegate = null!;
        public static OnTIMFriendshipModifyFriendGroupCallbackDelegate onTIMFriendshipModifyFriendGroupCallbackDelegate = null!;
        public static OnTIMFriendshipDeleteFriendGroupCallbackDelegate onTIMFriendshipDeleteFriendGroupCallbackDelegate = null!;
        public static OnTIMFriendshipAddToBlackListCallbackDelegate onTIMFriendshipAddToBlackListCallbackDelegate = null!;
        public static OnTIMFriendshipGetBlackListCallbackDelegate onTIMFriendshipGetBlackListCallbackDelegate = null!;
        public static OnTIMFriendshipDeleteFromBlackListCallbackDelegate onTIMFriendshipDeleteFromBlackListCallbackDelegate = null!;
        public static OnTIMFriendshipDeletePendencyCallbackDelegate onTIMFriendshipDeletePendencyCallbackDelegate = null!;
        public static TIMFriendshipReportPendencyReadedCallbackDelegate onTIMFriendshipReportPendencyReadedCallbackDelegate = null!;


        /// <summary>
        /// Each callback delegate is marked Cdecl to match the Cdecl imports. A mismatched
        /// convention corrupts the stack when native code invokes it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMConvCreateCallbackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMConvDeleteCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMConvGetLocalConvListCallBackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipAddFriendCallBackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipAddToBlackListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipCheckFriendTypeCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipCreateFriendGroupCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipDeleteFriendCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipDeleteFriendGroupCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipDeleteFromBlackListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipDeletePendencyCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipGetBlackListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipGetFriendGroupListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipGetFriendProfileListCallBackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipGetPendencyListCallBackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipHandleFriendAddRequestCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipModifyFriendGroupCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMFriendshipModifyFriendProfileCallBackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupCreateCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupDeleteCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupDeleteMemberCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupGetGroupInfoListCallbackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupGetJoinedGroupListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupGetMemberInfoListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupGetPendencyListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupHandlePendencyCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupInviteMemberCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupJoinCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupModifyGroupInfoCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupModifyMemberInfoCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupQuitCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMGroupReportPendencyReadedCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMLoginCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgBatchSendCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgDeleteCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgDownloadElemToPathCallbackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgFindByMsgLocatorListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgGetMsgListCallbackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgImportMsgListCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgRevokeCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgSaveMsgCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        /// <summary>
        /// user_data here is Int32, not IntPtr. It must match TIMMsgSendNewMsg, which passes an
        /// Int32 user_data. Change both together or neither.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMMsgSendNewMsgCallBackDelegate(UInt32 code, string desc, IntPtr json_params, Int32 user_data);
        /// <summary>
        /// Same Int32 user_data as TIMProfileGetUserProfileList. Keep the two signatures in step.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMProfileGetUserProfileListCallBackDelegate(UInt32 code, string desc, IntPtr json_params, Int32 user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMProfileModifySelfUserProfileCallBackDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMSendTIMMsgReportReadedDelegate(UInt32 code, string desc, IntPtr json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnTIMSetConfigCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);

        /// <summary>
        /// The event type arrives as the TIMConvEvent enum. Its underlying values must match the
        /// native enum, or events are misread.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMConvEventCallbackDelegate(TIMConvEvent tIMConvEvent, IntPtr json_conv_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMFriendAddRequestCallbackDelegate(IntPtr json_friend_profile_update_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMFriendshipReportPendencyReadedCallbackDelegate(UInt32 code, string desc, string json_params, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMGroupTipsEventCallbackDelegate(IntPtr json_group_tip_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMKickedOfflineCallbackDelegate(IntPtr user_data);
        /// <summary>
        /// The log text is marshalled as a string with the delegate's default charset.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMLogCallbackDelegate(TIMLogLevel tIMLogLevel, string log, IntPtr user_data);
        /// <summary>
        /// Upload progress for one element of a message. index selects the element, and cur_size
        /// runs toward total_size. For example, cur_size 512 with total_size 2048 is 25 percent.
        /// Guard against total_size being 0 before dividing.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMMsgElemUploadProgressCallbackDelegate(IntPtr json_msg, UInt32 index, UInt32 cur_size, UInt32 total_size, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMMsgReadedReceiptCallbackDelegate(IntPtr json_msg_readed_receipt_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMMsgRevokeCallbackDelegate(IntPtr json_msg_locator_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMMsgUpdateCallbackDelegate(IntPtr json_msg_array, IntPtr user_data);
        /// <summary>
        /// code and desc accompany the status change; code is signed here, unlike the unsigned code
        /// in the request callbacks.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMNetworkStatusListenerCallbackDelegate(TIMNetworkStatus status, Int32 code, string desc, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMOnAddFriendCallbackDelegate(IntPtr json_identifier_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMOnDeleteFriendCallbackDelegate(IntPtr json_identifier_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMRecvNewMsgCallbackDelegate(IntPtr json_msg_array, IntPtr user_data);
        /// <summary>
        /// Separate delegate type; the removal import takes TIMRecvNewMsgCallbackDelegate. The SDK can only match the pointer it was
        /// given, so pass the same delegate instance that was registered.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMRemoveRecvNewMsgCallbackDelegate(IntPtr json_msg_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMUpdateFriendProfileCallbackDelegate(IntPtr json_friend_profile_update_array, IntPtr user_data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TIMUserSigExpiredCallbackDelegate(IntPtr json_identifier_array, IntPtr user_data);



        // TIM callback
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMAddRecvNewMsgCallback(TIMRecvNewMsgCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMRemoveRecvNewMsgCallback(TIMRecvNewMsgCallbackDelegate cb);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetMsgReadedReceiptCallback(TIMMsgReadedReceiptCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetMsgRevokeCallback(TIMMsgRevokeCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetMsgElemUploadProgressCallback(TIMMsgElemUploadProgressCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetGroupTipsEventCallback(TIMGroupTipsEventCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetConvEventCallback(TIMConvEventCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetKickedOfflineCallback(TIMKickedOfflineCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetNetworkStatusListenerCallback(TIMNetworkStatusListenerCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetUserSigExpiredCallback(TIMUserSigExpiredCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetOnAddFriendCallback(TIMOnAddFriendCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetOnDeleteFriendCallback(TIMOnDeleteFriendCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetUpdateFriendProfileCallback(TIMUpdateFriendProfileCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetFriendAddRequestCallback(TIMFriendAddRequestCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetLogCallback(TIMLogCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TIMSetMsgUpdateCallback(TIMMsgUpdateCallbackDelegate cb, IntPtr user_data);

        /// <summary>
        /// Takes the app id as a 64-bit value and the config as a JSON string. The listeners are
        /// set through the separate calls above.
        /// </summary>
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMInit(Int64 sdk_app_id, string json_sdk_config);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMUninit();
        /// <summary>
        /// Returns a pointer to a native string, not a managed string. Read it with Marshal, and do
        /// not free it from managed code, since this class never allocates it.
        /// </summary>
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern nint TIMGetSDKVersion();
        /// <summary>
        /// Imports returning Int32 give a result for the call itself. The code passed to the
        /// callback is a separate value reported when the SDK delivers it.
        /// </summary>
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMSetConfig(string json_config, OnTIMSetConfigCallbackDelegate tIMCommCallbackDelegate, IntPtr user_data);

        /// <summary>
        /// user_id and user_sig are marshalled as ANSI strings.
        /// </summary>
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMLogin(string user_id, string user_sig, OnTIMLoginCallbackDelegate tIMCommCallbackDelegate, IntPtr user_data);
        /// <summary>
        /// Logout reuses the login callback type, so a handler assigned to
        /// onTIMLoginCallbackDelegate may receive both login and logout results.
        /// </summary>
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMLogout(OnTIMLoginCallbackDelegate tIMCommCallbackDelegate, IntPtr user_data);


        //Conversation
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMConvCreate(string conv_id, TIMConvType conv_type, OnTIMConvCreateCallbackDelegate tIMCommCallbackDelegate, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMConvDelete(string conv_id, TIMConvType conv_type, OnTIMConvDeleteCallbackDelegate tIMCommCallbackDelegate, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMConvGetConvList(OnTIMConvGetLocalConvListCallBackDelegate onTIMConvGetLocalConvListCallBackDelegate, IntPtr user_data);
        /// <summary>
        /// Synchronous draft calls with no callback. Only the Int32 result reports the outcome.
        /// </summary>
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMConvSetDraft(string conv_id, TIMConvType conv_type, string json_draft_param);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMConvCancelDraft(string conv_id, TIMConvType conv_type);




        //Message
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgSendNewMsg(string conv_id, TIMConvType conv_type, byte[] json_msg_param, OnTIMMsgSendNewMsgCallBackDelegate tIMCommCallbackDelegate, Int32 user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgReportReaded(string conv_id, TIMConvType conv_type, string json_msg_param, OnTIMSendTIMMsgReportReadedDelegate tIMCommCallbackDelegate, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgRevoke(string conv_id, TIMConvType conv_type, string json_msg_param, OnTIMMsgRevokeCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgFindByMsgLocatorList(string conv_id, TIMConvType conv_type, string json_msg_Locator_array, OnTIMMsgFindByMsgLocatorListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgImportMsgList(string conv_id, TIMConvType conv_type, string json_msg_array, OnTIMMsgImportMsgListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgSaveMsg(string conv_id, TIMConvType conv_type, string json_msg_param, OnTIMMsgSaveMsgCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgGetMsgList(string conv_id, TIMConvType conv_type, byte[] json_get_msg_param, OnTIMMsgGetMsgListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgDelete(string conv_id, TIMConvType conv_type, string json_msgdel_param, OnTIMMsgDeleteCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgDownloadElemToPath(byte[] json_download_elem_param, byte[] path, OnTIMMsgDownloadElemToPathCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMMsgBatchSend(string json_batch_send_param, OnTIMMsgBatchSendCallbackDelegate cb, IntPtr user_data);





        //Group
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupCreate(string json_group_create_param, OnTIMGroupCreateCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupDelete(string group_id, OnTIMGroupDeleteCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupJoin(string group_id, string hello_msg, OnTIMGroupJoinCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupQuit(string group_id, OnTIMGroupQuitCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupInviteMember(string json_group_invite_param, OnTIMGroupInviteMemberCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupDeleteMember(string json_group_delete_param, OnTIMGroupDeleteMemberCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupGetJoinedGroupList(OnTIMGroupGetJoinedGroupListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupGetGroupInfoList(byte[] json_group_getinfo_param, OnTIMGroupGetGroupInfoListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupModifyGroupInfo(string json_group_modifyinfo_param, OnTIMGroupModifyGroupInfoCallbackDelegate cb, IntPtr user_data);



        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupGetMemberInfoList(string json_group_getmeminfos_param, OnTIMGroupGetMemberInfoListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupModifyMemberInfo(string json_group_modifymeminfo_param, OnTIMGroupModifyMemberInfoCallbackDelegate cb, IntPtr user_data);

        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupGetPendencyList(string json_group_getpendence_list_param, OnTIMGroupGetPendencyListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupReportPendencyReaded(UInt32 time_stamp, OnTIMGroupReportPendencyReadedCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMGroupHandlePendency(string json_group_handle_pendency_param, OnTIMGroupHandlePendencyCallbackDelegate cb, IntPtr user_data);



        //Profile
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMProfileGetUserProfileList(byte[] json_get_user_profile_list_param, OnTIMProfileGetUserProfileListCallBackDelegate cb, Int32 user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMProfileModifySelfUserProfile(byte[] json_modify_self_user_profile_param, OnTIMProfileModifySelfUserProfileCallBackDelegate cb, IntPtr user_data);


        //Friendship

        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipGetFriendProfileList(OnTIMFriendshipGetFriendProfileListCallBackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipAddFriend(byte[] json_add_friend_param, OnTIMFriendshipAddFriendCallBackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipHandleFriendAddRequest(byte[] json_handle_friend_add_param, OnTIMFriendshipHandleFriendAddRequestCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipModifyFriendProfile(byte[] json_modify_friend_info_param, OnTIMFriendshipModifyFriendProfileCallBackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipDeleteFriend(byte[] json_delete_friend_param, OnTIMFriendshipDeleteFriendCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipCheckFriendType(string json_check_friend_list_param, OnTIMFriendshipCheckFriendTypeCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipCreateFriendGroup(string json_create_friend_group_param, OnTIMFriendshipCreateFriendGroupCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipGetFriendGroupList(string json_get_friend_group_list_param, OnTIMFriendshipGetFriendGroupListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipModifyFriendGroup(string json_modify_friend_group_param, OnTIMFriendshipModifyFriendGroupCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipDeleteFriendGroup(string json_delete_friend_group_param, OnTIMFriendshipDeleteFriendGroupCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipAddToBlackList(string json_add_to_blacklist_param, OnTIMFriendshipAddToBlackListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipGetBlackList(OnTIMFriendshipGetBlackListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipDeleteFromBlackList(string json_delete_from_blacklist_param, OnTIMFriendshipDeleteFromBlackListCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipGetPendencyList(byte[] json_get_pendency_list_param, OnTIMFriendshipGetPendencyListCallBackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipDeletePendency(string json_delete_pendency_param, OnTIMFriendshipDeletePendencyCallbackDelegate cb, IntPtr user_data);
        [DllImport(TIM_SDK_PATH, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Int32 TIMFriendshipReportPendencyReaded(UInt32 time_stamp, TIMFriendshipReportPendencyReadedCallbackDelegate cb, IntPtr user_data);

    }
}
