/*
 * Hashes strings to MD5 hex, and converts strings to and from Base64 through UTF-8 bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public static class Crypt
{
	public static string EncodeMd5(string str)
	{
		UTF8Encoding utf8 = new UTF8Encoding();
		byte[] bytes = utf8.GetBytes(str);
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hash = md5.ComputeHash(bytes);
 
		string result = string.Empty;
		for(int i = 0; i < hash.Length; ++i)
		{
			// Each hash byte becomes two hex digits, so 0x0A gives "0a". The 16 MD5 bytes
			// therefore make exactly 32 characters.
			result += System.Convert.ToString(hash[i], 16).PadLeft(2, '0');
		}
 
		return result.PadLeft(32, '0').ToLower();
	}
	
	public static string EncodeBase64(string src)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(src);
		return System.Convert.ToBase64String(bytes);
	}
	
	public static string DecodeBase64(string src)
	{
		// Input that is not valid Base64 makes Convert throw FormatException.
		byte[] bytes = System.Convert.FromBase64String(src);
		return System.Text.Encoding.UTF8.GetString(bytes);
	}
}
