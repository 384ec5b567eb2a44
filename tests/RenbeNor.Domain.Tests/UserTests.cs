using Newtonsoft.Json;
using RenbeNor.Domain;
using TIM;

namespace RenbeNor.Domain.Tests
{
    public class UserTests
    {
        // The profile as the IM SDK hands it over, in the SDK's JSON keys.
        private static UserProfile Profile(string json) => JsonConvert.DeserializeObject<UserProfile>(json.Replace('\'', '"'));

        private static string Custom(string key, string value) =>
            $"{{'user_profile_custom_string_info_key':'{key}','user_profile_custom_string_info_value':'{value}'}}";

        [Fact]
        public void UpdateFromProfile_TakesNickNameSignaturePermissionAndCustomStrings()
        {
            var user = new User { NickName = "old", Sign = "old" };

            // The custom keys differ in case (Tag_, TAG_, tag_), so matching must ignore case.
            // Tag_Profile_Custom_Other has no field and must not break the update.
            user.Update(Profile("{'user_profile_nick_name':'Dr. Li','user_profile_self_signature':'on call','user_profile_add_permission':2," +
                "'user_profile_custom_string_array':[" + string.Join(",",
                    Custom("Tag_Profile_Custom_Authen", "1"), Custom("TAG_PROFILE_CUSTOM_DIAGNOSE", "1"),
                    Custom("tag_profile_custom_score", "95"), Custom("Tag_Profile_Custom_Weight", "2.5"),
                    Custom("Tag_Profile_Custom_Hospital", "City Hospital"), Custom("Tag_Profile_Custom_Other", "x")) + "]}"));

            Assert.Equal("Dr. Li", user.NickName);
            Assert.Equal("on call", user.Sign);
            Assert.Equal(2, user.Permission);
            // The strings "1", "1" and "2.5" are expected to become AuthStatus 1, true and the
            // double 2.5.
            Assert.Equal((AuthStatus)1, user.Authen);
            Assert.True(user.Diagnose);
            Assert.Equal("95", user.Score);
            Assert.Equal(2.5, user.Weight);
            Assert.Equal("City Hospital", user.Hospital);
        }

        [Fact]
        public void UpdateFromProfile_KeepsWhatTheProfileLeavesEmptyButAlwaysSetsPermission()
        {
            var user = new User { NickName = "Li", Sign = "sign", Hospital = "H", Diagnose = true, Permission = 3 };

            // An empty nick name and missing fields leave the old values; permission is
            // overwritten every time (3 becomes 1).
            user.Update(Profile("{'user_profile_nick_name':'','user_profile_add_permission':1}"));

            Assert.Equal("Li", user.NickName);
            Assert.Equal("sign", user.Sign);
            Assert.Equal("H", user.Hospital);
            Assert.True(user.Diagnose);
            Assert.Equal(1, user.Permission);
        }

        [Fact]
        public void UpdateFromUser_CopiesTheServerFieldsAndKeepsPermission()
        {
            var user = new User { Permission = 2 };

            // The source has Permission 0, but the result keeps 2: copying from a User never
            // touches permission.
            user.Update(new User { UserId = "u1", Mobile = "13800000000", NickName = "Li", Authen = (AuthStatus)2, Score = "90", IsCatheterRoomAdmin = true, Permission = 0 });

            Assert.Equal("u1", user.UserId);
            Assert.Equal("13800000000", user.Mobile);
            Assert.Equal("Li", user.NickName);
            Assert.Equal((AuthStatus)2, user.Authen);
            Assert.Equal("90", user.Score);
            Assert.True(user.IsCatheterRoomAdmin);
            Assert.Equal(2, user.Permission);
        }
    }

    public class VoiceChannelTests
    {
        private static VoiceChannel Channel(int channel) =>
            new VoiceChannel { IPAddress = "127.0.0.1", Port = 37777, UserName = "admin", Password = "pwd", Channel = channel };

        [Fact]
        public void Equals_ComparesTheConnectionDetails()
        {
            Assert.Equal(Channel(1), Channel(1));
            Assert.NotEqual(Channel(1), Channel(2));
            // One element in the set shows GetHashCode agrees with Equals.
            Assert.Single(new HashSet<VoiceChannel> { Channel(1), Channel(1) });
        }
    }
}
