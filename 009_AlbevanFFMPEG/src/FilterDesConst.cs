/*
 * Holds a format template for one pad filter step.
 */
namespace Albevan.FFMPEG;

public sealed class FilterDesConst
{
    /// <summary>
    /// Placeholders are {0} for the input label, {1} to {4} for the pad arguments and {5} for the
    /// output label; padding is filled black, and the trailing semicolon lets steps be joined.
    /// </summary>
    public const string PadFilterDes = "[{0}]pad={1}:{2}:{3}:{4}:black[{5}];";
}
