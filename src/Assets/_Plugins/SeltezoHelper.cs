using System;
using System.Text;
using System.Security.Cryptography;
using System.Data;

/// <summary>
/// Static helpers for hex text and Triple DES string encryption; ciphertext travels as uppercase
/// hex text.
/// </summary>
public class SeltezoHelper
{

	#region Functions

	/// <summary>

	/// Change Bytes to Hex String

	/// </summary>

	/// <param name="bytes">byte data</param>

	/// <param name="length">byte length</param>

	/// <returns>Hex String</returns>

	private static String ToHexString(byte[] bytes,int length)

	{

		// A null byte array yields an empty string.
		String sResult = String.Empty;

		if(bytes!=null)

		{

			StringBuilder sb = new StringBuilder();

			// A length of 0 means the whole array; any other value must not exceed bytes.Length.
			if(length==0)

			{

				length = bytes.Length;

			}

			// Each byte becomes two uppercase digits, so {0x0A, 0xFF} gives "0AFF".
			for (int i = 0; i < length; i++)				

				sb.Append(bytes[i].ToString("X2"));

			sResult = sb.ToString();		    		

		}

		return sResult;

	}



	/// <summary>

	/// Change Hex String to byte data

	/// </summary>

	/// <param name="hex">Hex String</param>

	/// <returns>Byte data</returns>

	private static byte HexToByte(String hex)

	{

		byte byteVal = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber |
		System.Globalization.NumberStyles.AllowHexSpecifier | System.Globalization.NumberStyles.AllowLeadingWhite);

		return byteVal;

	}

	

	/// <summary>

	/// Get Bytes from Hex String

	/// </summary>

	/// <param name="hexString">Hex String</param>

	/// <returns>Bytes</returns>

	public static byte[] GetBytes(String hexString)

	{

		int discarded = 0;

		string newString = "";

		// Characters that are not hex digits are skipped, so "0A-FF" reads as "0AFF".
		foreach (char c in hexString)

		{

			// Only include hex digits

			if (System.Uri.IsHexDigit(c))

				newString += c;

			else

				discarded++;

		}

		// Drop the last digit if the count is odd

		if (newString.Length % 2 != 0)

		{

			discarded++;

			// An odd count loses its last digit: "0AF" gives the single byte 0x0A.
			newString = newString.Substring(0, newString.Length-1);

		}

		int byteLength = newString.Length / 2;

		byte[] bytes = new byte[byteLength];

		string hex;

		int j = 0;

		for (int i = 0; i < bytes.Length; i++)

		{

			hex = new String(new Char[] {newString[j], newString[j + 1]});

			bytes[i] = HexToByte(hex);

			j = j + 2;

		}

		return bytes;

	}



	/// <summary>

	/// Implement 3DES Encryption

	/// </summary>

	/// <param name="a_strString">string to encrypt</param>

	/// <param name="a_strKey">encryption key</param>

	/// <returns>Hex formated string</returns>

	public static string Encrypt3DES(string a_strString,string a_strKey)

	{

		TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();

		// A 128-bit key needs exactly 16 bytes once the key string is UTF-8 encoded.
		DES.KeySize = 128; 

		DES.Key = Encoding.UTF8.GetBytes(a_strKey);

		DES.Mode = CipherMode.ECB;

		// Input is zero-filled up to a multiple of 8 bytes, so the hex output length is a multiple
		// of 16 characters.
		DES.Padding = PaddingMode.Zeros;

		

		ICryptoTransform DESEncrypt = DES.CreateEncryptor();



		byte[] Buffer = Encoding.UTF8.GetBytes(a_strString);

	    return ToHexString(DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length),0);

	}



	/// <summary>

	/// Implement 3DES Decryption

	/// </summary>

	/// <param name="strString">Hex formated string</param>

	/// <param name="a_strKey">Encryption key</param>

	/// <returns>origin string</returns>

	public static string Decrypt3DES(string strString,string a_strKey)

	{

		

		try

		{

			TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();



			DES.Key = Encoding.UTF8.GetBytes(a_strKey);

			DES.Mode = CipherMode.ECB;

			DES.Padding = PaddingMode.Zeros;

			ICryptoTransform DESDecrypt = DES.CreateDecryptor();           

            byte[] originalBytes = GetBytes(strString);

			// Zero padding is returned along with the data, so the text can end in NUL characters.
			byte[] Buffer = DESDecrypt.TransformFinalBlock(originalBytes, 0, originalBytes.Length);

			return Encoding.UTF8.GetString(Buffer,0,Buffer.Length);

		}

		catch(Exception e)

		{

			// Failures come back as the exception message in place of the plain text.
			return e.Message;

		}

		

	}

	#endregion

}
