// Stand-in for the AWS SDK v1 S3 client calls of CDNAwsS3, handed on to the AWSSDK.S3 package; the service address comes from S3_SERVICE_URL.
extern alias AWSSDK;

using System;
using System.IO;
using System.Net;
using Amazon.S3;
using Amazon.S3.Model;

namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint APSoutheast1 = new RegionEndpoint("ap-southeast-1");

		private RegionEndpoint(string systemName)
		{
			SystemName = systemName;
		}

		public string SystemName { get; private set; }
	}

	public static class AWSClientFactory
	{
		public static AmazonS3 CreateAmazonS3Client(string awsAccessKey, string awsSecretAccessKey, RegionEndpoint region)
		{
			return new AmazonS3Client(awsAccessKey, awsSecretAccessKey, region);
		}
	}
}

namespace Amazon.S3
{
	public interface AmazonS3 : IDisposable
	{
		GetObjectResponse GetObject(GetObjectRequest request);
	}

	// Path-style requests to the address in the setting S3_SERVICE_URL (default: the server stand-in on this machine).
	internal sealed class AmazonS3Client : AmazonS3
	{
		private const string k_serviceUrlSetting = "S3_SERVICE_URL";
		private const string k_defaultServiceUrl = "http://127.0.0.1:8080";

		private readonly AWSSDK::Amazon.S3.AmazonS3Client m_client;

		internal AmazonS3Client(string accessKey, string secretKey, RegionEndpoint region)
		{
			string serviceUrl = Environment.GetEnvironmentVariable(k_serviceUrlSetting);
			AWSSDK::Amazon.S3.AmazonS3Config config = new AWSSDK::Amazon.S3.AmazonS3Config
			{
				ServiceURL = string.IsNullOrEmpty(serviceUrl) ? k_defaultServiceUrl : serviceUrl,
				ForcePathStyle = true,
				AuthenticationRegion = region.SystemName
			};
			m_client = new AWSSDK::Amazon.S3.AmazonS3Client(new Amazon.Runtime.BasicAWSCredentials(accessKey, secretKey), config);
		}

		// A 304 (the ETag still matches) gives an empty body, as S3 v1 did; other errors are thrown.
		public GetObjectResponse GetObject(GetObjectRequest request)
		{
			AWSSDK::Amazon.S3.Model.GetObjectRequest sdkRequest = new AWSSDK::Amazon.S3.Model.GetObjectRequest
			{
				BucketName = request.BucketName,
				Key = request.Key,
				EtagToNotMatch = request.ETagToNotMatch
			};
			try
			{
				AWSSDK::Amazon.S3.Model.GetObjectResponse response = m_client.GetObjectAsync(sdkRequest).GetAwaiter().GetResult();
				return new GetObjectResponse(response.ResponseStream, response);
			}
			catch (AWSSDK::Amazon.S3.AmazonS3Exception e) when (e.StatusCode == HttpStatusCode.NotModified)
			{
				return new GetObjectResponse(new MemoryStream(), null);
			}
		}

		public void Dispose()
		{
			m_client.Dispose();
		}
	}
}
