/*
 * Asset holding a bundle's directory entries and its type, combinable as bit flags.
 */
using UnityEngine;
using System;

public class BundleMetadata : ScriptableObject {
    public string[] m_directory;

    [Flags]
    public enum BundleTypeFlags {
        Default = 0,
        Scene	= 1 << 0,
        StreamedScene	= 1 << 1,
    }
    
    public BundleTypeFlags m_typeFlags;
}
