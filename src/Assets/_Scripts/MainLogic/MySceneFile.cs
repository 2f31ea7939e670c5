/*
 * Wraps an AssetBundle's bytes and a version string in a serializable struct and converts it to
 * and from bytes with BinaryFormatter. Deserialization uses a binder that resolves only three
 * kinds of type: the requested type, a List<> whose element type comes from that type's assembly,
 * or another type found in that assembly. Any name that none of these resolve throws a
 * SerializationException.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;


[System.Serializable]
public struct MySceneFile {
	
	public byte[] AbByte;
	
	public string Version;
	
	public MySceneFile (byte[] abbyte, string version) {
		AbByte = abbyte;
		Version = version;
	}
}

public class PressData {
	
	//只允许反序列化为预期类型
	private sealed class ExpectedTypeBinder : SerializationBinder {
		private readonly System.Type expected;

		public ExpectedTypeBinder (System.Type type) {
			expected = type;
		}

		public override System.Type BindToType (string assemblyName, string typeName) {
			// For MySceneFile the name matches at once; nested names fall through to the list and
			// same-assembly checks.
			if (typeName == expected.FullName) {
				return expected;
			}
			//本程序集类型的列表(如户型观察点)
			System.Type list = System.Type.GetType (typeName + ", " + assemblyName);
			if (list != null && list.IsGenericType && list.GetGenericTypeDefinition () == typeof (System.Collections.Generic.List<>) && list.GetGenericArguments () [0].Assembly == expected.Assembly) {
				return list;
			}
			if (expected.Assembly.GetType (typeName) != null) {
				return expected.Assembly.GetType (typeName);
			}
			throw new SerializationException ("Unexpected type: " + typeName);
		}
	}
	
	//序列化
	public static byte[] Serialization<T> (T temp) {
		byte[] buffer = null;
		BinaryFormatter bf = new BinaryFormatter ();
    	MemoryStream ms = new MemoryStream ();
    	bf.Serialize (ms, temp);
    	buffer = ms.ToArray ();
    	ms.Close ();
    	ms.Dispose ();
    	return buffer;
	}
	//反序列化
	public static T DescSerialization<T> (byte[] temp) {
		MemoryStream ms = new MemoryStream ();
		ms = new MemoryStream (temp);
    	ms.Position = 0;
		T XX;
    	
    	BinaryFormatter bf = new BinaryFormatter ();
		bf.Binder = new ExpectedTypeBinder (typeof (T));
    	XX = (T)bf.Deserialize (ms);
    	ms.Close ();
    	ms.Dispose ();
    	
    	return XX;
	}
	
	/// <summary>
	/// Any failure, whether from bad bytes or a rejected type, gives a struct with a null AbByte
	/// and an empty Version instead of an exception.
	/// </summary>
	public static MySceneFile ByteToStruct (byte[] data) {
		try {
			return DescSerialization<MySceneFile> (data);
		} catch {
			return new MySceneFile (null, string.Empty);
		}
	}
	
	
	public static byte[] StructToByte (MySceneFile msf) {

		return Serialization<MySceneFile> (msf);
	}
}
