namespace RenbeNor.Domain
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 云转播场景
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// The wire names are fixed by JsonProperty.
        /// </summary>
        [JsonProperty("sceneId")]
        public int SceneId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 分组(场景内窗口数)
        /// </summary>
        [JsonProperty("group")]
        public int Group { get; set; }

        /// <summary>
        /// 场景缩略图
        /// </summary>
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        /// <summary>
        /// One entry per window. Nothing here keeps the count equal to Group.
        /// </summary>
        [JsonProperty("layouts")]
        public List<SceneLayout> Layouts { get; set; }
    }

    /// <summary>
    /// 场景内的一个窗口，位置与大小为相对值
    /// </summary>
    public class SceneLayout
    {
        /// <summary>
        /// Relative values, not pixels, per the class summary; hence double.
        /// </summary>
        [JsonProperty("left")]
        public double Left { get; set; }

        [JsonProperty("top")]
        public double Top { get; set; }

        [JsonProperty("width")]
        public double Width { get; set; }

        [JsonProperty("height")]
        public double Height { get; set; }

        [JsonProperty("animation")]
        public int Animation { get; set; }

        [JsonProperty("pIndex")]
        public int PIndex { get; set; }

        /// <summary>
        /// Nullable, so a window may have no device. Device may be null as well.
        /// </summary>
        [JsonProperty("deviceId")]
        public int? DeviceId { get; set; }

        [JsonProperty("device")]
        public DeviceModel Device { get; set; }
    }
}
