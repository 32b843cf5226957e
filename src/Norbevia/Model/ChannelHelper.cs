/*
 * Maps channel names to role flags and builds channel objects whose type names join the channel
 * name with a role suffix. Init registers a single entry, "os_quareno", with no flags. The
 * flag-gated reprovide, product info and global load lookups therefore find nothing for it. The
 * pay lookup checks only registration, so it does find it.
 */
using Norbevia.Channel;
using NorbeviaUnityPay;
using System.Collections.Generic;
using System;
using Norbevia.Channel.quareno;
namespace Norbevia.Model
{
	class ChannelHelper
	{
		public const string TAG = "ChannelHelper";

		public const string CHANNEL_NAME_PREFIX = "Norbevia.Channel.";
		public const string SUFFIX_PAY = ".PayChannel";
		public const string SUFFIX_REPROVIDE = ".ReprovideChannel";
		public const string SUFFIX_PRODUCT_INFO = ".ProductInfoChannel";
		public const string SUFFIX_GLOBAL_LOAD = ".GlobalLoad";

		const int FLAG_REPROVIDE = 0x1;
		const int FLAG_PRODUCT_INFO = 0x2;
		const int FLAG_GLOBAL_LOAD = 0x4;

		/// <summary>
		/// Channel name to flags; the FLAG_REPROVIDE, FLAG_PRODUCT_INFO and FLAG_GLOBAL_LOAD bits
		/// decide which roles a channel offers.
		/// </summary>
		Dictionary<string, int> channels = new Dictionary<string, int>();
		public void Init ()
		{
			channels["os_quareno"] = 0;
		}

		/// <summary>
		/// Turns '_' into '.', removes every "os." and lowercases, e.g. "os_quareno" with
		/// SUFFIX_PAY gives "Norbevia.Channel.quareno.PayChannel".
		/// </summary>
		string Path (string channelName, string suffix)
		{
			string replace = channelName.Replace ('_', '.');
			string pathname = replace.Replace ("os.", "").ToLower ();
			string path = CHANNEL_NAME_PREFIX + pathname + suffix;
			ULog.Log (TAG, "Path: " + path);
			return path;
		}

		public MBasePayChannel GetPayChannel (string channelName)
		{
			ULog.Log ("GetPayChannel:", channelName);
			if (!string.IsNullOrEmpty (channelName) && channels.ContainsKey(channelName)) {
				string path = Path (channelName, SUFFIX_PAY);
				object ret = CreateObjectReflect (path);
				if (ret != null) {
					return (MBasePayChannel)ret;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the reprovide channel.
		/// </summary>
		/// <returns>The reprovide channel.</returns>
		public List<MBaseReprovideChannel> GetReprovideChannel ()
		{
			// Returns null only when nothing is registered; channels with no reprovide flag give
			// an empty list. Each created channel is given its registry name, which the pay
			// manager later reports.
			if (channels.Count > 0) {
				List<MBaseReprovideChannel> list = new List<MBaseReprovideChannel> ();
				foreach (KeyValuePair<string, int> item in channels) {
					if ((item.Value & FLAG_REPROVIDE) != 0) {			
						object ret = CreateObjectReflect (Path (item.Key, SUFFIX_REPROVIDE));
						if (ret != null) {
							MBaseReprovideChannel channel = (MBaseReprovideChannel)ret;
							channel.ChannelName = item.Key;
							list.Add (channel);
						}
					}
				}
				return list;
			}
			return null;
		}

		public MBaseProductInfoChannel GetProductInfoChannel (string channelName)
		{
			if (!string.IsNullOrEmpty (channelName) && channels.ContainsKey(channelName)) {
				int value = channels [channelName];
				if ((value & FLAG_PRODUCT_INFO) != 0) {
					object ret = CreateObjectReflect (Path (channelName, SUFFIX_PRODUCT_INFO));
					if (ret != null) {
						return (MBaseProductInfoChannel)ret;
					}
				}
			}
			return null;
		}

		public List<MBaseGlobalLoad> GetGlobalLoadChannel ()
		{
			if (channels.Count > 0) {
				List<MBaseGlobalLoad> list = new List<MBaseGlobalLoad> ();
				foreach (KeyValuePair<string, int> item in channels) {
					if ((item.Value & FLAG_GLOBAL_LOAD) != 0) {			
						object ret = CreateObjectReflect (Path (item.Key, SUFFIX_GLOBAL_LOAD));
						if (ret != null) {
							MBaseGlobalLoad channel = (MBaseGlobalLoad)ret;
							list.Add (channel);
						}
					}
				}
				return list;
			}
			return null;
		}

		/// <summary>
		/// Any type name containing "quareno" yields a new PayChannel directly, whatever the
		/// suffix. Other names go through Type.GetType; an unknown name makes
		/// Activator.CreateInstance throw, which is logged and turned into null.
		/// </summary>
		object CreateObjectReflect (string typename)
		{
			if (typename.Contains("quareno"))
				return new PayChannel ();
			try {
				Type type = Type.GetType (typename);
				return Activator.CreateInstance (type); 
			} catch (Exception e) {
				ULog.LogError (TAG, "CreateObjectReflect() Exception: " + e.Message);
			}
			return null;
		}
	}
}
