// Stand-in for the COSXML cloud object storage client: file upload/download tasks with progress.
using COSXML.Callback;
using COSXML.CosException;
using COSXML.Model;

namespace COSXML.Transfer
{
    /// <summary>
    /// Carries no settings in this stub, whereas the library's TransferConfig sets the part sizes
    /// for multipart transfers.
    /// </summary>
    public class TransferConfig { }

    public abstract class COSXMLTask
    {
        protected COSXMLTask(string bucket, string key) { Bucket = bucket; Key = key; }
        public string Bucket { get; }
        public string Key { get; }
        public OnProgressCallback progressCallback;
    }

    public class COSXMLUploadTask : COSXMLTask
    {
        public COSXMLUploadTask(string bucket, string key) : base(bucket, key) { }
        public string SrcPath { get; private set; }
        public void SetSrcPath(string srcPath) { SrcPath = srcPath; }

        public class UploadTaskResult : CosResult { }
    }

    public class COSXMLDownloadTask : COSXMLTask
    {
        public COSXMLDownloadTask(string bucket, string key, string localDir, string localFileName) : base(bucket, key)
        {
            LocalDir = localDir;
            LocalFileName = localFileName;
        }

        public string LocalDir { get; }
        public string LocalFileName { get; }

        public class DownloadTaskResult : CosResult { }
    }

    public class TransferManager
    {
        private readonly CosXmlServer _server;

        public TransferManager(CosXml cosXml, TransferConfig config)
        {
            // Works only with this stub's CosXmlServer and throws on any other client, whereas the
            // library takes any CosXml.
            _server = (CosXmlServer)cosXml;
        }

        public async Task<COSXMLUploadTask.UploadTaskResult> UploadAsync(COSXMLUploadTask task)
        {
            if (!File.Exists(task.SrcPath)) throw new CosClientException("source file not found: " + task.SrcPath);
            var target = _server.ObjectPath(task.Bucket, task.Key, false);
            await CopyAsync(task.SrcPath, target, task.progressCallback);
            return new COSXMLUploadTask.UploadTaskResult { httpCode = 200 };
        }

        public async Task<COSXMLDownloadTask.DownloadTaskResult> DownloadAsync(COSXMLDownloadTask task)
        {
            var source = _server.ObjectPath(task.Bucket, task.Key, true);
            await CopyAsync(source, Path.Combine(task.LocalDir, task.LocalFileName), task.progressCallback);
            return new COSXMLDownloadTask.DownloadTaskResult { httpCode = 200 };
        }

        private static async Task CopyAsync(string from, string to, OnProgressCallback progress)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(to)));
            try
            {
                await using var input = File.OpenRead(from);
                await using var output = File.Create(to);
                var buffer = new byte[81920];
                long done = 0, total = input.Length;
                int read;
                while ((read = await input.ReadAsync(buffer)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, read));
                    done += read;
                    progress?.Invoke(done, total);
                }
            }
            catch (IOException e)
            {
                throw new CosClientException(e.Message, e);
            }
        }
    }
}
