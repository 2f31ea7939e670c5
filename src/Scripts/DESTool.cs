using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// DES加密解密 (与PHP服务器一致: DES-CBC, 密钥=Key前8字节, IV=密钥, PKCS7)
/// EncryptDES/DecryptDES: Base64文本; DESCodePHP/DESUNCodePHP: 十六进制文本(可直接放进URL)
/// </summary>
public static class DESTool
{
    static byte[] KeyBytes(string key)
    {
        byte[] k = new byte[8];
        byte[] b = Encoding.UTF8.GetBytes(key ?? "");
        Array.Copy(b, k, Math.Min(8, b.Length));
        return k;
    }

    static byte[] Crypt(byte[] data, string key, bool encrypt)
    {
        using (DES des = DES.Create())
        {
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            byte[] k = KeyBytes(key);
            ICryptoTransform t = encrypt ? des.CreateEncryptor(k, k) : des.CreateDecryptor(k, k);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, t, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// 加密, 返回Base64
    /// </summary>
    public static string EncryptDES(string encryptString, string encryptKey)
    {
        return Convert.ToBase64String(Crypt(Encoding.UTF8.GetBytes(encryptString), encryptKey, true));
    }

    /// <summary>
    /// 解密Base64, 失败返回空字符串
    /// </summary>
    public static string DecryptDES(string decryptString, string decryptKey)
    {
        try
        {
            return Encoding.UTF8.GetString(Crypt(Convert.FromBase64String(decryptString.Trim()), decryptKey, false));
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// 与PHP通讯的加密, 返回小写十六进制 (bin2hex)
    /// </summary>
    public static string DESCodePHP(string encryptString, string encryptKey)
    {
        return Convert.ToHexString(Crypt(Encoding.UTF8.GetBytes(encryptString), encryptKey, true)).ToLowerInvariant();
    }

    /// <summary>
    /// 与PHP通讯的解密 (十六进制), 失败返回空字符串
    /// </summary>
    public static string DESUNCodePHP(string decryptString, string decryptKey)
    {
        try
        {
            return Encoding.UTF8.GetString(Crypt(Convert.FromHexString(decryptString.Trim()), decryptKey, false));
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// 由字符串(如用户名)得到8位密钥: MD5(ASCII)十六进制的前8位大写, 同 MD5Encrypt(str).Substring(0, 8).ToUpper()
    /// </summary>
    public static string GetKey(string str)
    {
        using (MD5 md5 = MD5.Create())
        {
            return Convert.ToHexString(md5.ComputeHash(Encoding.ASCII.GetBytes(str ?? ""))).Substring(0, 8).ToUpperInvariant();
        }
    }
}
