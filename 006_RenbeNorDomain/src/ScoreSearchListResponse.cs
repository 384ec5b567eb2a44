/*
 * Bundles the option lists for a score search: score types, catheter rooms, hospitals,
 * disciplines, provinces and cities. The type has no JSON attributes, so each list binds by its
 * property name.
 */
using System.Collections.Generic;

namespace RenbeNor.Domain
{
    public class ScoreSearchListResponse
    {
        public List<ScoreTypeSearch> ScoreTypes { get; set; }

        public List<CatheterRoomSearch> CatheterRooms { get; set; }

        public List<HospitalSearch> Hospitals { get; set; }

        public List<DisciplineSearch> Disciplines { get; set; }

        public List<ProvinceSearch> Provinces { get; set; }

        public List<CitySearch> Citys { get; set; }
    }
}
