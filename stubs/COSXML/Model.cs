// Stand-in for the COSXML cloud object storage client: requests, results and listing models.
namespace COSXML.Model
{
    public abstract class CosResult
    {
        public int httpCode;
        public bool IsSuccessful() => httpCode >= 200 && httpCode < 300;
        public virtual string GetResultInfo() => $"{GetType().Name} {httpCode}";
    }

    public abstract class ObjectRequest
    {
        protected ObjectRequest(string bucket, string key) { Bucket = bucket; Key = key; }
        public string Bucket { get; }
        public string Key { get; }
    }
}

namespace COSXML.Model.Tag
{
    public class ListAllMyBuckets
    {
        public List<Bucket> buckets;

        public class Bucket
        {
            public string name;
            public string location;
            public string createDate;
        }
    }

    public class ListBucket
    {
        public string name;
        public string marker;
        public string nextMarker;
        public bool isTruncated;
        public List<Contents> contentsList;

        public class Contents
        {
            public string key;
            public long size;
        }
    }
}

namespace COSXML.Model.Service
{
    public class GetServiceRequest { }

    public class GetServiceResult : CosResult
    {
        public Tag.ListAllMyBuckets listAllMyBuckets;
    }
}

namespace COSXML.Model.Bucket
{
    public class PutBucketRequest
    {
        public PutBucketRequest(string bucket) { Bucket = bucket; }
        public string Bucket { get; }
    }

    public class PutBucketResult : CosResult { }

    public class GetBucketRequest
    {
        public GetBucketRequest(string bucket) { Bucket = bucket; }
        public string Bucket { get; }
        public string Marker { get; private set; }
        /// <summary>
        /// Fixed at 1000 in this stub, whereas COSXML's GetBucketRequest lets a caller set it.
        /// </summary>
        public int MaxKeys { get; } = 1000;
        public void SetMarker(string marker) { Marker = marker; }
    }

    public class GetBucketResult : CosResult
    {
        public Tag.ListBucket listBucket;
    }
}

namespace COSXML.Model.Object
{
    public class HeadObjectRequest : ObjectRequest
    {
        public HeadObjectRequest(string bucket, string key) : base(bucket, key) { }
    }

    public class HeadObjectResult : CosResult
    {
        public long size;
        public string lastModified;
    }

    public class DeleteObjectRequest : ObjectRequest
    {
        public DeleteObjectRequest(string bucket, string key) : base(bucket, key) { }
    }

    public class DeleteObjectResult : CosResult { }
}
