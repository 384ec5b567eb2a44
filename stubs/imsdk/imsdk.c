/* Stand-in for the Tencent IM SDK's native C library (imsdk): the entry points on the program's paths, each
 * forwarding to the in-process IM server (ImServer.cs) that registers itself through imsdk_stub_serve.
 * Until a server is registered every call answers TIM_ERR_SDKUNINIT. */
#include <stdint.h>

typedef void *P;
typedef int (*Serve)(int op, const char *a, const char *b, int64_t n, P cb, int64_t ud);
static Serve serve;

void imsdk_stub_serve(Serve s) { serve = s; }

static int call(int op, const char *a, const char *b, int64_t n, P cb, int64_t ud)
{
    return serve ? serve(op, a, b, n, cb, ud) : -1;
}

#define LISTEN(name, op) void name(P cb, P ud) { call(op, 0, 0, 0, cb, (int64_t)(intptr_t)ud); }
#define REQUEST(name, op) int name(const char *json, P cb, P ud) { return call(op, json, 0, 0, cb, (int64_t)(intptr_t)ud); }
#define CONV_REQUEST(name, op) int name(const char *conv, int type, const char *json, P cb, P ud) { return call(op, conv, json, type, cb, (int64_t)(intptr_t)ud); }

int TIMInit(int64_t sdk_app_id, const char *json_sdk_config) { return call(0, json_sdk_config, 0, sdk_app_id, 0, 0); }
int TIMUninit(void) { return call(1, 0, 0, 0, 0, 0); }
const char *TIMGetSDKVersion(void) { return "imsdk stand-in 1.0"; }
REQUEST(TIMSetConfig, 2)
int TIMLogin(const char *user_id, const char *user_sig, P cb, P ud) { return call(3, user_id, user_sig, 0, cb, (int64_t)(intptr_t)ud); }
int TIMLogout(P cb, P ud) { return call(4, 0, 0, 0, cb, (int64_t)(intptr_t)ud); }

LISTEN(TIMAddRecvNewMsgCallback, 10)
LISTEN(TIMSetMsgReadedReceiptCallback, 11)
LISTEN(TIMSetMsgRevokeCallback, 12)
LISTEN(TIMSetMsgElemUploadProgressCallback, 13)
LISTEN(TIMSetGroupTipsEventCallback, 14)
LISTEN(TIMSetConvEventCallback, 15)
LISTEN(TIMSetNetworkStatusListenerCallback, 16)
LISTEN(TIMSetKickedOfflineCallback, 17)
LISTEN(TIMSetUserSigExpiredCallback, 18)
LISTEN(TIMSetOnAddFriendCallback, 19)
LISTEN(TIMSetOnDeleteFriendCallback, 20)
LISTEN(TIMSetUpdateFriendProfileCallback, 21)
LISTEN(TIMSetFriendAddRequestCallback, 22)
LISTEN(TIMSetMsgUpdateCallback, 23)

int TIMMsgSendNewMsg(const char *conv, int type, const char *json, P cb, int32_t ud) { return call(30, conv, json, type, cb, ud); }
CONV_REQUEST(TIMMsgReportReaded, 31)
int TIMConvGetConvList(P cb, P ud) { return call(32, 0, 0, 0, cb, (int64_t)(intptr_t)ud); }
CONV_REQUEST(TIMMsgGetMsgList, 33)
int TIMMsgDownloadElemToPath(const char *json, const char *path, P cb, P ud) { return call(34, json, path, 0, cb, (int64_t)(intptr_t)ud); }
int TIMProfileGetUserProfileList(const char *json, P cb, int32_t ud) { return call(35, json, 0, 0, cb, ud); }
REQUEST(TIMProfileModifySelfUserProfile, 36)
int TIMFriendshipGetFriendProfileList(P cb, P ud) { return call(37, 0, 0, 0, cb, (int64_t)(intptr_t)ud); }
REQUEST(TIMFriendshipAddFriend, 38)
REQUEST(TIMFriendshipDeleteFriend, 39)
REQUEST(TIMFriendshipGetPendencyList, 40)
REQUEST(TIMFriendshipHandleFriendAddRequest, 41)
REQUEST(TIMFriendshipModifyFriendProfile, 42)
