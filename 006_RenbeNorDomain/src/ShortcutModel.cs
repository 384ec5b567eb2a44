namespace RenbeNor.Domain
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 快捷方式(保存的分屏布局)
    /// </summary>
    public class ShortcutModel
    {
        [JsonProperty("shortcutId")]
        public int ShortcutId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Unlike SettingModel, this is the ScreenType enum, not an int.
        /// </summary>
        [JsonProperty("screenType")]
        public ScreenType ScreenType { get; set; }

        [JsonProperty("items")]
        public List<ShortcutItemModel> Items { get; set; }
    }

    /// <summary>
    /// 快捷方式中的一个窗口，Number为窗口序号
    /// </summary>
    public class ShortcutItemModel
    {
        /// <summary>
        /// A missing deviceId reads as 0.
        /// </summary>
        [JsonProperty("deviceId")]
        public int DeviceId { get; set; }

        /// <summary>
        /// Nullable, so an item can lack a window number.
        /// </summary>
        [JsonProperty("number")]
        public int? Number { get; set; }

        [JsonProperty("device")]
        public DeviceModel Device { get; set; }
    }
}
