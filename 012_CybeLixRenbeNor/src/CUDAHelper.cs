/*
 * Checks whether GPU inference can run here, starts or stops the PrivacyPredictorSDK to match, and
 * fetches the CUDA and ONNX Runtime files when they are missing. Init runs CheckCuda, which tests
 * in turn for an NVIDIA display adapter through WMI, a driver through nvidia-smi, and a CUDA
 * runtime through nvidia-smi or a cudart DLL load; the SDK is initialised only when all three
 * pass. The public SDKStatus field records whether the SDK is up and is shared by Init,
 * InitWithoutCheck and UnInit. DownloadCudaDll writes a zip into the current directory, extracts
 * it there and deletes it; CheckObvodexCudaDll then looks for the extracted files in that
 * directory.
 */
using Serilog;
using System.IO;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Albevan.Privacy.WPF;
using YoloV8.Predict;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// cuda工具
    /// </summary>
    public static class CUDAHelper
    {
        /// <summary>
        /// Win32 LoadLibrary, used by CheckWithCudaDll to test whether a runtime DLL can be found
        /// and loaded through the normal DLL search.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern nint LoadLibrary(string lpFileName);

        #region CUDA运行时

        /// <summary>
        /// 初始化
        /// </summary>
        public static string Init()
        {
            try
            {
                // A non-zero SDKStatus means the SDK is already up, so a repeat call reports
                // success without initialising again.
                if (SDKStatus != 0)
                {
                    return string.Empty;
                }

                string error = CheckCuda();

                if (string.IsNullOrEmpty(error))
                {
                    // The model file is resolved against the process's current working directory.
                    // SDKStatus becomes 1 only after this call returns, so if it throws, the
                    // status stays 0 and the exception message is returned.
                    PrivacyPredictorSDK.Init(Path.Combine(Environment.CurrentDirectory, Resource.PrevacyModelName), (YoloV8Configuration)null);
                    SDKStatus = 1;
                    return string.Empty;
                }
                else
                {
                    return error;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public static void UnInit()
        {
            try
            {
                if (SDKStatus == 0)
                {
                    return;
                }
                // If Uninit throws, SDKStatus stays 1 and the exception is dropped, so a later
                // Init still treats the SDK as running.
                PrivacyPredictorSDK.Uninit();
                SDKStatus = 0;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 判断是否能使用推理SDK
        /// </summary>
        /// <returns>
        /// 错误信息
        /// 如果可用则为空
        /// 反之则为错误信息
        /// </returns>
        private static string CheckCuda()
        {
            // Checks run in the order adapter, driver, runtime. The first one that fails decides
            // the message and the later checks are skipped.
            bool hasNvidiaGPU = HasNvidiaGPU();
            if (!hasNvidiaGPU)
            {
                return $"没有检测到 NVIDIA 显卡";
            }

            bool hasDriver = HasCudaCapableDriver();
            if (!hasDriver)
            {
                return $"没有检测到支持 CUDA 的驱动";
            }

            bool cudaAvailable = false;

            if (hasNvidiaGPU && hasDriver)
            {
                // nvidia-smi is tried first. Because of the short-circuit ||, the DLL probe runs
                // only when nvidia-smi prints nothing or cannot be started.
                cudaAvailable = CheckWithNvidiaSmi() || CheckWithCudaDll();
            }

            if (!cudaAvailable)
            {
                return $"没有检测到 CUDA Runtime";
            }

            return string.Empty;
        }

        /// <summary>
        /// 检测 NVIDIA 显卡
        /// </summary>
        public static bool HasNvidiaGPU()
        {
            try
            {
                // Scans every display adapter through WMI, and the first Description containing
                // NVIDIA in any letter case gives true. A null Description is skipped, and any WMI
                // error gives false instead of an exception.
                using var searcher = new System.Management.ManagementObjectSearcher(
                    "SELECT * FROM Win32_VideoController");

                foreach (System.Management.ManagementObject obj in searcher.Get())
                {
                    string name = obj["Description"]?.ToString();

                    if (!string.IsNullOrEmpty(name) &&
                        name.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// 检测 GPU 驱动是否支持 CUDA
        /// </summary>
        public static bool HasCudaCapableDriver()
        {
            try
            {
                // Runs nvidia-smi hidden with stdout redirected, which requires UseShellExecute to
                // be false. Any non-blank output counts as a driver, and a missing tool makes
                // Process.Start throw, which gives false.
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "nvidia-smi",
                    Arguments = "--query-gpu=driver_version --format=csv,noheader",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using var process = System.Diagnostics.Process.Start(psi);

                // Reading stdout to the end before WaitForExit keeps the child from blocking on a
                // full output pipe.
                string output = process.StandardOutput.ReadToEnd();

                process.WaitForExit();

                if (string.IsNullOrWhiteSpace(output))
                    return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 使用 nvidia-smi 检测 CUDA
        /// </summary>
        public static bool CheckWithNvidiaSmi()
        {
            try
            {
                // Same pattern as HasCudaCapableDriver but queries cuda.version, and any non-blank
                // output counts as an available runtime.
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "nvidia-smi",
                    Arguments = "--query-gpu=cuda.version --format=csv,noheader",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using var process = System.Diagnostics.Process.Start(psi);

                string output = process.StandardOutput.ReadToEnd();

                process.WaitForExit();

                return !string.IsNullOrWhiteSpace(output);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 使用 DLL 检测 CUDA
        /// </summary>
        public static bool CheckWithCudaDll()
        {
            // Probed newest first. The first name LoadLibrary can load ends the search, so one
            // listed version being present is enough.
            string[] dlls =
            {
                "cudart64_120.dll",
                "cudart64_118.dll",
                "cudart64_117.dll",
                "cudart64_110.dll",
                "cudart64_102.dll"
            };

            foreach (var dll in dlls)
            {
                if (LoadLibrary(dll) != IntPtr.Zero)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// CUDA相关的dll文件是否齐全
        /// </summary>
        public static bool CheckObvodexCudaDll()
        {
            // Each listed file must exist in the current working directory. The first missing one
            // gives false, and an empty list would give true.
            foreach (string cudaFile in _obvodexCudaDlls)
            {
                string cudaPath = Path.Combine(Environment.CurrentDirectory, cudaFile);
                if (!File.Exists(cudaPath))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 下载CUDA相关的dll文件
        /// </summary>
        public static async Task DownloadCudaDll(Action<bool> CompleteAction, Action<int>? UpdataPaogressAction = null)
        {
            try
            {
                if (File.Exists(_obvodexCudaDllsPath))
                {
                    File.Delete(_obvodexCudaDllsPath);
                }

                ProgressMessageHandler pHandler = new ProgressMessageHandler(new HttpClientHandler());
                // Progress events arrive off the UI thread, so the callback is marshalled
                // synchronously onto the WPF dispatcher. This requires Application.Current to
                // exist.
                pHandler.HttpReceiveProgress += (_, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UpdataPaogressAction?.Invoke(e.ProgressPercentage);
                    });
                };

                // The download runs on the thread pool and streams straight into the zip. The
                // client and the file are disposed when this lambda ends, before the continuation
                // opens the zip.
                await Task.Run(async () =>
                {
                    using HttpClient httpClient = new HttpClient(pHandler);
                    using var fileStream = new FileStream(_obvodexCudaDllsPath, FileMode.Create);
                    await(await httpClient.GetStreamAsync(Resource.CudaDownloadUrl)).CopyToAsync(fileStream);
                }).ContinueWith(async (d) =>
                {
                    // A failed download reports false and skips extraction, and its exception is
                    // consumed here rather than rethrown.
                    if (d.IsFaulted)
                    {
                        CompleteAction?.Invoke(false);
                        return;
                    }
                    // If extraction throws, CompleteAction(true) is skipped and the exception
                    // flows through Unwrap into the await, where the catch below reports false.
                    await Task.Run(DownloadCompelet);
                    CompleteAction?.Invoke(true);
                }).Unwrap();
            }
            catch (Exception ex)
            {
                CompleteAction?.Invoke(false);
            }
        }

        /// <summary>
        /// 下载完成执行的操作
        /// </summary>
        private static void DownloadCompelet()
        {
            try
            {
                if (File.Exists(_obvodexCudaDllsPath))
                {
                    // Extracts into the current working directory and overwrites same-named files,
                    // then deletes the zip. A missing zip is a silent no-op, and extraction errors
                    // are rethrown to DownloadCudaDll.
                    System.IO.Compression.ZipFile.ExtractToDirectory(_obvodexCudaDllsPath, Environment.CurrentDirectory, true);
                    File.Delete(_obvodexCudaDllsPath);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 无检查初始化推理SDK
        /// </summary>
        public static bool InitWithoutCheck()
        {
            try
            {
                // Unlike Init, this skips both the CUDA checks and the SDKStatus guard, so it
                // calls the SDK's Init even when the SDK is already up. The SDK's return value is
                // only logged.
                var result = Albevan.Privacy.WPF.PrivacyPredictorSDK.Init(Path.Combine(Environment.CurrentDirectory, Resource.PrevacyModelName), (YoloV8Configuration)null);
                SDKStatus = 1;
                Log.Information($"初始化推理SDK：{result}");
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("初始化推理SDK：" + ex.Message);
                return false;
            }
        }

        #region CUDA相关的dll

        /// <summary>
        /// Files that CheckObvodexCudaDll expects directly in the current directory, the same
        /// directory DownloadCudaDll extracts its zip into.
        /// </summary>
        public static string[] _obvodexCudaDlls = new string[]
        {
            "cublas64_12.dll",
            "cublasLt64_12.dll",
            "cudart64_12.dll",
            "cudnn_cnn_infer64_8.dll",
            "cudnn_ops_infer64_8.dll",
            "cudnn64_8.dll",
            "cufft64_11.dll",
            "onnxruntime.dll",
            "onnxruntime_providers_cuda.dll",
            "onnxruntime_providers_shared.dll",
            "onnxruntime_providers_tensorrt.dll",
            "Microsoft.ML.OnnxRuntime.dll"
        };

        #endregion

        /// <summary>
        /// SDK状态
        /// 0：未初始化
        /// 1：已经初始化
        /// </summary>
        public static int SDKStatus = 0;

        /// <summary>
        /// Computed once when the class is first used, so a later change of the current directory
        /// does not move the zip, while extraction and the DLL checks use the directory current at
        /// call time.
        /// </summary>
        private static string _obvodexCudaDllsPath = Path.Combine(Environment.CurrentDirectory, "CudaDlls.zip");
    }
}
