/*
 * Lets a .NET serialization formatter store UnityEngine.Quaternion by writing its four components
 * under the names x, y, z and w and reading them back.
 */
using System.Runtime.Serialization;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
#region QuaternionSurrogate
////////////////////////////////////////////////////////////////////////////////

public class QuaternionSurrogate : ISerializationSurrogate
{
	public QuaternionSurrogate()
	{
	}

	/// <summary>
	/// Called when an object is serialized.
	/// </summary>
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Quaternion q = (Quaternion)obj;
		info.AddValue("x", q.x);
		info.AddValue("y", q.y);
		info.AddValue("z", q.z);
		info.AddValue("w", q.w);
	}
	
	/// <summary>
	/// Called when an object is to be de-serialized.
	/// </summary>
	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// Quaternion is a struct, so the cast unboxes a copy; that filled copy has to be returned,
		// because setting q's fields leaves obj untouched.
		Quaternion q = (Quaternion)obj;
		q.x = info.GetSingle("x");
		q.y = info.GetSingle("y");
		q.z = info.GetSingle("z");
		q.w = info.GetSingle("w");
		return q;
	}
}

#endregion
