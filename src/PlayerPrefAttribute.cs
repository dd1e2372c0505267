/*
 * Marks fields to be persisted in Unity's PlayerPrefs and copies them in and out by reflection.
 * PrefAttribute holds the key naming and the generic reflection passes, which hand the fields they
 * find to a delegate; PlayerPrefAttribute supplies a delegate that reads bool, string, float and
 * int fields from PlayerPrefs, plus its own SavePrefs that writes them back. Keys default to the
 * declaring type and field name unless the attribute is given a name.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// An extension of representing a EditorPref
/// </summary>
public abstract class PrefAttribute : Attribute
{
    #region Protected methods and variables

    /// <summary>
    /// Covers public and non-public, instance and static fields, so instance passes also reach
    /// static fields.
    /// </summary>
    protected static BindingFlags m_reflectBindFlags = BindingFlags.Public | BindingFlags.NonPublic |
                                                       BindingFlags.Instance | BindingFlags.Static;

    protected static BindingFlags m_reflectStaticBindFlags = BindingFlags.Public | BindingFlags.NonPublic |
                                                             BindingFlags.Static;

    /// <summary>
    /// Receives the instance (null for statics), the type and its fields, and decides itself which
    /// fields carry its attribute.
    /// </summary>
    public delegate void LoadPrefFunc(object instance, Type type, FieldInfo[] infos);

    public delegate void SavePrefFunc(object instance, Type type);

    public string GetPrefName(FieldInfo info)
    {
        // With no Name, a field score declared in Player gives the key "Player.score"; the type
        // part is the full type name, namespace included.
        return string.IsNullOrEmpty(Name)
            ? info.DeclaringType + "."
              + info.Name
            : Name;
    }

    protected static void LoadStaticPrefs(
        Type attrType, LoadPrefFunc loadPref,
        Type typeWithStatics = null)
    {
        // Without a given type, every type in the attribute's assembly is scanned, and loadPref
        // runs once for each type with at least one attributed static field, receiving all its
        // static fields; the break prevents a second call for the same type.
        if (typeWithStatics == null)
        {
            Type[] assemblyTypes = attrType.Assembly.GetTypes();
            foreach (Type type in assemblyTypes)
            {
                FieldInfo[] infos = type.GetFields(m_reflectStaticBindFlags);

                foreach (FieldInfo info in infos)
                {
                    var customAttributes =
                        info.GetCustomAttributes(attrType, false);
                    if ((customAttributes == null) ||
                        (customAttributes.Length == 0)) continue;

                    loadPref(null, type, infos);
                    break;
                }
            }
        }
        else
        {
            // With a given type no attribute check is made here; the delegate gets all its static
            // fields.
            FieldInfo[] infos = typeWithStatics.GetFields(m_reflectStaticBindFlags);
            loadPref(null, typeWithStatics, infos);
        }
    }

    protected static void LoadPrefs(object instance, Type type, LoadPrefFunc loadPref)
    {
        FieldInfo[] infos = type.GetFields(m_reflectBindFlags);
        loadPref(instance, type, infos);
    }

    public static void SavePrefs(Type type, SavePrefFunc savePref)
    {
        // Passes a null instance, so the delegate can only handle static fields.
        savePref(null, type);
    }

    public static void SavePrefs(object instance, SavePrefFunc savePref)
    {
        savePref(instance, instance.GetType());
    }

    #endregion

    #region Public methods and variables

    public string Name { get; set; }

    #endregion
}

/// <summary>
/// An extension of UnityEngine.PlayerPrefs
/// </summary>
public class PlayerPrefAttribute : PrefAttribute
{
    public PlayerPrefAttribute()
    {
        // An empty name makes GetPrefName fall back to the type-and-field key.
        Name = string.Empty;
    }

    public PlayerPrefAttribute(string name)
    {
        Name = name;
    }

    public static void LoadPrefs(object instance)
    {
        // Passes the private overload below as the LoadPrefFunc delegate.
        LoadPrefs(instance, instance.GetType(), LoadPrefs);
    }

    private static void LoadPrefs(object instance, Type type, FieldInfo[] infos)
    {
        foreach (FieldInfo info in infos)
        {
            // Gets every attribute on the field; those that are not PlayerPrefAttribute are
            // skipped below.
            Attribute[] attributes = GetCustomAttributes(info);

            foreach (Attribute attribute in attributes)
            {
                var prefAttribute = attribute as PlayerPrefAttribute;
                if (prefAttribute == null) continue;

                string name = prefAttribute.GetPrefName(info);
                // A key not yet stored leaves the field at its current value.
                if (!PlayerPrefs.HasKey(name)) continue;

                Type infoType = info.FieldType;

                if (infoType == typeof (bool))
                {
                    int value = PlayerPrefs.GetInt(name);
                    // Bools are stored as ints; any nonzero value reads as true.
                    var s_value = value == 0 ? false : true;

                    info.SetValue(instance, s_value);
                }
                else if (infoType == typeof (string))
                {
                    string value = PlayerPrefs.GetString(name);
                    info.SetValue(instance, value);
                }
                else if (infoType == typeof (float))
                {
                    float value = PlayerPrefs.GetFloat(name);
                    info.SetValue(instance, value);
                }
                else if (infoType == typeof (int))
                {
                    int value = PlayerPrefs.GetInt(name);
                    info.SetValue(instance, value);
                }
                else
                {
                    // Fields of other types are reported and left unchanged.
                    Debug.Log("Unsupported EditorPref type, not saved: " + info.Name + " : " + attribute);
                }
            }
        }
    }

    public static void SavePrefs(object instance)
    {
        // Uses the same flags as loading, so the fields and keys written match those LoadPrefs
        // reads.
        FieldInfo[] infos = instance.GetType().GetFields(m_reflectBindFlags);

        foreach (FieldInfo info in infos)
        {
            Attribute[] attributes = GetCustomAttributes(info);

            foreach (Attribute attribute in attributes)
            {
                var prefAttribute = attribute as PlayerPrefAttribute;
                if (prefAttribute == null) continue;

                string name = prefAttribute.GetPrefName(info);

                Type typeObj = info.FieldType;

                if (typeObj == typeof (bool))
                {
                    var value = (bool) info.GetValue(instance);
                    // Written as 1 or 0, matching the nonzero test when loading.
                    PlayerPrefs.SetInt(name, value ? 1 : 0);
                }
                else if (typeObj == typeof (string))
                {
                    var value = (string) info.GetValue(instance);
                    PlayerPrefs.SetString(name, value);
                }
                else if (typeObj == typeof (float))
                {
                    var value = (float) info.GetValue(instance);
                    PlayerPrefs.SetFloat(name, value);
                }
                else if (typeObj == typeof(int))
                {
                    var value = (int)info.GetValue(instance);
                    PlayerPrefs.SetInt(name, value);
                }
                else
                {
                    // Fields of other types are reported and not written.
                    DebugExt.Warning("Unable to save: " + info.Name + " = " + attribute);
                }
            }
        }
    }
}
