/*
 * Maps a city record to JSON keys. ProvinceId uses the same key, provinceId, as the id of the
 * Provice type.
 */
using Newtonsoft.Json;

namespace RenbeNor.Domain
{
    public class City
    {
        [JsonProperty("cityId")]
        public int CityId { get; set; }

        [JsonProperty("provinceId")]
        public int ProvinceId { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("cityName")]
        public string CityName { get; set; }
    }
}
