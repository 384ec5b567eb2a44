/*
 * Wraps a Tencent Cloud COS client for one bucket and region taken from the app configuration. The
 * constructor builds a single CosXml client that every method reuses. Object operations target
 * default_bucket, and GetAbsoluteUrl builds public URLs from the same bucket and region fields.
 * Bucket listing, metadata, paging and deletion are synchronous calls. Uploads and downloads go
 * through a TransferManager created per call and can report percentage progress.
 */
using System;
using System.Threading.Tasks;
using COSXML.Auth;
using COSXML;
using COSXML.Transfer;
using COSXML.Model.Service;
using COSXML.Model.Tag;
using COSXML.Model.Bucket;
using COSXML.Model.Object;
using COSXML.CosException;
using COSXML.Callback;
using System.Collections.Generic;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    public class CosAccessor
    {
        private string region = "ap-nanjing";
        private string default_bucket = "BUCKET_NAME-APPID_PLACEHOLDER";
        private readonly CosXmlConfig config;
        private readonly QCloudCredentialProvider provider;
        private readonly CosXml cosXml;
        /// <summary>
        /// Credentials and bucket come from conf.CosOptions. When that Region is null, the client
        /// and the region field, which is used in GetAbsoluteUrl, both keep "ap-nanjing".
        /// </summary>
        public CosAccessor(EbsConfig conf)
        {
            config = new CosXmlConfig.Builder()
                .SetRegion(conf.CosOptions.Region ?? region)
                .SetDebugLog(true)
                .Build();
            string secretId = conf.CosOptions.SecretId;
            string secretKey = conf.CosOptions.SecretKey;
            region = conf.CosOptions.Region ?? region;
            default_bucket = conf.CosOptions.PutBucket;
            // Key duration passed to the credential provider, which signs requests with SecretId
            // and SecretKey.
            long duration = 600;
            provider = new DefaultQCloudCredentialProvider(secretId, secretKey, duration);
            cosXml = new CosXmlServer(config, provider);
        }
        /// <summary>
        /// 通过COS Key获取可访问的完整URL
        /// </summary>
        /// <param name="cosKey"></param>
        /// <returns></returns>
        public string GetAbsoluteUrl(string cosKey)
        {
            // Uses https with a host that joins the bucket, "cos", the region and the service
            // domain with dots, and makes the key the path. A null or empty key returns null
            // rather than the bucket root.
            if (!string.IsNullOrEmpty(cosKey))
            {
                return $"https://{default_bucket}.cos.{region}.myqcloud.com/{cosKey}";
            }
            return null;
        }

        /// <summary>
        /// 创建bucket
        /// </summary>
        /// <param name="name"></param>
        /// <param name="appId"></param>
        public void CreateBucket(string name, string appId)
        {
            // The SDK bucket name is the name and appId joined by a hyphen, so "logs" and "100"
            // give "logs-100". The result info is only written to the console.
            PutBucketRequest request = new PutBucketRequest(name + "-" + appId);
            //执行请求
            PutBucketResult result = cosXml.PutBucket(request);
            //请求成功
            Console.WriteLine(result.GetResultInfo());
        }

        /// <summary>
        /// 获取所有bucket
        /// </summary>
        /// <returns></returns>
        public IEnumerable<COSXML.Model.Tag.ListAllMyBuckets.Bucket> GetBuckets()
        {
            GetServiceRequest request = new GetServiceRequest();
            GetServiceResult result = cosXml.GetService(request);
            // Returns the SDK's bucket list as is; exceptions from the request are not caught
            // here.
            return result.listAllMyBuckets.buckets;
        }

        /// <summary>
        /// 获取指定对象元数据
        /// </summary>
        /// <param name="cosPath">要查询的对象完整路径 如temp/test/test.png</param>
        /// <returns></returns>
        public HeadObjectResult HeadObject(string cosPath)
        {
            // COS client-side and server-side exceptions are swallowed and returned as null, so
            // null covers both a missing object and a failed request.
            try
            {
                HeadObjectRequest request = new HeadObjectRequest(default_bucket, cosPath);
                return cosXml.HeadObject(request); ;
            }
            catch (CosClientException clientEx)
            {
            }
            catch (CosServerException serverEx)
            {
            }
            return null;
        }

        /// <summary>
        /// 获取存储桶内所有对象
        /// </summary>
        /// <param name="nextMarker">开始位置，获取分页</param>
        /// <returns>返回对象列表,下一个位置</returns>
        public ListBucket GetObjects(string nextMarker = null)
        {
            GetBucketRequest request = new GetBucketRequest(default_bucket);
            // A null marker lists from the start; passing the previous page's next marker
            // continues from there.
            if (nextMarker != null)
            {
                request.SetMarker(nextMarker);
            }
            GetBucketResult result = cosXml.GetBucket(request);
            return result.listBucket;
        }

        /// <summary>
        /// 删除指定对象
        /// </summary>
        /// <param name="cosPath">要删除的对象完整路径</param>
        /// <returns>删除成功返回True</returns>
        public bool DeleteObject(string cosPath)
        {
            DeleteObjectRequest request = new DeleteObjectRequest(default_bucket, cosPath);
            //执行请求
            DeleteObjectResult result = cosXml.DeleteObject(request);
            // Exceptions from DeleteObject propagate; otherwise the result's IsSuccessful decides
            // the return value.
            return result.IsSuccessful();
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="srcPath">要上传的文件完整路径</param>
        /// <param name="cosPath">上传到cos的路径，包括文件名和扩展名</param>
        /// <returns></returns>
        public async Task<bool> UploadObjectAsync(string srcPath, string cosPath, IProgress<double> progress = null)
        {
            TransferConfig transferConfig =new TransferConfig();
            TransferManager transferManager = new TransferManager(cosXml, transferConfig);
            bool isok = false;
            COSXMLUploadTask uploadTask = new COSXMLUploadTask(default_bucket, cosPath);
            if (progress != null)
            {
                // Progress is reported as a percentage, so 512 of 2048 bytes gives 25.0.
                uploadTask.progressCallback = (long completed, long total) =>
                {
                    progress.Report((completed * 100.0) / total);
                };
            }
            uploadTask.SetSrcPath(srcPath);

            // Only COS client and server exceptions become false; other exceptions propagate.
            // After ConfigureAwait(false), the rest of the method may run off the caller's thread.
            try
            {
                COSXMLUploadTask.UploadTaskResult result =
                    await transferManager.UploadAsync(uploadTask).ConfigureAwait(false);
                result.GetResultInfo();
                isok = true;
            }
            catch (CosClientException clientEx)
            {
            }
            catch (CosServerException serverEx)
            {
            }
            return isok;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="cosPath">从cos下载文件的完整路径</param>
        /// <param name="localDir">下载到本地路径</param>
        /// <param name="localFileName">保存的名称</param>
        /// <returns></returns>
        public async Task DownloadObjectAsync(string cosPath, string localDir, string localFileName, IProgress<double> progress = null)
        {
            // Unlike the upload, this catches no exceptions, so a failed download faults the
            // returned task. Progress uses the same percentage formula.
            TransferConfig transferConfig = new TransferConfig();
            TransferManager transferManager = new TransferManager(cosXml, transferConfig);
            COSXMLDownloadTask downloadTask = new COSXMLDownloadTask(default_bucket, cosPath, localDir,localFileName);
            if (progress != null)
            {
                downloadTask.progressCallback = (long completed, long total) =>
                {
                    progress.Report((completed * 100.0) / total);
                };
            }
            COSXMLDownloadTask.DownloadTaskResult downloadResult = await transferManager.DownloadAsync(downloadTask).ConfigureAwait(false);
            Console.WriteLine(downloadResult.GetResultInfo());
        }
    }
}
