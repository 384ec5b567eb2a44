/*
 * Supplies a fixed list of five aspect ratios, each with an id, a display name and a
 * width-over-height value, plus an extension that turns a nullable ratio id into its value.
 */
using Caliburn.Micro;
using System.Linq;

namespace CybeLix.RenbeNor.CameraModule.Data
{
    public class RatioModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double Value { get; set; }
    }

    public class RatioSource : BindableCollection<RatioModel>
    {
        public RatioSource()
        {
            AddRange(new[]
            {
                new RatioModel { Id = 0, Name = "4:3", Value = 1.33 },
                new RatioModel { Id = 1, Name = "1:1", Value = 1 },
                new RatioModel { Id = 2, Name = "5:4", Value = 1.25 },
                new RatioModel { Id = 3, Name = "4:5", Value = 0.8 },
                new RatioModel { Id = 4, Name = "16:9", Value = 1.77 },

            });
        }
    }

    public static class RatioModelExtensions
    {
        public static double GetRatioValue(this int? id)
        {
            // A fresh RatioSource is built on every call, so the lookup sees only the five
            // built-in entries; id 4 gives 1.77, while a null id or any id outside 0 to 4 matches
            // nothing and yields NaN.
            var ratio = new RatioSource().FirstOrDefault(t => t.Id == id);
            if (ratio != null) return ratio.Value;
            return double.NaN;
        }
    }
}
