// Stands in for Amazon Cognito Identity (AWSSDK.CognitoIdentity, not served): an identity id kept on the device
// (as the Unity edition caches it in PlayerPrefs) and moto's test credentials.
using System;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        static readonly Credentials TestCredentials = new Credentials { AccessKeyId = "test", SecretKey = "test" };
        readonly string cacheKey;
        readonly RegionEndpoint region;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            cacheKey = "CognitoIdentity:" + identityPoolId;
            this.region = region;
        }

        public string GetIdentityId()
        {
            // The id is the region's system name, a colon and a new GUID, made on the device
            // rather than got from the Cognito service as the real class does.
            string id = PlayerPrefs.GetString(cacheKey, string.Empty);
            if (id == string.Empty)
            {
                id = region.SystemName + ":" + Guid.NewGuid();
                PlayerPrefs.SetString(cacheKey, id);
            }
            return id;
        }

        public void ClearIdentityCache() => PlayerPrefs.DeleteKey(cacheKey);

        public override ImmutableCredentials GetCredentials() => new ImmutableCredentials(TestCredentials.AccessKeyId, TestCredentials.SecretKey, TestCredentials.SessionToken);
    }
}

namespace Amazon.CognitoIdentity.Model
{
    public class Credentials
    {
        public string AccessKeyId { get; set; }
        public string SecretKey { get; set; }
        public string SessionToken { get; set; }
    }
}
