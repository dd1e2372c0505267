/*
 * Adds extension methods that send Hashtables and string dictionaries to MiniJSON for encoding,
 * and that decode JSON strings into an ArrayList or a Hashtable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class MiniJsonExtensions
{
    public static string toJson( this Hashtable obj )
    {
        return MiniJSON.jsonEncode( obj );
    }

    public static string toJson( this Dictionary<string,string> obj )
    {
        return MiniJSON.jsonEncode( obj );
    }


	public static ArrayList arrayListFromJson(this string json)
	{
		// The as cast gives null whenever the decoded top level is not an array, so callers must
		// check the result.
		return MiniJSON.jsonDecode(json) as ArrayList;
	}
	
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.jsonDecode(json) as Hashtable;
	}
}
