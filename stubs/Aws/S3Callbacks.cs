// Stands in for the AWS SDK for Unity's S3 callback API, over the 4.x SDK's Task methods.
using System;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
    public static class AmazonS3ClientCallbacks
    {
        public static void GetObjectAsync(this AmazonS3Client client, string bucketName, string key, Action<AmazonServiceResult<GetObjectRequest, GetObjectResponse>> callback)
            => UnityMainThread.Hand(new GetObjectRequest { BucketName = bucketName, Key = key }, r => client.GetObjectAsync(r), callback);
    }
}
