/*
 * Turns a decoded JSON Hashtable into typed documents and writes them back out as indented JSON
 * text. JSONData holds the decoded table, and Extract<T> builds a document of type T from it.
 * JSONDocument creates one sub-document per top-level entry and lets each one parse its own value.
 * Writing runs the other way: Write calls Stringify, which places each sub-document's Stringify
 * output under its key. Sub-documents build their lines with the static Indent, StringifyKeyValue
 * and StringifyArrayValue helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JSONData : ScriptableObject
{
	public Hashtable m_data;
	public string m_md5;
	
	/// <summary>
	/// Each call builds a fresh T, so two extractions from the same asset give independent
	/// documents.
	/// </summary>
	public T Extract<T>() where T : IJSONDocument, new()
	{
		T doc = new T();
		doc.Extract(m_data);
		return doc;
	}
}

public abstract class IJSONDocument
{
	public abstract void Extract(Hashtable data);	
	public abstract void Write(string path);
		
	public virtual string Stringify(string  docSepText = ",\n", int indentLevel = 0, string indentText = "\t")
	{
		return string.Empty;
	}

	/// <summary>
	/// Repeats indentText indentLevel times; for example, level 2 with "\t" gives "\t\t", and level
	/// 0 gives an empty string.
	/// </summary>
	public static string Indent(int indentLevel, string indentText)
	{
		string indent = string.Empty;
		for (int i = 0; i < indentLevel; i++)
		{
			indent += indentText;
		}
		return indent;
	}

	public static string StringifyKeyValue(string indent, string key, string val)
	{
		// An empty value yields no line at all, so that key is left out of the output and reads
		// back as its string.Empty default.
		if (val == string.Empty)
			return string.Empty;

		// Values are written as JSON strings, so a quote or backslash in val is escaped.
		return indent + "\"" + key + "\": " + MiniJSON.jsonEncode(val) + ",\n";
	}

	public static string StringifyArrayValue(string indent, string val)
	{
		// Every item is written, an empty one too, so indexes stay aligned with the source array.
		return indent + MiniJSON.jsonEncode(val) + ",\n";
	}
}

public class JSONDocument<TKey, TSubDoc> : IJSONDocument where TSubDoc : IJSONSubDocument, new()
{
	public Dictionary<TKey, TSubDoc> m_data = new Dictionary<TKey, TSubDoc>();
	
	/// <summary>
	/// Each top-level key is cast to TKey, and its value is handed to a new sub-document to parse.
	/// </summary>
	public override void Extract(Hashtable ht)
	{
		foreach (DictionaryEntry de in ht)
		{
			TSubDoc item = new TSubDoc();
			item.Extract(de);
			// Dictionary.Add throws on a key already present, for example when Extract runs twice
			// on the same document.
			m_data.Add((TKey)de.Key, item);
		}
	}
	
	public override void Write (string path)
	{
		string text = Stringify();
		System.IO.File.WriteAllText(path, text);	
	}	
	
	public override string Stringify (string  docSepText = ",\n", int indentLevel = 0, string indentText = "\t")
	{
		string text = "{\n";
		foreach (var item in m_data)
		{
			// Each entry is written as the quoted key, a newline, and the sub-document indented
			// one level deeper, followed by docSepText; the last entry gets docSepText too.
			text += string.Format("\"{0}\":\n{1}{2}", item.Key, item.Value.Stringify(indentLevel + 1, indentText), docSepText);
		}
		text += "}\n";	
		return text;
	}

	public void Merge(JSONDocument<TKey, TSubDoc> mergee)
	{
		m_data.Append(mergee.m_data);
	}
}

public abstract class IJSONSubDocument
{
	public abstract void Extract(DictionaryEntry subDoc);
	
	public virtual string Stringify(int indentLevel = 0, string indentText = "\t")
	{
		return string.Empty;
	}	
}

public class JSONSubDocument : IJSONSubDocument
{
	public Dictionary<string, string> m_data = new Dictionary<string, string>();
	
	/// <summary>
	/// Only a Hashtable value is read; any other value logs a warning and leaves m_data empty.
	/// </summary>
	public override void Extract(DictionaryEntry subDoc)
	{
		Hashtable ht = subDoc.Value as Hashtable;
		if (ht == null)
		{
			DebugExt.Warning("Unable to parse JSON doc");
			return;
		}
		
		foreach (DictionaryEntry item in ht)
		{
			var key = item.Key as string;
			var value = item.Value as string;
			m_data.Add(key, value);
		}
	}
}


public class JSONFileSystemSubDocument : IJSONSubDocument
{
	public string m_path = string.Empty; 
	public string m_parent = string.Empty; 
	public string m_url = string.Empty;
	public string m_md5 = string.Empty;
	
	/// <summary>
	/// Each of the four fields is overwritten only when its key is present; a missing or non-string
	/// value leaves or sets string.Empty.
	/// </summary>
	public override void Extract(DictionaryEntry subDoc)
	{
		Hashtable ht = subDoc.Value as Hashtable;
		if (ht.ContainsKey("path"))
			m_path = (ht["path"] as string) ?? string.Empty;

		if (ht.ContainsKey("parent"))
			m_parent = (ht["parent"] as string) ?? string.Empty;
		
		if (ht.ContainsKey("url"))
			m_url = (ht["url"] as string) ?? string.Empty;

		if (ht.ContainsKey("md5"))
			m_md5 = (ht["md5"] as string) ?? string.Empty;
	}

	/// <summary>
	/// Empty fields are skipped by StringifyKeyValue, so an object with only m_path set prints a
	/// single inner line.
	/// </summary>
	public override string Stringify(int indentLevel = 0, string indentText = "\t")
	{
		string indent = IJSONDocument.Indent(indentLevel, indentText);
		string innerIndent = indent + indentText;
		return indent + "{\n"
			+ IJSONDocument.StringifyKeyValue(innerIndent, "path", m_path)
			+ IJSONDocument.StringifyKeyValue(innerIndent, "parent", m_parent)
			+ IJSONDocument.StringifyKeyValue(innerIndent, "url", m_url)
			+ IJSONDocument.StringifyKeyValue(innerIndent, "md5", m_md5)
			+ indent + "}";
	}

	/// <summary>
	/// Builds a name from the hash plus the path's extension; for example, "ui/logo.png" with m_md5
	/// "abc" gives "abc.png", and an empty m_md5 gives an empty string.
	/// </summary>
	public static string GetHashedFilename(string relPath, JSONFileSystemSubDocument doc)
	{
		if (doc.m_md5 == string.Empty)
			return string.Empty;

		string ext = System.IO.Path.GetExtension(relPath);
		return doc.m_md5 + ext;
	}
}


public class L8NSubDocument : IJSONSubDocument
{
	public List<string> m_data = new List<string>();
	
	/// <summary>
	/// The value must be an ArrayList; items that are not strings are stored as null entries.
	/// </summary>
	public override void Extract (DictionaryEntry subDoc)
	{
		var list = subDoc.Value as ArrayList;
		if (list == null)
		{
			DebugExt.Warning("Unable to parse JSON doc");
			return;
		}
		
		foreach (var item in list)
		{
				var val = item as string;
				m_data.Add(val);
		}
	}

	public override string Stringify(int indentLevel = 0, string indentText = "\t")
	{
		string indent = IJSONDocument.Indent(indentLevel, indentText);
		string innerIndent = indent + indentText;
		string text = indent + "[\n";
		foreach (string val in m_data)
		{
			text += IJSONDocument.StringifyArrayValue(innerIndent, val);
		}
		text += indent + "]";
		return text;
	}
}
