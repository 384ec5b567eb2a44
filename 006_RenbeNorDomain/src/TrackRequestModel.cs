/*
 * Builds a tracking payload of user, header and events for JSON serialization. The convenience
 * constructor copies identity from a User and fills a mostly fixed header.
 */
namespace RenbeNor.Domain
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class TrackRequestModel
    {
        [JsonProperty("user")]
        public TrackRequestUser User { get; set; }

        [JsonProperty("header")]
        public TrackRequestHeader Header { get; set; }

        [JsonProperty("events")]
        public List<object> Events { get; set; }

        /// <summary>
        /// Leaves User, Header and Events null, so deserializers or callers must set them.
        /// </summary>
        public TrackRequestModel()
        {

        }

        /// <summary>
        /// The user argument must be non-null, because its fields are read directly; Events stays
        /// null until the caller assigns it.
        /// </summary>
        public TrackRequestModel(User user, string appVersion, string tenantId, string WindowsVersion = "10")
        {
            User = new TrackRequestUser
            {
                UserId = user.UserId,
                NickName = user.NickName,
                Mobile = user.Mobile,
            };

            // Only the app version, tenant and OS version vary; the other values are constants,
            // such as a 1920 by 1080 screen.
            Header = new TrackRequestHeader
            {
                AppName = "obvodex",
                AppVersion = appVersion,
                TenantId = tenantId,
                Language = "zh-CN",
                Platform = "pc",
                DeviceModel = "Windows",
                OsName = "Windows",
                OsVersion = WindowsVersion,
                ScreenWidth = 1920,
                ScreenHeight = 1080,
            };
        }
    }
}
