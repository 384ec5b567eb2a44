/*
 * Two plain holders: a discipline with an id and a name, and a category that groups a list of
 * disciplines under its own id and name.
 */
using System.Collections.Generic;

namespace RenbeNor.Domain
{
    public class Discipline
    {
        public int DisciplineId { get; set; }

        public string DisciplineName { get; set; }
    }

    public class DisciplineCategory
    {
        public int DdisciplineCategoryId { get; set; }

        public string Name { get; set; }

        public List<Discipline> Disciplines { get; set; }
    }
}
