using UnityEngine;
using System;
using System.Collections.Generic;

public class BundleMgr : Singleton<BundleMgr> {

    /*
        Platform  | DataPath                |StreamingAssetPath
        ==========|=========================|=========================
        Standalone| Data/                   |Data/StreamingAssets/
        Web	      | Player WebsiteURL/Build |Player WebsiteURL/StreamingAssets/
        iOS       | App folder/Data         |App folder/Data/Raw/
        Android   | jar:file://dir!/assets/*|jar:file://dir!/assets/*
    */
    public const string      DIR_ASSET = "__dir__";
    public const string      ROOT_ASSET = "__root__";
    public const string      RESOURCE_DIR = "Resources/";
    public const string		 BUNDLE_EXT = "bytes";
	
    protected Dictionary<string,LoadedAssetBundle> m_loadedResourceBundles = new Dictionary<string, LoadedAssetBundle>();

    public bool TryGetValue(string path, out LoadedAssetBundle bundle) {
		return m_loadedResourceBundles.TryGetValue(path, out bundle);
    }
    
    public LoadedAssetBundle TryGetBundle(string bundlePath) {
		LoadedAssetBundle bundle;

		if (m_loadedResourceBundles.TryGetValue(bundlePath, out bundle)) {
			return bundle;
		}
		
		return null;
    }
    
    public LoadedAssetBundle AddBundle(string bundlePath)
    {
        LoadedAssetBundle  bundle = new LoadedAssetBundle();
        m_loadedResourceBundles.Add(bundlePath, bundle);
        return bundle;
    }
    
    public void FinishLoadResourceBundle(string bundlePath)
    {
        LoadedAssetBundle  bundle = m_loadedResourceBundles[bundlePath];
        if (bundle.Down()) {
            bundle.assetBundle.Unload(false);
            m_loadedResourceBundles.Remove(bundlePath);
        }
    }
    
    public static DLCBundle<JSONData> LoadJSON( string url, int version, string bundlePath ) {
    	DLCBundle<JSONData> dlc = new DLCBundle<JSONData>();
        AsyncMgr.Instance.StartCoroutine(dlc.CoLoadJSON(url, version, bundlePath));
        return dlc;
    }
    
    public static string PlatformResourceRoot {
        get {
            #if UNITY_ANDROID
                return "_android/";
            #endif
            #if UNITY_IPHONE
                return "_ios/";
            #endif
            return "_mock/";
        }
    }
    
    private static string ResourceToPlatformDirectory( string path )
    {
		int index = path.IndexOf(RESOURCE_DIR);
		string basePath = string.Empty;
		if ( index > 0 ) {
			string subPath = System.IO.Path.GetDirectoryName(path.Substring(index+RESOURCE_DIR.Length));
			basePath = subPath+(subPath == string.Empty ? string.Empty : "/");
		} else {
			string dirPath = System.IO.Path.GetDirectoryName(path);
			basePath = dirPath+(dirPath == string.Empty ? string.Empty : "/");
		}
		return PlatformResourceRoot + basePath;
    }
    
    public static string ResourceToPlatformPath( string path ) {
        return ResourceToPlatformDirectory(path) +
               System.IO.Path.GetFileNameWithoutExtension(path);
    }
    
    /** Same as above but doesn't remove teh extension */
    public static string ResourceToPlatformPathExt( string path ) {
    	return ResourceToPlatformDirectory(path) +
               System.IO.Path.GetFileName(path);
    }
    
    public static string ResourceToPersistentPath( string path ) {
    	return Application.persistentDataPath +"/"+ ResourceToPlatformPathExt(path);
    }
    
    /** Convert a path from the bundle system back to it's data path */
    public static string ResourceToPath(string path)
    {
		int index = path.IndexOf(RESOURCE_DIR);
        if ( index > 0 ) {
			path = path.Substring(index+RESOURCE_DIR.Length);
		}
		string dirPath = System.IO.Path.GetDirectoryName(path);
		return dirPath + (dirPath == string.Empty ? string.Empty : "/") 
		+ System.IO.Path.GetFileNameWithoutExtension(path);
    }
}
