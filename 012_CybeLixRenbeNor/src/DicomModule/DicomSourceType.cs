/*
 * Enum with two values that sets a Realtime source apart from a History one.
 */
namespace CybeLix.RenbeNor.DicomModule
{
        
    public enum DicomSourceType
    {
        /// <summary>
        /// Realtime is 0, so a default or unset value reads as Realtime.
        /// </summary>
        Realtime,
        History,
    }
}
