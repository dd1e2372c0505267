/*
 * Checks the DLC update and the directory-based file lookup against a bucket folder under
 * Game.ServerData, which the server thread started by Game reads. Upload hashes a small bundle
 * with MD5, stores it under that name and returns its directory entry; PutDirectory writes the
 * directory text built from such entries; Update runs the S3 updater and gives it five frames.
 * Each test boots into a fresh data folder first, so any directory or bundle found there
 * afterwards was written during that test.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// The DLC update from S3 (job 43) and documents and bundles opened through the directory (job 44).
public class DlcTests
{
	/// <summary>
	/// Created once per process; downloaded bundles land under a matching _mock folder in the data
	/// path, which the download test checks.
	/// </summary>
	static readonly string k_bucket = Directory.CreateDirectory(Path.Combine(Game.ServerData, "s3", "example-cdn-bucket", "_mock")).FullName;
	/// <summary>
	/// The directory the game ships with, so a bucket directory equal to it means there is nothing
	/// to update.
	/// </summary>
	static readonly string k_shippedDir = File.ReadAllText(Path.Combine(UnityEngine.Resources.RootPath, "_json", "dir.txt"));

	// Puts a bundle of one text asset in the bucket under its MD5 name and gives its directory entry.
	static string Upload(string key, string asset, string text)
	{
		// The asset name and text go in unescaped, so neither may contain a quote: Upload(key,
		// "hat", "a pirate hat") stores {"hat": "a pirate hat"}.
		byte[] bundle = Encoding.UTF8.GetBytes("{\"" + asset + "\": \"" + text + "\"}");
		// The lowercase hex hash is both the file name and the md5 field, so changed content gets
		// a new name and entry.
		string md5 = Convert.ToHexString(MD5.HashData(bundle)).ToLowerInvariant();
		File.WriteAllBytes(Path.Combine(k_bucket, md5 + ".bytes"), bundle);
		// One "key": {path, url, md5} entry; the caller joins entries with commas and wraps them
		// in braces.
		return "\"" + key + "\": {\"path\": \"" + key + "\", \"url\": \"" + md5 + ".bytes\", \"md5\": \"" + md5 + "\"}";
	}

	static void PutDirectory(string text)
	{
		File.WriteAllText(Path.Combine(k_bucket, "dir.txt"), text);
	}

	// DLC/Update in the debug menu.
	static void Update()
	{
		CDNAwsS3.Run();
		Game.Frames(5);
	}

	[Fact]
	public void UnchangedDirectoryEndsTheUpdate()
	{
		PutDirectory(k_shippedDir);
		string data = Game.Boot();
		Game.ToSaveSlots();
		Update();
		Assert.Equal(CDNBase.StatusType.Idle, CDNBase.Current.Status);
		// With nothing to fetch, the directory is not copied into the data folder either.
		Assert.False(File.Exists(Path.Combine(data, "_json", "dir.txt")));
	}

	[Fact]
	public void ChangedAndNewBundlesAreDownloadedOnce()
	{
		PutDirectory("{" + Upload("_bundles/hats.bytes", "hat", "a pirate hat") + ", " + Upload("_bundles/boots.bytes", "boot", "red boots") + "}");
		string data = Game.Boot();
		Game.ToSaveSlots();
		Update();
		string hats = Path.Combine(data, "_mock", "_bundles", "hats.bytes");
		Assert.Contains("a pirate hat", File.ReadAllText(hats));
		Assert.True(File.Exists(Path.Combine(data, "_mock", "_bundles", "boots.bytes")));
		// After a good update the bucket's directory becomes the local one, the baseline the next
		// update compares against.
		Assert.Equal(File.ReadAllText(Path.Combine(k_bucket, "dir.txt")), File.ReadAllText(Path.Combine(data, "_json", "dir.txt")));
		Assert.Equal(CDNBase.StatusType.Idle, CDNBase.Current.Status);

		// The second update finds the local directory equal to the bucket's and stops, so the
		// deleted bundle is not fetched again.
		File.Delete(hats);
		Update();
		Assert.False(File.Exists(hats));
	}

	[Fact]
	public void ServerDownLeavesEverythingAsItWas()
	{
		// Nothing listens on this port, so every request of the update fails to connect.
		int port = Game.FreePort();
		string data = Game.Boot();
		Game.ToSaveSlots();
		Environment.SetEnvironmentVariable("S3_SERVICE_URL", "http://127.0.0.1:" + port);
		// Boot turns rethrowing back on, so only this test lets the failed requests pass without
		// throwing into it.
		EngineLoop.RethrowExceptions = false;
		try
		{
			Update();
		}
		finally
		{
			// Points later tests back at the running server.
			Environment.SetEnvironmentVariable("S3_SERVICE_URL", Game.ServerUrl.TrimEnd('/'));
		}
		Assert.False(File.Exists(Path.Combine(data, "_json", "dir.txt")));
		// A failed update neither saves a directory nor returns the status to Idle.
		Assert.NotEqual(CDNBase.StatusType.Idle, CDNBase.Current.Status);
	}

	[Fact]
	public void DocumentAndBundleOpenThroughTheDirectory()
	{
		Game.Boot();
		Game.ToSaveSlots();
		DLCBundle<JSONData> news = FileSystem.Instance.OpenJSON("_json/news.txt");
		DLCBundle<TextAsset> hat = FileSystem.Instance.Open<TextAsset>("_bundles/hats.bytes", "hat");
		DLCBundle<TextAsset> again = FileSystem.Instance.Open<TextAsset>("_bundles/hats.bytes", "hat");
		Game.Frames(5);
		// A bundle that is nowhere fails each time it is opened, the second time as the first.
		FileSystem.Instance.Open<TextAsset>("_bundles/capes.bytes", "cape");
		Game.Frames(5);
		DLCBundle<TextAsset> cape = FileSystem.Instance.Open<TextAsset>("_bundles/capes.bytes", "cape");
		Game.Frames(5);
		Assert.True(cape.isDone && cape.isFailed);
		Assert.Equal("Ducks ahoy", news.m_object.m_data["headline"]);
		Assert.Equal("a top hat", hat.m_object.text);
		Assert.Equal("a top hat", again.m_object.text);
		// The base bundle is held by BundleMgr under its Assets/Resources path, while the hats
		// bundle opened above is not.
		Assert.NotNull(BundleMgr.Instance.TryGetBundle("Assets/Resources/_bundles/base.bytes"));
		Assert.Null(BundleMgr.Instance.TryGetBundle("Assets/Resources/_bundles/hats.bytes"));
	}
}
