/*
 * Static logger with one global threshold: each method prints only when the level is at or below
 * its own. The default, Error, shows errors alone, and None, the lowest value, shows everything.
 * FullLog ignores the level.
 */
using UnityEngine;
using System;
using Norbevia.Comm;

namespace NorbeviaUnityPay
{
	public class ULog
	{
		public enum Level
		{
			None,
			Log,
			Warning,
			Error
		};
		
		public static void setLevel(Level l)
		{
			level = l;
		}
		
		public static void Log(string tag,string message)
		{
			if(level>Level.Log)
				return;
			Debug.Log(header+tag+"||"+message);
		}
		
		public static void LogWarning(string tag,string message)
		{
			if(level>Level.Warning)
				return;
			Debug.LogWarning(header+tag+"||"+message);
		}
		
		public static void LogError(string tag,string message)
		{
			if(level>Level.Error)
				return;
			Debug.LogError(header+tag+"||"+message);
		}
		
		public static void FullLog(string message)
		{
			try
			{
				// Prints in 512-character pieces; for example, a 1100-character message gives 512,
				// 512 and 76. A null message throws inside the try, so nothing is printed.
				int pos = 0;
				int maxCount = 512;
				int len = message.Length;
				while(pos<len)
				{
					// The last piece is trimmed to what remains.
					int count = (pos+maxCount) > len ? len-pos : maxCount;
					Debug.Log(header+message.Substring(pos,count));
					pos = pos + maxCount;
				}
			}
			catch(Exception)
			{
			}
		}

		static Level level = Level.Error;
		const string header = "TencentPay : ";
	}
}
