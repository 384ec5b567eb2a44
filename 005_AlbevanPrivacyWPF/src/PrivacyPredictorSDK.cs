/*
 * Wraps one process-wide YOLOv8 predictor and its configuration behind static calls. Init checks
 * the model path and sets up thread-safe lazy creation, so the model loads on the first
 * prediction. SetIou and SetConfidence change the shared configuration only after Init has
 * succeeded, and PredictAsync returns null until then.
 */
using System.IO;
using SixLabors.ImageSharp;
using YoloV8.Predict;
using Extensions = YoloV8.Predict.Extensions;

namespace Albevan.Privacy.WPF;

public static class PrivacyPredictorSDK
{
    private static Lazy<YoloV8Predictor> _predictEngine;
    private static YoloV8Configuration _configuration;

    /// <summary>
    ///     初始化预测器
    /// </summary>
    /// <returns></returns>
    public static int Init(string modelPath, YoloV8Configuration configuration = null)
    {
        // The configuration is stored before the path check, so it is replaced even when Init
        // fails.
        _configuration = configuration ?? new YoloV8Configuration();
        if (string.IsNullOrEmpty(modelPath) || !File.Exists(modelPath)) return ErrorCode.ModelPathError;

        _predictEngine = new Lazy<YoloV8Predictor>(() =>
        {
            return CreatePredictEngine(modelPath);
        }, true);
        return ErrorCode.Success;
    }

    internal static void SetIou(float iou)
    {
        if (_predictEngine != null)
        {
            _configuration.IoU = iou;
        }
    }

    internal static void SetConfidence(float confidence)
    {
        if (_predictEngine != null)
        {
            _configuration.Confidence = confidence;
        }
    }

    private static YoloV8Predictor CreatePredictEngine(string modelPath)
    {
        return YoloV8Predictor.Create(modelPath);
    }

    /// <summary>
    ///     反初始化
    /// </summary>
    /// <returns></returns>
    public static int Uninit()
    {
        if (_predictEngine != null)
        {
            // Reading Value creates the predictor if no prediction has run yet, in which case it
            // is created and then disposed here.
            _predictEngine.Value.Dispose();
        }

        return ErrorCode.Success;
    }

    /// <summary>
    ///     预测
    /// </summary>
    /// <returns></returns>
    public static async Task<DetectionResult> PredictAsync(Image image)
    {
        if (_predictEngine == null) return null;
        
        var imageSel = new ImageSelector(image);
        return await Extensions.YoloV8PredictExtension.DetectAsync(_predictEngine.Value, imageSel, _configuration);
    }
}
