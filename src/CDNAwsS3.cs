using UnityEngine;
using System.IO;

using System.Collections;
using System.Collections.Generic;

using Amazon;
using Amazon.S3;
using Amazon.S3.Model;

/// <summary>
/// Downloads changed bundles from one S3 bucket into the persistent data path; the URLs it builds
/// point at the bucket's virtual host name.
/// </summary>
public class CDNAwsS3 : CDNBase
{
	// This is specific to my account
	private const string	REGION_ENDPOINT = "s3-ap-southeast-1";		// e.g. s3-us-west-1
	
	private const string	URL_BASE = "amazonaws.com";
	private const string	BUCKET = "example-cdn-bucket";					// The name of your bucket
	
	private const string	REGION_HOST = REGION_ENDPOINT + "." + URL_BASE;	// e.g. s3-us-west-1.amazonaws.com
	private const string	VIRT_HOST = BUCKET + ".s3." + URL_BASE;
	
    private const string ACCESS_KEY_ID = "YOUR_ACCESS_KEY_ID";
    private const string SECRET_ACCESS_KEY = "YOUR_SECRET_ACCESS_KEY";

	static System.Net.Security.RemoteCertificateValidationCallback cm = null;


	public CDNAwsS3()
	{
		// This replaces the process-wide certificate callback, so every HTTPS request in the app
		// accepts only certificates with no SSL policy errors.
		System.Net.ServicePointManager.ServerCertificateValidationCallback = (object sender,
			System.Security.Cryptography.X509Certificates.X509Certificate cert,
			System.Security.Cryptography.X509Certificates.X509Chain chain,
			System.Net.Security.SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
	}
	
	public static void CopyStream(Stream input, Stream output)
	{			// See http://stackoverflow.com/questions/221925/creating-a-byte-array-from-a-stream
		// A 32 KB buffer; Read returning 0 marks end of stream, so a short read in the middle only
		// writes fewer bytes.
		byte[] buffer = new byte[32768];
		int read;
		while ( 0 < (read = input.Read(buffer, 0, buffer.Length)) )
			output.Write(buffer, 0, read);
	}


	protected static GetObjectRequest S3GetRequest(string bucket, string key)
	{
		return new GetObjectRequest().WithBucketName(bucket).WithKey(key);
	}

	protected static string S3Get(AmazonS3 client, GetObjectRequest req)
	{
		// The response is disposed after the whole body is read into one string, so this suits
		// small text objects only.
		using( GetObjectResponse response = client.GetObject(req) )
		using( StreamReader reader = new StreamReader( response.ResponseStream ) )
		{
			return reader.ReadToEnd();
		}
	}

	protected static void S3GetDump(AmazonS3 client, GetObjectRequest req, string path)
	{
		// File.Create truncates any existing file, so a failed download can leave a partial bundle
		// at the path.
		using( GetObjectResponse response = client.GetObject(req) )			// http://stackoverflow.com/questions/9766387/amazon-s3-putobjectrequest-and-reading-the-file-to-redirect-it
		using( FileStream localObj = File.Create(path) )					// http://stackoverflow.com/questions/4348435/read-from-amazon-s3-and-dump-a-file-on-the-hard-drive-to-path-foo-using-c-sharp
		{
			CopyStream(response.ResponseStream, localObj);
		}
	}

	
	public override string CreateAssetURL(string bundlePath, JSONFileSystemSubDocument doc)
	{
		string filename = JSONFileSystemSubDocument.GetHashedFilename(bundlePath, doc);
		
		// An empty hashed name means no bundle is known for this path; callers get an empty URL
		// rather than a bare host.
		if( filename == string.Empty )		return string.Empty;		// this usually happens when *.bundles are missing from Bundles/ Catalog/ -- which happens during development all the time!
		
		return VIRT_HOST + "/" + filename;
	}

	[DebugMenuItem("DLC/Update")]
	public static void Run()
	{
		// The update runs as a coroutine and yields between steps, so Status changes over several
		// frames.
		MonoSingleton<AsyncMgr>.Instance.StartCoroutine( CDNBase.Current.CoUpdate() );		// this could possibly run over several frames!!!
	}
	
	public override IEnumerator CoUpdate()
	{
		m_status = StatusType.CheckingForUpdates;
        {
		using(var client = AWSClientFactory.CreateAmazonS3Client(
						ACCESS_KEY_ID,
						SECRET_ACCESS_KEY,
						RegionEndpoint.APSoutheast1))
		{
			string s3Obj = string.Empty;

			{
				GetObjectRequest req = S3GetRequest(BUCKET, BundleMgr.ResourceToPlatformPathExt(FileSystem.DIR_FILE));
					 // With a matching ETag S3 replies with no body, which this code treats as
					 // "nothing new" below.
					 req.WithETagToNotMatch(FileSystem.Instance.MD5);			// so we don't re-download this file every time @see Docs/S3GettingObjectUsingAmazonSDK.pdf for details

				s3Obj = S3Get(client, req);
			}
			
			yield return null;

			if( s3Obj == string.Empty )		{ m_status = StatusType.Idle; yield break; }

			
			Hashtable jsonHT = MiniJSON.jsonDecode( s3Obj ) as Hashtable;
			
				JSONData jsonData = ScriptableObject.CreateInstance<JSONData>();	// would we rather create this as a pure CS object?
					jsonData.m_data = jsonHT;
			
			JSONDocument<string, JSONFileSystemSubDocument> doc = jsonData.Extract<JSONDocument<string, JSONFileSystemSubDocument>>();

					// The new catalogue is written before any bundle is fetched, so a failed
					// download leaves a catalogue newer than the files.
					// Kept as sent, so that its MD5 is the object's ETag at the next update.
					Directory.CreateDirectory( Path.GetDirectoryName(FileSystem.PersistentDirFile) );
					File.WriteAllText( FileSystem.PersistentDirFile, s3Obj );

			yield return null;

			m_status = StatusType.DownloadingUpdates;

Dictionary<string, JSONFileSystemSubDocument>	updates = new Dictionary<string, JSONFileSystemSubDocument>();
			
			// Only entries that FileSystem reports as new or changed, and that have a URL, are
			// queued for download.
			foreach(KeyValuePair<string, JSONFileSystemSubDocument> cdn in doc.m_data)
			if( FileSystem.Instance.IsNewOrDifferent(cdn.Key, cdn.Value) )
			{
				if( cdn.Value.m_url != string.Empty )		// Project Settings > Quality > x : Asset Bundle Compression sometimes generates a useless Android-1223236788.blah!!
				{	Debug.Log("NEW " + cdn.Key + " = " + cdn.Value.Stringify(0, "\t"));

					updates.Add(cdn.Key, cdn.Value);
				}
			}

			m_status = StatusType.DownloadingUpdates;

foreach(KeyValuePair<string, JSONFileSystemSubDocument> kv in updates)
{
	// The S3 key is the file name of the entry's URL under the platform folder, not the entry key
	// itself.
	string awsS3ObjPath = BundleMgr.ResourceToPlatformPathExt( Path.GetFileName(kv.Value.m_url) );		// FileSystem::SaveToCDN needs to consider "Resources/$PLATFORM"
	string localObjPath = BundleMgr.ResourceToPersistentPath( kv.Key );		// BundleMgr.ResourceToPlatformPathExt.CopyToAndroidResources
	
	// The parent directory must exist before File.Create, or it throws.
	Directory.CreateDirectory( Path.GetDirectoryName(localObjPath) );
	
				GetObjectRequest req = S3GetRequest(BUCKET, awsS3ObjPath);
	
	S3GetDump(client, req, localObjPath);
}
		}}
		
		FileSystem.Instance.LoadText();		// the next update compares against this directory's MD5
		m_status = StatusType.Idle;
	}
}
