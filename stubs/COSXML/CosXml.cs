// Stand-in for the COSXML cloud object storage client: the same calls, served by a local folder
// (COSXML_LOCAL_ROOT, default <temp>/cos) holding one sub-folder per bucket and one file per object key.
using COSXML.Auth;
using COSXML.CosException;
using COSXML.Model.Bucket;
using COSXML.Model.Object;
using COSXML.Model.Service;
using COSXML.Model.Tag;

namespace COSXML
{
    public class CosXmlConfig
    {
        public string Region { get; private set; }
        public bool IsDebugLog { get; private set; }

        public class Builder
        {
            private readonly CosXmlConfig _config = new CosXmlConfig();
            public Builder SetRegion(string region) { _config.Region = region; return this; }
            public Builder SetDebugLog(bool isDebugLog) { _config.IsDebugLog = isDebugLog; return this; }
            public CosXmlConfig Build() => _config;
        }
    }

    public interface CosXml
    {
        PutBucketResult PutBucket(PutBucketRequest request);
        GetServiceResult GetService(GetServiceRequest request);
        HeadObjectResult HeadObject(HeadObjectRequest request);
        GetBucketResult GetBucket(GetBucketRequest request);
        DeleteObjectResult DeleteObject(DeleteObjectRequest request);
    }

    public class CosXmlServer : CosXml
    {
        private readonly CosXmlConfig _config;
        private readonly string _root;

        /// <summary>
        /// The credential provider is ignored here, whereas COSXML uses it to sign every request.
        /// </summary>
        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider provider)
        {
            _config = config;
            _root = Environment.GetEnvironmentVariable("COSXML_LOCAL_ROOT") is { Length: > 0 } root
                ? root : Path.Combine(Path.GetTempPath(), "cos");
            Directory.CreateDirectory(_root);
        }

        internal string BucketPath(string bucket)
        {
            if (string.IsNullOrEmpty(bucket)) throw new CosClientException("bucket is empty");
            return Path.Combine(_root, bucket);
        }

        internal string ObjectPath(string bucket, string key, bool mustExist)
        {
            if (string.IsNullOrEmpty(key)) throw new CosClientException("key is empty");
            var path = Path.Combine(BucketPath(bucket), key.TrimStart('/'));
            if (mustExist && !File.Exists(path)) throw new CosServerException(404, "NoSuchKey");
            return path;
        }

        private void Log(string message)
        {
            if (_config.IsDebugLog) Console.WriteLine("[COSXML] " + message);
        }

        public PutBucketResult PutBucket(PutBucketRequest request)
        {
            var path = BucketPath(request.Bucket);
            if (Directory.Exists(path)) throw new CosServerException(409, "BucketAlreadyExists");
            Directory.CreateDirectory(path);
            Log("PutBucket " + request.Bucket);
            return new PutBucketResult { httpCode = 200 };
        }

        public GetServiceResult GetService(GetServiceRequest request)
        {
            return new GetServiceResult
            {
                httpCode = 200,
                listAllMyBuckets = new ListAllMyBuckets
                {
                    buckets = Directory.GetDirectories(_root).Select(d => new ListAllMyBuckets.Bucket
                    {
                        name = Path.GetFileName(d),
                        location = _config.Region,
                        createDate = Directory.GetCreationTime(d).ToString("o")
                    }).ToList()
                }
            };
        }

        public HeadObjectResult HeadObject(HeadObjectRequest request)
        {
            var file = new FileInfo(ObjectPath(request.Bucket, request.Key, true));
            return new HeadObjectResult { httpCode = 200, size = file.Length, lastModified = file.LastWriteTime.ToString("o") };
        }

        /// <summary>
        /// COSXML answers a bucket that does not exist with a 404 NoSuchBucket error, whereas this
        /// stub creates the folder and lists nothing.
        /// </summary>
        public GetBucketResult GetBucket(GetBucketRequest request)
        {
            // A bucket is a local folder; a missing one is an empty bucket
            var bucketPath = Directory.CreateDirectory(BucketPath(request.Bucket)).FullName;
            // Keys in ordinal order, one page after the marker
            var keys = Directory.GetFiles(bucketPath, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(bucketPath, f).Replace('\\', '/'))
                .Where(k => request.Marker == null || string.CompareOrdinal(k, request.Marker) > 0)
                .OrderBy(k => k, StringComparer.Ordinal).ToList();
            var page = keys.Take(request.MaxKeys).ToList();
            var truncated = keys.Count > page.Count;
            return new GetBucketResult
            {
                httpCode = 200,
                listBucket = new ListBucket
                {
                    name = request.Bucket,
                    marker = request.Marker,
                    isTruncated = truncated,
                    nextMarker = truncated ? page.Last() : null,
                    contentsList = page.Select(k => new ListBucket.Contents
                    {
                        key = k,
                        size = new FileInfo(Path.Combine(bucketPath, k)).Length
                    }).ToList()
                }
            };
        }

        public DeleteObjectResult DeleteObject(DeleteObjectRequest request)
        {
            File.Delete(ObjectPath(request.Bucket, request.Key, false));
            Log("DeleteObject " + request.Key);
            return new DeleteObjectResult { httpCode = 204 };
        }
    }
}
