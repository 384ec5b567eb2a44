// Stand-in for the Tencent IM cloud service behind the IM SDK: an in-process server that imsdk.c forwards every
// entry point to. It keeps the logged-in user, per-conversation history, profiles, friends, pendencies and the
// files sent with messages; results come back in order on one callback thread with the caller's user data.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ImSdk
{
    public static unsafe class ImServer
    {
        private const int TIM_SUCC = 0, TIM_ERR_SDKUNINIT = -1, TIM_ERR_NOTLOGIN = -2, TIM_ERR_JSON = -3, TIM_ERR_PARAM = -4, TIM_ERR_CONV = -5;
        private const int ERR_INVALID_PARAMETERS = 6017, ERR_SVR_FRIENDSHIP_DENY_ANY = 30516;
        private const int FriendAdd = 1, FriendDel = 2, PendencyAdd = 3;
        private const int RecvNewMsg = 10, ConvEvent = 15, KickedOffline = 17, UserSigExpired = 18, OnAddFriend = 19, OnDeleteFriend = 20;

        private class Conv { public List<JObject> Messages = new List<JObject>(); public int Unread; }

        private static readonly object gate = new object();
        private static readonly Dictionary<int, (IntPtr cb, IntPtr ud)> listeners = new Dictionary<int, (IntPtr, IntPtr)>();
        private static readonly Dictionary<string, JObject> profiles = new Dictionary<string, JObject>();
        private static readonly Dictionary<string, Dictionary<string, JObject>> friends = new Dictionary<string, Dictionary<string, JObject>>();
        private static readonly List<JObject> pendencies = new List<JObject>();
        private static readonly Dictionary<(string owner, string id, int type), Conv> convs = new Dictionary<(string, string, int), Conv>();
        private static readonly Dictionary<string, string> files = new Dictionary<string, string>();
        private static Task queue = Task.CompletedTask;
        private static bool initialized;
        private static string self, store;
        private static long lastId;

        [DllImport("imsdk.dll")]
        private static extern void imsdk_stub_serve(delegate* unmanaged[Cdecl]<int, byte*, byte*, long, IntPtr, long, int> serve);

        /// <summary>Registers the server with the native library; until then every call answers TIM_ERR_SDKUNINIT.</summary>
        public static void Start() => imsdk_stub_serve(&Serve);

        /// <summary>The same account signs in on another device: the session here ends and is told so.</summary>
        public static void LoginElsewhere(string userId) => EndSession(userId, KickedOffline);

        /// <summary>The account's UserSig runs out: the session here ends and is told so.</summary>
        public static void ExpireUserSig(string userId) => EndSession(userId, UserSigExpired);

        private static void EndSession(string userId, int listener)
        {
            lock (gate)
            {
                if (self != userId) return;
                self = null;
                Notify(listener, new JArray(userId));
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int Serve(int op, byte* a, byte* b, long n, IntPtr cb, long ud)
        {
            string sa = Marshal.PtrToStringUTF8((IntPtr)a), sb = Marshal.PtrToStringUTF8((IntPtr)b);
            try
            {
                lock (gate) return Handle(op, sa, sb, (int)n, cb, ud);
            }
            catch (JsonException) { return TIM_ERR_JSON; }
            catch (Exception) { return TIM_ERR_PARAM; }
        }

        private static int Handle(int op, string a, string b, int n, IntPtr cb, long ud)
        {
            if (op >= RecvNewMsg && op <= 23)
            {
                listeners[op] = (cb, (IntPtr)ud);
                return TIM_SUCC;
            }
            if (op == 2)
            {
                JObject.Parse(a);
                Reply(cb, ud, TIM_SUCC, a);
                return TIM_SUCC;
            }
            if (op == 0)
            {
                if (n <= 0) return TIM_ERR_PARAM;
                JObject.Parse(a);
                store ??= Directory.CreateTempSubdirectory("imsdk").FullName;
                initialized = true;
                return TIM_SUCC;
            }
            if (!initialized) return TIM_ERR_SDKUNINIT;
            if (op == 1)
            {
                initialized = false;
                self = null;
                listeners.Clear();
                return TIM_SUCC;
            }
            if (op == 3)
            {
                // Any non-empty UserSig signs in here, while the real service verifies the
                // signature and refuses a bad or expired one.
                if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b)) return TIM_ERR_PARAM;
                Profile(a);
                self = a;
                Reply(cb, ud, TIM_SUCC, "");
                return TIM_SUCC;
            }
            if (self == null) return TIM_ERR_NOTLOGIN;
            switch (op)
            {
                case 4:
                    self = null;
                    Reply(cb, ud, TIM_SUCC, "");
                    return TIM_SUCC;
                case 30: return Send(a, n, JObject.Parse(b), cb, (int)ud);
                case 31:
                    if (!convs.TryGetValue((self, a, n), out var read)) return TIM_ERR_CONV;
                    foreach (var m in read.Messages) m["message_is_read"] = true;
                    read.Unread = 0;
                    Reply(cb, ud, TIM_SUCC, "");
                    Notify(ConvEvent, new JArray(ConvInfo((self, a, n))), 2);
                    return TIM_SUCC;
                case 32:
                    Reply(cb, ud, TIM_SUCC, new JArray(convs.Keys.Where(k => k.owner == self).Select(ConvInfo)).ToString());
                    return TIM_SUCC;
                case 33:
                    int count = JObject.Parse(b).Value<int?>("msg_getmsglist_param_count") ?? 20;
                    var history = convs.TryGetValue((self, a, n), out var c) ? c.Messages.AsEnumerable().Reverse().Take(count) : Enumerable.Empty<JObject>();
                    Reply(cb, ud, TIM_SUCC, new JArray(history).ToString());
                    return TIM_SUCC;
                case 34: return Download(JObject.Parse(a), b, cb, ud);
                case 35:
                    var ids = JObject.Parse(a)["identifierArr"] as JArray;
                    if (ids == null) return TIM_ERR_PARAM;
                    Reply(cb, ud, TIM_SUCC, new JArray(ids.Select(i => Profile((string)i))).ToString(), true);
                    return TIM_SUCC;
                case 36: return ModifySelf(JObject.Parse(a), cb, ud);
                case 37:
                    Reply(cb, ud, TIM_SUCC, new JArray(Friends(self).Values.Select(FriendProfile)).ToString());
                    return TIM_SUCC;
                case 38: return AddFriend(JObject.Parse(a), cb, ud);
                case 39:
                    var del = JObject.Parse(a);
                    var gone = del["friendship_delete_friend_param_identifier_array"] as JArray;
                    if (gone == null) return TIM_ERR_PARAM;
                    foreach (string id in gone)
                    {
                        Friends(self).Remove(id);
                        if (del.Value<int>("friendship_delete_friend_param_friend_type") == 1) Friends(id).Remove(self);
                    }
                    Reply(cb, ud, TIM_SUCC, new JArray(gone.Select(i => new JObject { ["friend_result_identifier"] = i })).ToString());
                    Notify(OnDeleteFriend, gone);
                    FriendChange(self, FriendDel, "friend_change_elem_friend_del_identifier_array", gone);
                    return TIM_SUCC;
                case 40: return PendencyList(JObject.Parse(a), cb, ud);
                case 41: return HandleRequest(JObject.Parse(a), cb, ud);
                case 42: return ModifyFriend(JObject.Parse(a), cb, ud);
            }
            return TIM_ERR_PARAM;
        }

        /// <summary>Stores the message in both sides' conversations, answers the sender and delivers it when the receiver is signed in here.</summary>
        private static int Send(string convId, int convType, JObject param, IntPtr cb, int ud)
        {
            if (string.IsNullOrEmpty(convId)) return TIM_ERR_PARAM;
            if (convType != 1 && convType != 2) return TIM_ERR_CONV;
            var elems = new JArray();
            if (param["message_elem_array"] is JArray vendor) foreach (JObject e in vendor) elems.Add(Upload((JObject)e.DeepClone()));
            else if (param["Data"] is JArray data) foreach (JObject d in data) elems.Add(Upload(FromData(d)));
            if (elems.Count == 0) return TIM_ERR_PARAM;
            var message = new JObject
            {
                ["message_elem_array"] = elems,
                ["message_conv_type"] = convType,
                ["message_sender"] = self,
                ["message_server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["message_unique_id"] = ++lastId,
            };
            var mine = Store((self, convId, convType), message);
            Reply(cb, ud, TIM_SUCC, mine.ToString(), true);
            Notify(ConvEvent, new JArray(ConvInfo((self, convId, convType))), convs[(self, convId, convType)].Messages.Count == 1 ? 0 : 2);
            if (convType == 1 && convId == self) Notify(RecvNewMsg, new JArray(mine));
            else if (convType == 1) Store((convId, self, 1), message);
            return TIM_SUCC;
        }

        private static JObject Store((string owner, string id, int type) key, JObject message)
        {
            if (!convs.TryGetValue(key, out var conv)) convs[key] = conv = new Conv();
            var copy = (JObject)message.DeepClone();
            bool fromSelf = (string)message["message_sender"] == key.owner;
            copy["message_conv_id"] = key.id;
            copy["message_is_from_self"] = fromSelf;
            copy["message_is_read"] = fromSelf;
            conv.Messages.Add(copy);
            if (!fromSelf) conv.Unread++;
            return copy;
        }

        /// <summary>The program's own message shape: {"Data":[{"type":…,"content"|"path"|"video_path"…}]}.</summary>
        private static JObject FromData(JObject d)
        {
            int type = d.Value<int>("type");
            var e = new JObject { ["elem_type"] = type };
            switch (type)
            {
                case 0: e["text_elem_content"] = d["content"]; break;
                case 1: e["image_elem_orig_path"] = d["path"]; break;
                case 2: e["sound_elem_file_path"] = d["path"]; break;
                case 9: e["video_elem_video_path"] = d["video_path"]; break;
                default: throw new ArgumentException("elem type " + type);
            }
            return e;
        }

        /// <summary>Keeps a copy of the file an element names and gives the element its id and url.</summary>
        private static JObject Upload(JObject e)
        {
            string kind = e.Value<int>("elem_type") switch { 1 => "image_elem_orig", 2 => "sound_elem_file", 9 => "video_elem_video", _ => null };
            if (kind == null) return e;
            string path = (string)e[kind + "_path"];
            string id = Guid.NewGuid().ToString("N"), copy = Path.Combine(store, id);
            File.Copy(path, copy);
            files[id] = copy;
            e[kind + "_id"] = id;
            // The url names the local copy as a file URI, while the real service uploads the file
            // and returns a download URL on its storage.
            e[kind == "sound_elem_file" ? "sound_elem_url" : kind + "_url"] = new Uri(copy).AbsoluteUri;
            return e;
        }

        private static int Download(JObject param, string path, IntPtr cb, long ud)
        {
            if (string.IsNullOrEmpty(path)) return TIM_ERR_PARAM;
            string id = (string)param["msg_download_elem_param_id"], url = (string)param["msg_download_elem_param_url"];
            string source = id != null && files.TryGetValue(id, out var f) ? f : files.Values.FirstOrDefault(v => new Uri(v).AbsoluteUri == url);
            if (source == null)
            {
                Reply(cb, ud, ERR_INVALID_PARAMETERS, "");
                return TIM_SUCC;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.Copy(source, path, true);
            long size = new FileInfo(path).Length;
            Reply(cb, ud, TIM_SUCC, new JObject { ["msg_download_elem_result_current_size"] = size, ["msg_download_elem_result_total_size"] = size }.ToString());
            return TIM_SUCC;
        }

        private static JObject ConvInfo((string owner, string id, int type) key)
        {
            var conv = convs[key];
            var last = conv.Messages.LastOrDefault();
            return new JObject
            {
                ["conv_id"] = key.id,
                ["conv_type"] = key.type,
                ["conv_owner"] = key.owner,
                ["conv_unread_num"] = conv.Unread,
                ["conv_active_time"] = last?["message_server_time"] ?? 0,
                ["conv_is_has_lastmsg"] = last != null,
                ["conv_last_msg"] = last,
                ["conv_is_has_draft"] = false,
            };
        }

        private static JObject Profile(string id)
        {
            if (!profiles.TryGetValue(id, out var p))
            {
                profiles[id] = p = new JObject
                {
                    ["user_profile_identifier"] = id,
                    ["user_profile_nick_name"] = "",
                    ["user_profile_face_url"] = "",
                    ["user_profile_self_signature"] = "",
                    ["user_profile_add_permission"] = 2,
                    ["user_profile_custom_string_array"] = new JArray(),
                };
            }
            return p;
        }

        /// <summary>The keys the program's modify calls send, and the profile fields they change.</summary>
        private static readonly Dictionary<string, string> selfKeys = new Dictionary<string, string>
        {
            ["User_Profile_Face_Url"] = "user_profile_face_url",
            ["User_Profile_Nick_Name"] = "user_profile_nick_name",
            ["User_Profile_Signature"] = "user_profile_self_signature",
            ["TIMProfileAddPermission"] = "user_profile_add_permission",
            ["User_Profile_Custom_String_Info_Array"] = "user_profile_custom_string_array",
        };

        private static int ModifySelf(JObject param, IntPtr cb, long ud)
        {
            // Any key outside this map fails here, while the real SDK also changes other profile
            // fields such as gender or birthday.
            if (param.Properties().Any(p => !selfKeys.ContainsKey(p.Name))) return TIM_ERR_PARAM;
            var profile = Profile(self);
            foreach (var p in param.Properties())
            {
                string field = selfKeys[p.Name];
                if (p.Value is JArray items) Merge((JArray)profile[field], items, "user_profile_custom_string_info_key");
                else profile[field] = p.Value;
            }
            Reply(cb, ud, TIM_SUCC, "");
            return TIM_SUCC;
        }

        private static void Merge(JArray target, JArray items, string key)
        {
            foreach (JObject item in items)
            {
                target.Where(t => (string)t[key] == (string)item[key]).ToList().ForEach(t => t.Remove());
                target.Add(item);
            }
        }

        private static Dictionary<string, JObject> Friends(string owner)
        {
            if (!friends.TryGetValue(owner, out var list)) friends[owner] = list = new Dictionary<string, JObject>();
            return list;
        }

        private static JObject FriendProfile(JObject friend)
        {
            var copy = (JObject)friend.DeepClone();
            copy["friend_profile_user_profile"] = Profile((string)friend["friend_profile_identifier"]);
            return copy;
        }

        private static void Befriend(string owner, string id, string remark, string source, string wording)
        {
            Friends(owner)[id] = new JObject
            {
                ["friend_profile_identifier"] = id,
                ["friend_profile_remark"] = remark ?? "",
                ["friend_profile_add_source"] = source ?? "",
                ["friend_profile_add_wording"] = wording ?? "",
                ["friend_profile_add_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["friend_profile_group_name_array"] = new JArray(),
                ["friend_profile_custom_string_array"] = new JArray(),
            };
            if (owner == self) Notify(OnAddFriend, new JArray(id));
            FriendChange(owner, FriendAdd, "friend_change_elem_friend_add_identifier_array", new JArray(id));
        }

        /// <summary>Tells the user whose friends or requests changed, when signed in here, with a friend-change message from the signed-in user.</summary>
        private static void FriendChange(string owner, int changeType, string key, JArray items)
        {
            if (owner != self) return;
            var elem = new JObject { ["elem_type"] = 10, ["friend_change_elem_change_type"] = changeType, [key] = items };
            Notify(RecvNewMsg, new JArray(new JObject
            {
                ["message_elem_array"] = new JArray(elem),
                ["message_conv_type"] = 3,
                ["message_sender"] = self,
                ["message_is_from_self"] = true,
                ["message_server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["message_unique_id"] = ++lastId,
            }));
        }

        /// <summary>Adds at once when the target allows anyone, refuses when it denies everyone, else leaves a pendency numbered when made.</summary>
        private static int AddFriend(JObject param, IntPtr cb, long ud)
        {
            string id = (string)param["friendship_add_friend_param_identifier"];
            if (string.IsNullOrEmpty(id) || id == self) return TIM_ERR_PARAM;
            string remark = (string)param["friendship_add_friend_param_remark"], source = (string)param["friendship_add_friend_param_add_source"], wording = (string)param["friendship_add_friend_param_add_wording"];
            var result = new JArray(new JObject { ["friend_result_identifier"] = id });
            switch (Profile(id).Value<int>("user_profile_add_permission"))
            {
                case 1:
                    Befriend(self, id, remark, source, wording);
                    if (param.Value<int>("friendship_add_friend_param_friend_type") == 1) Befriend(id, self, null, source, wording);
                    break;
                case 3:
                    Reply(cb, ud, ERR_SVR_FRIENDSHIP_DENY_ANY, result.ToString());
                    return TIM_SUCC;
                default:
                    pendencies.RemoveAll(p => (string)p["from"] == self && (string)p["to"] == id);
                    pendencies.Add(new JObject { ["seq"] = ++lastId, ["from"] = self, ["to"] = id, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["remark"] = remark, ["source"] = source, ["wording"] = wording });
                    FriendChange(self, PendencyAdd, "friend_change_elem_friend_add_pendency_array", new JArray(new JObject
                    {
                        ["friend_add_pendency_identifier"] = id,
                        ["friend_add_pendency_nick_name"] = Profile(id)["user_profile_nick_name"],
                        ["friend_add_pendency_add_source"] = source,
                        ["friend_add_pendency_add_wording"] = wording,
                    }));
                    break;
            }
            Reply(cb, ud, TIM_SUCC, result.ToString());
            return TIM_SUCC;
        }

        private static int PendencyList(JObject param, IntPtr cb, long ud)
        {
            int type = param.Value<int>("friendship_get_pendency_list_param_type"), start = param.Value<int>("friendship_get_pendency_list_param_start_seq");
            int size = param.Value<int?>("friendship_get_pendency_list_param_limited_size") ?? 15;
            var mine = pendencies.Where(p => (type != 1 && (string)p["to"] == self) || (type != 0 && (string)p["from"] == self)).ToList();
            var taken = mine.Where(p => p.Value<long>("seq") > start).Take(size).ToList();
            var page = taken.Select(p =>
            {
                bool comeIn = (string)p["to"] == self;
                string other = (string)p[comeIn ? "from" : "to"];
                return new JObject
                {
                    ["friend_add_pendency_info_type"] = comeIn ? 0 : 1,
                    ["friend_add_pendency_info_idenitifer"] = other,
                    ["friend_add_pendency_info_nick_name"] = Profile(other)["user_profile_nick_name"],
                    ["friend_add_pendency_info_add_time"] = p["time"],
                    ["friend_add_pendency_info_add_source"] = p["source"],
                    ["friend_add_pendency_info_add_wording"] = p["wording"],
                };
            }).ToList();
            Reply(cb, ud, TIM_SUCC, new JObject
            {
                ["pendency_page_start_time"] = 0,
                ["pendency_page_unread_num"] = mine.Count(p => (string)p["to"] == self),
                ["pendency_page_current_seq"] = taken.LastOrDefault()?["seq"] ?? start,
                ["pendency_page_pendency_info_array"] = new JArray(page),
            }.ToString());
            return TIM_SUCC;
        }

        /// <summary>Answers a request sent to the signed-in user: agree (the requester gets the friend), agree and add (both), or reject.</summary>
        private static int HandleRequest(JObject param, IntPtr cb, long ud)
        {
            string from = (string)param["friend_respone_identifier"];
            var request = pendencies.FirstOrDefault(p => (string)p["from"] == from && (string)p["to"] == self);
            if (request == null) return TIM_ERR_PARAM;
            pendencies.Remove(request);
            int action = param.Value<int>("friend_respone_action");
            if (action != 2) Befriend(from, self, (string)request["remark"], (string)request["source"], (string)request["wording"]);
            if (action == 1) Befriend(self, from, (string)param["friend_respone_remark"], (string)request["source"], (string)request["wording"]);
            Reply(cb, ud, TIM_SUCC, "");
            return TIM_SUCC;
        }

        private static int ModifyFriend(JObject param, IntPtr cb, long ud)
        {
            if (!Friends(self).TryGetValue((string)param["identifier"] ?? "", out var friend) || !(param["json_modify_friend_info_param"] is JObject item)) return TIM_ERR_PARAM;
            if (item["friend_profile_item_remark"]?.Type == JTokenType.String) friend["friend_profile_remark"] = item["friend_profile_item_remark"];
            if (item["friend_profile_item_group_name_array"] is JArray groups) friend["friend_profile_group_name_array"] = groups;
            if (item["friend_profile_item_custom_string_array"] is JArray custom) Merge((JArray)friend["friend_profile_custom_string_array"], custom, "friend_profile_custom_string_info_key");
            Reply(cb, ud, TIM_SUCC, "");
            return TIM_SUCC;
        }

        private static void Post(Action action)
        {
            queue = queue.ContinueWith(_ => action(), TaskScheduler.Default);
        }

        /// <summary>Answers a request through its callback: (code, desc, json, user data), the user data an int for the two calls that pass one.</summary>
        private static void Reply(IntPtr cb, long ud, int code, string json, bool intUserData = false)
        {
            if (cb == IntPtr.Zero) return;
            Post(() =>
            {
                IntPtr desc = Marshal.StringToCoTaskMemUTF8(code == TIM_SUCC ? "" : "error " + code), data = Marshal.StringToCoTaskMemUTF8(json);
                try
                {
                    if (intUserData) ((delegate* unmanaged[Cdecl]<uint, byte*, byte*, int, void>)cb)((uint)code, (byte*)desc, (byte*)data, (int)ud);
                    else ((delegate* unmanaged[Cdecl]<uint, byte*, byte*, IntPtr, void>)cb)((uint)code, (byte*)desc, (byte*)data, (IntPtr)ud);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(desc);
                    Marshal.FreeCoTaskMem(data);
                }
            });
        }

        /// <summary>Raises a listener the program registered: the conversation event with its kind, kicked offline with the user data only, the rest with JSON.</summary>
        private static void Notify(int listener, JArray json, int convEvent = 0)
        {
            if (!listeners.TryGetValue(listener, out var l) || l.cb == IntPtr.Zero) return;
            Post(() =>
            {
                IntPtr data = Marshal.StringToCoTaskMemUTF8(json.ToString());
                try
                {
                    if (listener == ConvEvent) ((delegate* unmanaged[Cdecl]<int, byte*, IntPtr, void>)l.cb)(convEvent, (byte*)data, l.ud);
                    else if (listener == KickedOffline) ((delegate* unmanaged[Cdecl]<IntPtr, void>)l.cb)(l.ud);
                    else ((delegate* unmanaged[Cdecl]<byte*, IntPtr, void>)l.cb)((byte*)data, l.ud);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(data);
                }
            });
        }
    }
}
