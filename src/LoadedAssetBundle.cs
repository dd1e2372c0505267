/*
 * Reference-counted handle to a loaded asset bundle. The count starts at one for its creator, Down
 * reports when it drops to zero, and isDone turns true once a non-null bundle is set.
 */
using UnityEngine;

public class LoadedAssetBundle {
	protected AssetBundle m_bundle;
	protected bool        m_isDone;
    
    // @NOTE, reference counting because bundles can be 
    // referenced more than once.
    protected int         m_pendingRequests = 1;

    public bool isDone { get { return m_isDone; } }

    public AssetBundle assetBundle { 
    	get { 
    		return m_bundle; 
    	} 
    	set { 
   			m_bundle = value; 
    		if (m_bundle != null) {
    			m_isDone = true;
			}
    	}
    }
    
    public void Up()
    {
        ++m_pendingRequests;
    }
    
    public bool Down()
    {
        --m_pendingRequests;
        return m_pendingRequests <= 0;
    }
}
