/*
 * Lets .NET formatters serialize Unity vector and quaternion types by registering surrogates that
 * write and read their components as named floats. AddSurrogates(IFormatter) builds a new
 * selector, fills it and assigns it to the formatter.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

/**
 * Implements serialization and deserialization for Unity types.
 */
public class UnitySerializationSurrogates {
	public static void AddSurrogates( SurrogateSelector selector )
	{
		// StreamingContextStates.All makes each surrogate apply in every serialization context.
		selector.AddSurrogate( typeof(Vector2), new StreamingContext(StreamingContextStates.All), new Vector2Surrogate());
		selector.AddSurrogate( typeof(Vector3), new StreamingContext(StreamingContextStates.All), new Vector3Surrogate());
		selector.AddSurrogate( typeof(Quaternion), new StreamingContext(StreamingContextStates.All), new QuaternionSurrogate());
	}
	
	public static void AddSurrogates( IFormatter formatter )
	{
		SurrogateSelector selector = new SurrogateSelector();
		AddSurrogates( selector );
		// This replaces any selector the formatter already had.
		formatter.SurrogateSelector = selector;
	}
}

public class Vector2Surrogate : ISerializationSurrogate
{
   // Method called to serialize a Vector2 object.
   public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
   {
      Vector2 v = (Vector2)obj;
      // The names "x" and "y" must match the ones read back in SetObjectData, or stored data will
      // not deserialize.
      info.AddValue("x", v.x );
      info.AddValue("y", v.y );
   }

   // Method called to deserialize a Vector2 object.
   public System.Object SetObjectData( System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
   {
      // Unboxing gives a copy of obj, so the filled copy must be returned; changes to it do not
      // reach obj.
      Vector2 v = (Vector2)obj;
      v.x = info.GetSingle("x");
      v.y = info.GetSingle("y");
      return v;
   }
}

public class Vector3Surrogate : ISerializationSurrogate
{
   // Method called to serialize a Vector3 object.
   public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
   {
      Vector3 v3 = (Vector3)obj;
      info.AddValue("x", v3.x );
      info.AddValue("y", v3.y );
      // Writes three named floats, which SetObjectData reads back under the same names.
      info.AddValue("z", v3.z );
   }

   // Method called to deserialize a Vector3 object.
   public System.Object SetObjectData( System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
   {
      // As with Vector2, the filled copy is returned, because writing to the unboxed value leaves
      // obj unchanged.
      Vector3 v3 = (Vector3)obj;
      v3.x = info.GetSingle("x");
      v3.y = info.GetSingle("y");
      v3.z = info.GetSingle("z");
      return v3;
   }
}
