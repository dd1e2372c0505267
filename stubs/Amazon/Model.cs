// Stand-in for the AWS SDK v1 S3 GetObject request (fluent setters) and response (body stream).
using System;
using System.IO;

namespace Amazon.S3.Model
{
	public class GetObjectRequest
	{
		/// <summary>
		/// Unlike the SDK, whose request properties also have public setters, these are set only
		/// through the With methods.
		/// </summary>
		public string BucketName { get; private set; }
		public string Key { get; private set; }
		public string ETagToNotMatch { get; private set; }

		public GetObjectRequest WithBucketName(string bucketName)
		{
			BucketName = bucketName;
			return this;
		}

		public GetObjectRequest WithKey(string key)
		{
			Key = key;
			return this;
		}

		public GetObjectRequest WithETagToNotMatch(string eTag)
		{
			ETagToNotMatch = eTag;
			return this;
		}
	}

	public class GetObjectResponse : IDisposable
	{
		private readonly IDisposable m_owner;

		internal GetObjectResponse(Stream responseStream, IDisposable owner)
		{
			ResponseStream = responseStream;
			m_owner = owner;
		}

		public Stream ResponseStream { get; private set; }

		public void Dispose()
		{
			ResponseStream.Dispose();
			if (m_owner != null)
				m_owner.Dispose();
		}
	}
}
