/*
 * Holds a file path, a file kind and a ratio. The path-only constructor defaults the kind to Image
 * and the ratio to NaN, and the uint constructor casts a raw number to the kind.
 */
namespace CybeLix.RenbeNor
{
    public class CompareFileInfo
    {
        public string FilePath { get; set; }

        public FileType FileType { get; set; }

        public double Ratio { get; set; }

        public CompareFileInfo()
        {
        }

        public CompareFileInfo(string path)
        {
            FilePath = path;
            FileType = FileType.Image;
            // NaN is unequal to every value, itself included, so callers must test it with
            // double.IsNaN rather than ==.
            Ratio = double.NaN;
        }

        public CompareFileInfo(string path, FileType fileType, double ratio)
        {
            FilePath = path;
            FileType = fileType;
            Ratio = ratio;
        }

        public CompareFileInfo(string path, uint fileType, double ratio)
        {
            FilePath = path;
            FileType = (FileType)fileType;
            Ratio = ratio;
        }
    }
}
