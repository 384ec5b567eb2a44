// Stands in for the YoloV8 library (YoloV8.Predict), which is not served. No served package ships a detection
// model, so this can't detect for real: it stands in for the model runtime and reads the boxes for every picture
// from a plain file beside the model, "<model path>.boxes.txt", one box a line: "x y width height confidence",
// x/y/width/height as fractions (0..1) of the picture ('#' starts a comment). Like a detector's post-processing it
// drops boxes under the configuration's Confidence and, of boxes overlapping by more than its IoU, keeps the surest.
using System.Globalization;
using SixLabors.ImageSharp;

namespace YoloV8.Predict
{
    public class YoloV8Configuration
    {
        public float Confidence { get; set; } = 0.3f;
        public float IoU { get; set; } = 0.45f;
    }

    public class BoundingBox
    {
        public Rectangle Bounds { get; init; }
    }

    public class DetectionResult
    {
        public BoundingBox[] Boxes { get; init; }
    }

    public class ImageSelector
    {
        internal Image Image { get; }

        public ImageSelector(Image image) => Image = image;
    }

    public sealed class YoloV8Predictor : IDisposable
    {
        internal string BoxesPath { get; }

        private YoloV8Predictor(string boxesPath) => BoxesPath = boxesPath;

        public static YoloV8Predictor Create(string modelPath)
        {
            if (!File.Exists(modelPath)) throw new FileNotFoundException("Model not found", modelPath);
            return new YoloV8Predictor(modelPath + ".boxes.txt");
        }

        public void Dispose()
        {
        }
    }
}

namespace YoloV8.Predict.Extensions
{
    public static class YoloV8PredictExtension
    {
        public static Task<DetectionResult> DetectAsync(this YoloV8Predictor predictor, ImageSelector selector,
            YoloV8Configuration configuration)
        {
            var (width, height) = (selector.Image.Width, selector.Image.Height);
            return Task.Run(() => Detect(predictor.BoxesPath, width, height, configuration ?? new YoloV8Configuration()));
        }

        private static DetectionResult Detect(string boxesPath, int width, int height, YoloV8Configuration configuration)
        {
            var picture = new Rectangle(0, 0, width, height);
            var found = new List<(Rectangle Bounds, float Confidence)>();
            foreach (var line in File.Exists(boxesPath) ? File.ReadAllLines(boxesPath) : [])
            {
                var values = line.Split('#')[0].Split([' ', '\t', ','], StringSplitOptions.RemoveEmptyEntries);
                var n = new float[5];
                if (values.Length != 5 || values.Where((v, i) =>
                        !float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])).Any())
                    continue;
                if (n[4] < configuration.Confidence) continue;
                var bounds = Rectangle.Intersect(picture, new Rectangle((int)(n[0] * width), (int)(n[1] * height),
                    (int)(n[2] * width), (int)(n[3] * height)));
                if (bounds.Width > 0 && bounds.Height > 0) found.Add((bounds, n[4]));
            }

            var kept = new List<Rectangle>();
            foreach (var box in found.OrderByDescending(b => b.Confidence))
                if (kept.All(k => IoU(k, box.Bounds) <= configuration.IoU)) kept.Add(box.Bounds);
            return new DetectionResult { Boxes = kept.Select(b => new BoundingBox { Bounds = b }).ToArray() };
        }

        private static float IoU(Rectangle a, Rectangle b)
        {
            var overlap = Rectangle.Intersect(a, b);
            float inter = (long)overlap.Width * overlap.Height;
            return inter / ((long)a.Width * a.Height + (long)b.Width * b.Height - inter);
        }
    }
}
