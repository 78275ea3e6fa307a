/*
 * Clones an object graph by serializing it with BinaryFormatter into a memory stream and
 * deserializing it back; every type in the graph must be serializable.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public static class DeepCopyHelper
{
	public static T DeepCopy<T>(T target)
	{
		T result;
		var formatter = new BinaryFormatter();
		var stream = new MemoryStream();

		try
		{
			formatter.Serialize(stream, target);
			stream.Position = 0;
			result = (T)formatter.Deserialize(stream);
		}
		finally
		{
			stream.Close();
		}
		return result;
	}
}
