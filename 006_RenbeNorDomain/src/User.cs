/*
 * Defines the user model and its authentication states. User maps server JSON fields and can be
 * refreshed in two ways. Update(User) copies fields from another instance. Update(UserProfile)
 * merges a profile from the TIM namespace: it overwrites the name and signature only when they are
 * non-empty, and reads custom key and value tags for authentication, diagnosis, score, weight and
 * hospital.
 */
namespace RenbeNor.Domain {
    using System;
    using Newtonsoft.Json;
    using TIM;

    /// <summary>
    /// The numeric values follow declaration order (0, 1, 2), which matters because
    /// Update(UserProfile) casts an integer tag straight into this enum.
    /// </summary>
    public enum AuthStatus
    {
        Unauthenticated,    // 未认证
        Authenticated,      // 已认证
        Authenticating,     // 认证中
    }

    public class User {
        [JsonProperty("userId")]
        public string UserId { get; set; }
        [JsonProperty("nickName")]
        public string NickName { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        [JsonProperty("sex")]
        public int Sex { get; set; }
        [JsonProperty("avatar")]
        public string Avatar { get; set; }
        /// <summary>
        /// The JSON key is literally brith, so changing the attribute string changes which field is
        /// read.
        /// </summary>
        [JsonProperty("brith")]
        public string Brith { get; set; }
        [JsonProperty("sign")]
        public string Sign { get; set; }
        [JsonProperty("iMType")]
        public bool? IMType { get; set; }
        [JsonProperty("iMVerify")]
        public bool? IMVerify { get; set; }
        [JsonProperty("diagnose")]
        public bool Diagnose { get; set; }
        [JsonProperty("weight")]
        public double Weight { get; set; }
        [JsonProperty("authen")]
        public AuthStatus Authen { get; set; }
        [JsonProperty("score")]
        public string Score { get; set; }
        [JsonProperty("remark")]
        public string Remark { get; set; }
        [JsonProperty("userType")]
        public int UserType { get; set; }
        [JsonProperty("regTime")]
        public string RegTime { get; set; }
        [JsonProperty("talkTime")]
        public double TalkTime { get; set; }
        [JsonProperty("hospital")]
        public string Hospital { get; set; }
        /// <summary>
        /// These three properties have no JsonProperty attribute, so Newtonsoft maps them by their
        /// own names; Permission is set only by Update(UserProfile).
        /// </summary>
        public int Permission { get; set; } 
        public bool IsCatheterRoomAdmin { get; set; }//导管室管理员权限
        public bool IsConsultationInitiator { get; set; }//首席权限
        /// <summary>
        /// Overwrites this instance from info field by field, null values included. Permission is
        /// not copied and keeps its current value, and info must be non-null.
        /// </summary>
        public void Update(User info)
        {
            this.UserId = info.UserId;
            this.NickName = info.NickName;
            this.Email = info.Email;
            this.Mobile = info.Mobile;
            this.Sex = info.Sex;
            this.Brith = info.Brith;
            this.Sign = info.Sign;
            this.IMType = info.IMType;
            this.IMVerify = info.IMVerify;
            this.Diagnose = info.Diagnose;
            this.Hospital = info.Hospital;
            this.Weight = info.Weight;
            this.Authen = info.Authen;
            this.Avatar = info.Avatar;
            this.Remark = info.Remark;
            this.UserType = info.UserType;
            this.RegTime = info.RegTime;
            this.TalkTime = info.TalkTime;
            Score = info.Score;
            this.IsCatheterRoomAdmin= info.IsCatheterRoomAdmin;
            this.IsConsultationInitiator= info.IsConsultationInitiator;
        }
        /// <summary>
        /// Blank name and signature keep the current values, but Permission is always overwritten
        /// from the add-permission value.
        /// </summary>
        public void Update(UserProfile data) {
            if (!string.IsNullOrEmpty(data.User_Profile_Nick_Name)) {
                NickName = data.User_Profile_Nick_Name;
            }
            if (!string.IsNullOrEmpty(data.User_Profile_Self_Signature)) {
                Sign = data.User_Profile_Self_Signature;
            }
            Permission = (int)data.User_Profile_Add_Permission;
            var list = data.User_Profile_Custom_String_Array;
            // For a null list, list?.Count > 0 evaluates to false, so a null or empty list skips
            // the loop.
            if (list?.Count > 0) {
                for (int i = 0; i < list.Count; i++) {
                    var item = list[i];
                    // Keys are compared without regard to case by upper-casing both sides, so
                    // tag_profile_custom_authen matches. Unknown keys are ignored, and a later
                    // duplicate key overwrites an earlier one.
                    if (item.User_Profile_Custom_String_Info_Key.ToUpper() == "Tag_Profile_Custom_Authen".ToUpper()) {
                        // The string becomes an int and is then cast, so "1" yields Authenticated.
                        // A number outside 0 to 2 still casts without error, and non-numeric text
                        // throws FormatException.
                        Authen = (AuthStatus)Convert.ToInt32(item.User_Profile_Custom_String_Info_Value);
                    }
                    else if (item.User_Profile_Custom_String_Info_Key.ToUpper() == "Tag_Profile_Custom_Diagnose".ToUpper()) {
                        // Only the exact string "1" sets true; any other value, including "true",
                        // sets false.
                        Diagnose = item.User_Profile_Custom_String_Info_Value == "1";
                    }
                    else if (item.User_Profile_Custom_String_Info_Key.ToUpper() == "Tag_Profile_Custom_Score".ToUpper()) {
                        Score = item.User_Profile_Custom_String_Info_Value;
                    }
                    else if (item.User_Profile_Custom_String_Info_Key.ToUpper() == "Tag_Profile_Custom_Weight".ToUpper()) {
                        Weight = Convert.ToDouble(item.User_Profile_Custom_String_Info_Value);
                    }
                    else if (item.User_Profile_Custom_String_Info_Key.ToUpper() == "Tag_Profile_Custom_Hospital".ToUpper()) {
                        Hospital = item.User_Profile_Custom_String_Info_Value;
                    }
                }
            }
        }
    }
}
