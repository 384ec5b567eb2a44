namespace RenbeNor.Domain
{
    using Newtonsoft.Json;

    /// <summary>
    /// 用户设置(屏幕布局 4|6，清晰度 2:流畅)
    /// </summary>
    public class SettingModel
    {
        /// <summary>
        /// Plain ints: screen layout 4 or 6, clarity 2 meaning smooth, per the summary.
        /// </summary>
        [JsonProperty("screenType")]
        public int ScreenType { get; set; }

        [JsonProperty("definitionType")]
        public int DefinitionType { get; set; }
    }
}
