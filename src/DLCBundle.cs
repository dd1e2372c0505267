/*
 * Loads an asset as tracked async work. The source can be a stored bundle from the game's
 * resources or persistent storage, a downloaded bundle, or JSON text. Static Load starts CoLoad on
 * the manager, which loads and registers the bundle, then its parent, puts the requested asset in
 * m_object and releases its hold on the bundle. BundleMgr reference-counts bundles so repeat loads
 * share one in-memory copy. Setting m_isDone, on success or failure, is what lets AsyncMgr call
 * OnFinish and notify listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DLCBundle<T> : AsyncWork where T : UnityEngine.Object
{
	/// <summary>
	/// Holds the loaded result; it stays null until a load succeeds.
	/// </summary>
	public T     		m_object;

	WWW					m_www;
	protected float		m_progress;
	protected bool		m_isDone;

	/// <summary>
	/// While a download is in flight this reports the WWW's progress; once CoWWWHandler clears
	/// m_www it falls back to m_progress.
	/// </summary>
	public override float progress
	{ 
		get
		{ 
			if( m_www != null )
			{
				return m_www.progress; 
			}
			return m_progress;
		} 
	}
	
	public override bool  isDone { get { return m_isDone; } }

    /// <summary>
    /// This class is not a MonoBehaviour, so nested coroutines run on the manager, and yielding the
    /// returned Coroutine makes the caller wait for it to end.
    /// </summary>
    private Coroutine StartCoroutine(IEnumerator coroutine)
    {
        return AsyncMgr.Instance.StartCoroutine(coroutine);
    }

	private IEnumerator CoLoadFromBundle( LoadedAssetBundle bundle, string assetPath )
	{
		// An empty asset path takes the bundle's main asset. Otherwise the asset is looked up by
		// file name without extension, e.g. 'Props/chair.prefab' loads 'chair'. The cast throws if
		// the asset is not a T.
		if( assetPath == string.Empty )
		{
			m_object = (T)bundle.assetBundle.mainAsset;
		}
		else
		{
			string name = System.IO.Path.GetFileNameWithoutExtension( assetPath );
			m_object = (T)bundle.assetBundle.Load( name );
		}
		yield return null;
	}

	private IEnumerator CoLoadParentBundles(string bundlePath)
	{	
		// The parent comes from the directory listing, and empty means there is none. Only the
		// immediate parent is loaded, through the single-argument overload, which does not look up
		// further parents.
		string parentPath = FileSystem.Instance.GetParent(bundlePath);
		if ( parentPath == string.Empty)
		{
			yield break;
		}

		yield return StartCoroutine( CoLoadResourceBundle( parentPath ) );
	}

	private IEnumerator CoWWWHandler( WWW dl, string assetPath )
	{
		m_www = dl;
		yield return dl;
		m_www = null;
		
		if( dl.error != null )
		{
            isFailed = true;
			Debug.LogError( "WWW: "+dl.error );
			yield break;
		}
		
		// The downloaded bundle is wrapped without being registered in BundleMgr, so it is neither
		// shared nor released by count.
		LoadedAssetBundle bundle = new LoadedAssetBundle();
		bundle.assetBundle = dl.assetBundle;

		yield return StartCoroutine( CoLoadFromBundle( bundle, assetPath ) );
	}
    
    protected IEnumerator CoLoadFromWWW( string url, int version, string bundlePath, string assetPath )
	{
		// Only the bundle's file name is appended to the base, e.g. base 'dlc' with
		// '.../_bundles/level1.bytes' gives 'dlc/level1.bytes', joined with the platform
		// separator.
		url = System.IO.Path.Combine(url,System.IO.Path.GetFileName(bundlePath));
		Debug.Log( "Downloading: "+url );

		// The versioned cache is used only outside the editor, and it must be ready before
		// LoadFromCacheOrDownload. A new version number for the same URL fetches a fresh copy.
		if ( Caching.enabled && !Application.isEditor) {
			while (!Caching.ready) {
				yield return null;
			}
			using( WWW dl = WWW.LoadFromCacheOrDownload(url,version) ) 
			{
				yield return StartCoroutine(CoWWWHandler( dl, assetPath ));        
			}
		} else {
			using( WWW dl = new WWW( url ) ) 
			{
				yield return StartCoroutine(CoWWWHandler( dl, assetPath ));        
			}
		}
	}
	
    /**
     * This function will load the bundle with the name `bundlePath` from
     * the players resources directory.
     */
	protected IEnumerator CoLoadResourceBundle( string bundlePath )
	{
		LoadedAssetBundle bundle ;
		bundle = BundleMgr.Instance.TryGetBundle(bundlePath);
		// A registered entry means another load owns or is creating this bundle. This load takes a
		// reference and then waits until that bundle is assigned.
		if (bundle != null) {
			// We already have this bundle load it
			bundle.Up();
			
			while (!bundle.isDone) {
				yield return null;
			}
			
			yield break;
		}
        
        // Otherwise load it in from the resource folder.
        byte[] data = null;
        if( bundlePath.StartsWith(FileSystem.RESOURCES_ROOT) )
        {
            // For example, 'Assets/Resources/_bundles/a.bytes' becomes '_mock/_bundles/a' when
            // neither mobile define is set; the bundle is stored as a TextAsset's bytes.
            string path = BundleMgr.ResourceToPlatformPath( bundlePath );
            Debug.Log( "Loading: "+bundlePath+" as "+path );
            TextAsset asset = Resources.Load( path ) as TextAsset;
            if( asset == null )
            {
            	// A failure marks the work done here so AsyncMgr still calls OnFinish; nothing has
            	// been registered yet.
            	isFailed = true;
				m_isDone = true;
				yield break;
            }
            data = asset.bytes;
        }
        else
        {
            try
            {
                // For example, '_bundles/a.bytes' is read from
                // '<persistentDataPath>/_mock/_bundles/a.bytes' when neither mobile define is set.
                string path = BundleMgr.ResourceToPersistentPath( bundlePath );
                Debug.Log( "Loading: "+bundlePath+" as "+path );
                data = File.ReadAllBytes( path );
            }
            catch( Exception ex )
            {
                // Only a missing file or directory counts as a failed load; any other exception is
                // rethrown and ends the coroutine.
                if( ex is DirectoryNotFoundException || ex is FileNotFoundException )
                {
                	isFailed = true;
					m_isDone = true;
					yield break;
                }
                else
                {
                    throw;
                }
            }
        }
        // The bundle is registered once its data is found, before it is created, so other loads
        // of the same path share it; a failed load leaves no entry behind.
        bundle = BundleMgr.Instance.AddBundle(bundlePath);
		// Creation takes several frames. Loads of the same path that start meanwhile wait on
		// isDone, which turns true only when the bundle is assigned below.
		AssetBundleCreateRequest  request = AssetBundle.CreateFromMemory( data );
		while ( ! request.isDone) {
			yield return null;
		}
		
        bundle.assetBundle = request.assetBundle;
	}
    
    /**
     * This function will track bundles running around inside memory and 
     * guarantee that two bundles pointing to the same native object will
     * only be loaded once.
     */
	protected IEnumerator CoLoadResourceBundle( string bundlePath, string assetPath )
	{    
        yield return StartCoroutine( CoLoadResourceBundle( bundlePath ) );    
        
        // after coroutine is over we should have a bundle value

        if (isFailed) {
            DebugExt.Warning("Unable to load: " + bundlePath);
            yield break;
        }
        
        // This is the same shared entry whether this call created it or joined an existing load.
        LoadedAssetBundle bundle = BundleMgr.Instance.TryGetBundle(bundlePath);
		// Parents load after this bundle but before the asset is read, so dependencies are in
		// memory when Load runs.
		yield return StartCoroutine( CoLoadParentBundles( bundlePath ) );
		yield return StartCoroutine( CoLoadFromBundle( bundle, assetPath ) );
        // Releases the reference taken by Up, or the initial count of one. The last release calls
        // Unload(false), which keeps assets already loaded such as m_object, and removes the
        // entry.
        BundleMgr.Instance.FinishLoadResourceBundle(bundlePath);
        
        Debug.Log( "Finished: "+bundlePath );
	}
	
	public static DLCBundle<T> Load( string url, int version, string bundlePath, string assetPath )
	{
        DLCBundle<T> dlcBundle = new DLCBundle<T>();
        AsyncMgr.Instance.StartCoroutine(dlcBundle.CoLoad(url, version, bundlePath, assetPath));
        return dlcBundle;
    }
    
    protected IEnumerator CoLoad( string url, int version, string bundlePath, string assetPath )
	{            
        yield return StartCoroutine( CoLoadResourceBundle( bundlePath, assetPath ));
        // Set on success and failure alike; this is what lets AsyncMgr.Update fire OnFinish.
        m_isDone = true;
        yield return null;
	}
	
	public IEnumerator LoadLevelAdditive(string url, int version, string bundlePath, string assetPath)
	{
		yield return CoLoadFromWWW( url,version,bundlePath,assetPath );
		m_isDone = true;
        yield return null;
	}
	
    protected static string MD5Hash(string data)
    {
    	MD5 md5 = MD5.Create();
    	byte[] dataBytes = UTF8Encoding.UTF8.GetBytes(data);
    	byte[] hashBytes = md5.ComputeHash(dataBytes);
    	// Produces 32 lowercase hex digits: BitConverter gives pairs like 'A1-B2', which become
    	// 'a1b2' once dashes are removed and the text is lowercased.
    	return BitConverter.ToString(hashBytes).Replace("-",string.Empty).ToLower();
    }
    
    /// @NOTE We ignore the url at the moment
    public IEnumerator CoLoadJSON( string url, int version, string bundlePath )
    {
		string data = null;
		// Resource paths drop the "Resources/" prefix and the extension before Resources.Load;
		// other paths are read as files, a relative one under the persistent data path.
		if ( bundlePath.StartsWith( FileSystem.RESOURCES_ROOT ) ) 
		{
			string path = BundleMgr.ResourceToPath(bundlePath);
			TextAsset asset = Resources.Load(path) as TextAsset;
			if( asset == null )
			{
				isFailed = true;
				m_isDone = true;
				yield break;
			}
            data = asset.text;
		}
        else
        {
            try
            {
                using (StreamReader sr = new StreamReader(Path.Combine(Application.persistentDataPath, bundlePath)))
                {
                    data = sr.ReadToEnd();
                }
            }
            catch( Exception ex )
            {
                if( ex is DirectoryNotFoundException || ex is FileNotFoundException )
                {
                	isFailed = true;
					m_isDone = true;
					yield break;
                }
                else
                {
                    throw;
                }
            }
        }
        // The as cast leaves the data null when the top level does not decode to a Hashtable.
        Hashtable jsonData = (MiniJSON.jsonDecode(data) as Hashtable);
        JSONData json = JSONData.CreateInstance<JSONData>();
        json.m_data = jsonData;
        // The hash covers the raw text, so any change, even to whitespace, changes it.
        json.m_md5 = MD5Hash(data);
		// The cast goes through object because T is generic, and it throws unless T accepts a
		// JSONData.
		m_object = (T)(object)json;
		m_isDone = true;
		yield return null;
    }
}
