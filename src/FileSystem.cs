/*
 * Resolves logical file paths through a directory listing loaded from JSON, which maps keys to
 * stored paths, parents and MD5 hashes. LoadText must finish its first load before the lookup
 * methods run, because m_doc is set only in its completion listener. The lookups map a bundle path
 * to its relative key, resolve the stored path and start the load. The MD5 property reports the
 * persistent listing's hash when that file loads, otherwise the bundled one's.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

public class FileSystem : Singleton<FileSystem>
{
    public const    string        RESOURCES_ROOT = "Assets/Resources/";
    public const    string        DIR_FILE = "dir.txt";
    public const    string        DIR_PATH = "_json/"+DIR_FILE;
    public const    string        BUNDLE_SUBDIR = "_bundles/";

	protected JSONDocument<string,JSONFileSystemSubDocument>   m_doc;
    
    /// <summary>
    /// Empty until LoadText's first load finishes.
    /// </summary>
    private string m_md5 = string.Empty;

    public string MD5 {
        get {
            return m_md5;
        }
    }
    
    public static string PersistentDirFile {
        get {
            return UnityEngine.Application.persistentDataPath + "/"+DIR_PATH;
        }
    }
    
    public void LoadText()
    {
		// Listeners run from AsyncMgr.Update once the load is done, so m_doc is set a frame or
		// more later.
		DLCBundle<JSONData> dlc = BundleMgr.LoadJSON(string.Empty,0,RESOURCES_ROOT+DIR_PATH );
        dlc.m_onFinishListeners += (AsyncWork awork) => {
            JSONData src = (awork as DLCBundle<JSONData>).m_object;
			m_doc = src.Extract<JSONDocument<string,JSONFileSystemSubDocument>>();

            m_md5 = src.m_md5;
            // Only the MD5 is taken from the persistent listing, and only when it loaded; m_doc
            // stays the resource copy. Localization is initialized after this second load either
            // way.
            DLCBundle<JSONData> dlc2 = BundleMgr.LoadJSON(string.Empty,0,PersistentDirFile);
            dlc2.m_onFinishListeners += (AsyncWork awork2) => {
                if (!awork2.isFailed) {
                    m_md5 = ( awork2 as DLCBundle<JSONData> ).m_object.m_md5;
                }
				L8N.Instance.Init();
            };
            
            
        };
    }
    
    public static string GetRelativePath(string bundlePath) {
    	string relativePath = bundlePath;
    	// Keys start at the bundle subdirectory, e.g. 'Assets/Resources/_bundles/a.bytes' becomes
    	// '_bundles/a.bytes'. A path without it, or starting with it, is returned unchanged.
    	int patternIndex = bundlePath.IndexOf(BUNDLE_SUBDIR);
        if (patternIndex > 0) {
            relativePath = bundlePath.Substring(patternIndex);
        }
        return relativePath;
    }
    
    public string GetParent(string bundlePath) {
        string relativePath = GetRelativePath(bundlePath);
        JSONFileSystemSubDocument outVal;
    	// Returns the parent's stored path when the parent key is listed, the raw parent key when
    	// it is not, and empty when the bundle itself is unlisted.
    	if ( m_doc.m_data.TryGetValue(relativePath, out outVal) ) {
    		string parentPath = outVal.m_parent;
    		if ( m_doc.m_data.TryGetValue(parentPath, out outVal) ) {
    			return outVal.m_path;
    		}
    		return parentPath;
    	}
    	return string.Empty;
    }
    
    public DLCBundle<T> Open<T>( string bundlePath, string assetPath="" ) where T : UnityEngine.Object
    {
    	string relativePath = GetRelativePath(bundlePath);
    	JSONFileSystemSubDocument outSub;
    	// Unlisted paths are loaded as given.
    	if( m_doc.m_data.TryGetValue(relativePath, out outSub ) ) {
    		bundlePath = outSub.m_path;
    	}
    	return DLCBundle<T>.Load(string.Empty,0,bundlePath, assetPath);
    }
    
    public DLCBundle<JSONData> OpenJSON( string bundlePath ) {
    	if ( Path.GetExtension(bundlePath) != ".txt" ) {
    		DebugExt.Warning("JSON files must have .txt extension: "+bundlePath);
    		return null;
    	}
    	JSONFileSystemSubDocument outSub;
    	// This is looked up by the path as passed, without GetRelativePath.
    	if( m_doc.m_data.TryGetValue(bundlePath, out outSub ) ) {
    		return BundleMgr.LoadJSON(string.Empty,0,outSub.m_path);
    	}
        return BundleMgr.LoadJSON(string.Empty, 0, bundlePath);
    }
    
    public string[] FindFiles( string pattern )
    {
        string[] files = new string[0];
        // IsMatch finds a match anywhere in a key unless the pattern is anchored; results follow
        // the dictionary's key order.
        Regex r = new Regex(pattern);
        foreach( string key in m_doc.m_data.Keys ) {
            if( r.IsMatch( key ) ) {
                ArrayExt.PushBack(ref files, key);
            }
        }
        return files;
    }
    
    public bool IsNewOrDifferent(string key, JSONFileSystemSubDocument subdoc) {
        JSONFileSystemSubDocument outSub;
        if( m_doc.m_data.TryGetValue(key, out outSub ) ) {
            // A key absent from the listing counts as new; a listed key is compared by its MD5
            // string.
            return outSub.m_md5 != subdoc.m_md5;
        }
        return true;
    }
}
