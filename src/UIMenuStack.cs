/*
 * Keeps the names of open menus as a stack, with the current menu on top, and turns a name into a
 * menu instance on demand. Each lookup spawns a new object through ObjectCacheManager from
 * UIMenuController's menu list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMenuStack : MonoSingleton<UIMenuStack>
{
    protected List<string> m_menuStack;
    
    protected override void Awake()
    {
        m_menuStack = new List<string>();
    }

    public UIMenuBase PushMenu( string menu_name )
    {
        m_menuStack.Add( menu_name );
        return GetMenu( menu_name );
    }

    public UIMenuBase PopMenu()
    {
        m_menuStack.PopBack();
        return GetMenu( m_menuStack.Last() );
    }

    static private UIMenuBase GetMenu( string menu_name )
    {
        // A name missing from m_menuName gives null, even though PushMenu has already added it to
        // the stack.
        int index = UIMenuController.Instance.m_menuName.IndexOf( menu_name );
        if( index == -1 )
            return null;
			
		return ObjectCacheManager.Spawn<UIMenuBase>(UIMenuController.Instance.m_menuList[index], Vector3.zero, Quaternion.identity);
    }
    
    public UIMenuBase GetTopMenu()
    {
        return GetMenu( m_menuStack.Last() );
    }
    
    public int GetMenuCount()
    {
        return m_menuStack.Count;
    }
    
    public void Clear()
    {
        m_menuStack.Clear();
    }
}
