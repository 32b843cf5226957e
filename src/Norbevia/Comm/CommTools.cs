/*
 * Static string helpers for the payment network code: epoch time, URL escaping, GZip plus Base64
 * packing, key=value map conversion, MD5 digests, and AES in ECB mode with PKCS7 padding.
 * Ciphertext travels as uppercase hex through ParseByte2HexStr and ParseHexStr2Byte. Most helpers
 * return an empty string instead of throwing on empty input or failure.
 */
using System;
using System.Text;
using System.Collections.Generic;

using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

using UnityEngine;

using Norbevia.Comm.Debug;

using NorbeviaUnityPay;

namespace Norbevia.Comm
{
	public class CommTools
	{
		public const string TAG = "CommTools";

		public static long CurrentTimeMillis ()
		{
			return (long)(DateTime.UtcNow.Subtract (new DateTime (1970, 1, 1)).TotalMilliseconds);
		}

		public static string URLEncode (string data)
		{
			return WWW.EscapeURL (data);
		}

		/// <summary>
		/// The GZip stream is opened with leaveOpen, so Close can flush the compressed tail and
		/// still leave the memory stream readable. ToArray therefore has to come after Close. Null,
		/// empty or failing input yields "".
		/// </summary>
		public static string GZipCompress (string data)
		{
			string ret;
			if (string.IsNullOrEmpty (data)) {
				ret = "";
			} else {
				try {
					byte[] dataBytes = Encoding.UTF8.GetBytes(data);

					MemoryStream outStream = new MemoryStream();
					GZipStream gzipStream = new GZipStream(outStream, CompressionMode.Compress, true);
					gzipStream.Write(dataBytes, 0, dataBytes.Length);
					gzipStream.Close();
					ret = Convert.ToBase64String(outStream.ToArray());
				} catch (Exception e) {
					ULog.LogError (TAG, e.Message);
					ret = "";
				}
			}
			return ret;
		}

		/// <summary>
		/// Escapes the text number times in a row, so each pass re-escapes the previous one, e.g. a
		/// '%' written by one pass becomes "%25" in the next. Null or empty input, or a number of 0
		/// or less, returns the input unchanged.
		/// </summary>
		public static string RepeatURLEncode (string srcMsg, int number)
		{
			string encodeMsg = srcMsg;
			if (!string.IsNullOrEmpty (encodeMsg)) {
				if (number <= 0) {
					return encodeMsg;
				}
				for (int i = 0; i < number; i++) {
					encodeMsg = URLEncode (encodeMsg);
				}
			}
			return encodeMsg;
		}

		public static string Base64Encode (string data)
		{
			if (!string.IsNullOrEmpty (data)) {
				byte[] bytes = Encoding.UTF8.GetBytes (data);
				return Convert.ToBase64String (bytes);
			}
			return "";
		}

		public static string Base64Decode (string data)
		{
			if (!string.IsNullOrEmpty (data)) {
				byte[] bytes = Convert.FromBase64String (data);
				return Encoding.UTF8.GetString (bytes);
			}

			return ""; 
		}

		/// <summary>
		/// Joins pairs as "k1=v1&amp;k2=v2" in dictionary enumeration order without escaping keys
		/// or values, then trims the trailing '&amp;'.
		/// </summary>
		public static string Map2String (Dictionary<string, string> mapData)
		{
			if (mapData != null && mapData.Count > 0) {
				StringBuilder sbKV = new StringBuilder ();
				foreach (KeyValuePair<string,string> item in mapData) {
					sbKV.Append (item.Key).Append ("=").Append (item.Value).Append ("&");
				}
				if (sbKV.Length > 0) {
					sbKV.Remove (sbKV.Length - 1, 1);
				}
				return sbKV.ToString ();
			}
			return "";
		}

		/// <summary>
		/// Splits on '&amp;', then splits each piece at its first '=' only, so "a=1&amp;b=x=y"
		/// gives a→"1" and b→"x=y". A repeated key keeps its last value. A piece without '=' throws
		/// inside the loop; the error is logged and the pairs read before it are returned.
		/// </summary>
		public static Dictionary<string,string> KV2Map (string kvInfo)
		{
			Dictionary<string, string> dict = new Dictionary<string, string> ();
			if (!string.IsNullOrEmpty (kvInfo)) {
				try {
					if (!string.IsNullOrEmpty (kvInfo)) {
						string[] kvSequence = kvInfo.Split ('&');
						for (int i = 0; i < kvSequence.Length; i++) {
							string[] kv = kvSequence [i].Split (new char[] { '=' }, 2);
							dict [kv [0]] = kv [1];
						}
					}
				} catch (Exception e) {
					ULog.LogError (TAG, "KV2Map(): " + e.Message);
				}
			}
			return dict;
		}

