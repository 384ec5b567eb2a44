namespace RenbeNor.Domain
{
    /// <summary>
    /// 评分类型筛选项
    /// </summary>
    public class ScoreTypeSearch
    {
        /// <summary>
        /// No JsonProperty here, so serializers use the property names exactly as written.
        /// </summary>
        public int ScoreTypeId { get; set; }
    }

    public class CatheterRoomSearch
    {
        public int CatheterRoomId { get; set; }
    }

    public class HospitalSearch
    {
        public int HospitalId { get; set; }
    }

    public class DisciplineSearch
    {
        public int DisciplineId { get; set; }
    }

    public class ProvinceSearch
    {
        public int ProvinceId { get; set; }
    }

    public class CitySearch
    {
        public int CityId { get; set; }
    }
}
