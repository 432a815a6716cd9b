using System;
using System.IO;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Calnetro.Core.Configuration;
using Calnetro.Core.Core;

namespace MelneTix.Core.FilePicker
{
    /// <summary>
    /// Uploads a file to an S3 bucket (path style, so any S3-compatible ServiceURL works) and
    /// returns the object's URL, {ServiceURL}/{BucketName}/{key}. The four settings come from the
    /// &lt;objects&gt; section of the configuration file.
    /// </summary>
    public class AWSS3Helper : IAWSS3Helper
    {
        public string BucketName { get; set; }
        public string ServiceURL { get; set; }
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }

        public AWSS3Helper()
        {
            Resolver.CurrentResolver.Resolve<IConfigurator>().Configure(this);
        }

        public Task<string> UploadFileAsync(string filePath, String key, String extension)
        {
            return PutAsync(new PutObjectRequest { FilePath = filePath }, key, extension);
        }

        public Task<string> UploadFileAsync(byte[] bytes, String key, String extension)
        {
            return PutAsync(new PutObjectRequest { InputStream = new MemoryStream(bytes) }, key, extension);
        }

        private async Task<string> PutAsync(PutObjectRequest request, string key, string extension)
        {
            var config = new AmazonS3Config { ServiceURL = ServiceURL, ForcePathStyle = true };
            using (var client = new AmazonS3Client(new BasicAWSCredentials(AccessKey, SecretKey), config))
            {
                request.BucketName = BucketName;
                request.Key = key;
                request.ContentType = AmazonS3Util.MimeTypeFromExtension(extension);
                // The body goes as one plain PUT rather than in signed aws-chunked pieces.
                request.UseChunkEncoding = false;
                await client.PutObjectAsync(request);
            }
            return ServiceURL.TrimEnd('/') + "/" + BucketName + "/" + key;
        }
    }
}