		public static string MD5Sum (string input)
		{
			if (!string.IsNullOrEmpty (input)) {
				MD5 md5 = MD5.Create ();
				byte[] hash = md5.ComputeHash (Encoding.UTF8.GetBytes (input));

				StringBuilder sb = new StringBuilder ();
				for (int i = 0; i < hash.Length; i++) {
					sb.Append (hash [i].ToString ("X2"));
				}
				return sb.ToString ();
			}
			return "";
		}

		/// <summary>
		/// Appends 'a' until the character count is a multiple of 16, so a 20-character input
		/// becomes 32 characters. The result is encrypted with the key's UTF-8 bytes.
		/// </summary>
		public static string AESEncrypt (string input, string key)
		{
			string encodeText = input;
			while (encodeText.Length % 16 != 0) {
				encodeText = encodeText + "a";
			}
			byte[] keyBytes = Encoding.UTF8.GetBytes (key);
			return AesEncryptByte (encodeText, keyBytes);
		}

		/// <summary>
		/// The key's UTF-8 byte count must be a valid AES size (16, 24 or 32). A wrong key size,
		/// bad hex or bad padding is logged and returns "".
		/// </summary>
		public static string AESDecrypt (string input, string key)
		{
			try {
				byte[] encodedBytes = ParseHexStr2Byte (input);
				byte[] keyBytes = Encoding.UTF8.GetBytes (key);
				RijndaelManaged aes = new RijndaelManaged ();
				aes.Key = keyBytes;
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.PKCS7;

				ICryptoTransform dec = aes.CreateDecryptor ();
				byte[] dest = dec.TransformFinalBlock (encodedBytes, 0, encodedBytes.Length);
				if (dest != null) {
					return Encoding.UTF8.GetString (dest);
				}
			} catch (Exception e) {
				ULog.LogError (TAG, e.Message);
			}
			return "";
		}

		static string AesEncryptByte (string rawInput, byte[] key)
		{
			if (string.IsNullOrEmpty (rawInput) || key == null || key.Length < 1) {
				return "";
			}

			try {
				using (RijndaelManaged aes = new RijndaelManaged()) {
					aes.Key = key;
					aes.Mode = CipherMode.ECB;
					aes.Padding = PaddingMode.PKCS7;

					using (ICryptoTransform transform = aes.CreateEncryptor ()) {
						byte[] rawBytes = Encoding.UTF8.GetBytes (rawInput);
						byte[] bytes = transform.TransformFinalBlock (rawBytes, 0, rawBytes.Length);
						return ParseByte2HexStr (bytes);
					}
				}

			} catch (Exception e) {
				ULog.LogError (TAG, e.Message);
				return "";
			}
		}

		/// <summary>
		/// Writes two digits per byte, padding with a leading zero, e.g. {0x0A, 0xFF} gives "0AFF".
		/// </summary>
		public static string ParseByte2HexStr (byte[] buf)
		{
			StringBuilder sb = new StringBuilder ();
			for (int i = 0; i < buf.Length; i++) {
				string hex = (buf [i] & 0xFF).ToString ("X");
				if (hex.Length == 1) {
					hex = '0' + hex;
				}
				sb.Append (hex.ToUpper ());
			}
			return sb.ToString ();
		}

		/// <summary>
		/// Reads two characters per byte, so an odd-length string drops its last character ("0A1"
		/// gives {0x0A}). A null or empty string yields a one-byte array holding 0.
		/// </summary>
		public static byte[] ParseHexStr2Byte (string hexStr)
		{
			if (string.IsNullOrEmpty (hexStr)) {
				return new byte[1];
			}			
			byte[] byteBuf = new byte[hexStr.Length / 2];
			for (int i = 0; i < hexStr.Length / 2; i++) {
				int hs = Convert.ToInt32 (hexStr.Substring (i * 2, 1), 16);
				int ls = Convert.ToInt32 (hexStr.Substring (i * 2 + 1, 1), 16);
				byteBuf [i] = (byte)(hs * 16 + ls);
			}
			return byteBuf;
		}


	}
	
}
