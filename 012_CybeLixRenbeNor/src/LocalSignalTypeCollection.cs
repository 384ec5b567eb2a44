/*
 * Pairs a DeviceType with display text and a checked flag; it holds data only, with no behaviour.
 */
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    public class LocalSignalTypeCollection
    {
        public DeviceType LocalSignalType { get; set; }

        public string Content { get; set; }

        public bool IsChecked { get; set; }
    }
}
