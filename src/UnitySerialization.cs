////////////////////////////////////////////////////////////////////////////////
#region class UnitySerialization
public class UnitySerialization
{
	/// <summary>
	/// Returns a new BinaryFormatter after UnitySerializationSurrogates.AddSurrogates has
	/// registered its surrogates on it; a formatter created directly would not have them.
	/// </summary>
	public static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter CreateBinaryFormatter()
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		UnitySerializationSurrogates.AddSurrogates(formatter);
		return formatter;
	}
}
#endregion
