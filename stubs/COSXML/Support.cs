// Stand-in for the COSXML cloud object storage client: credentials, callbacks and exceptions.
namespace COSXML.Auth
{
    public abstract class QCloudCredentialProvider { }

    /// <summary>
    /// Fixed key pair; the local store takes any.
    /// </summary>
    public class DefaultQCloudCredentialProvider : QCloudCredentialProvider
    {
        public DefaultQCloudCredentialProvider(string secretId, string secretKey, long keyDurationSecond)
        {
            SecretId = secretId;
            SecretKey = secretKey;
            KeyDurationSecond = keyDurationSecond;
        }

        public string SecretId { get; }
        public string SecretKey { get; }
        public long KeyDurationSecond { get; }
    }
}

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);
}

namespace COSXML.CosException
{
    public class CosClientException : Exception
    {
        public CosClientException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class CosServerException : Exception
    {
        public CosServerException(int statusCode, string message) : base(message) { this.statusCode = statusCode; }
        public int statusCode;
    }
}
