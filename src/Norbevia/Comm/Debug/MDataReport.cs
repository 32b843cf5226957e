using System.Collections.Generic;
using System.Text;

namespace Norbevia.Comm.Debug
{
	/// <summary>
	/// Keeps the SDK's call records, in the order inserted, until they are reported and cleared.
	/// </summary>
	class MDataReport
	{
		// Records sent in one report request.
		public const int GROUP_SIZE = 20;

		List<KeyValuePair<string, string>> records = new List<KeyValuePair<string, string>> ();

		public bool NeedReport {
			get {
				return records.Count > 0;
			}
		}

		public void Insert (string key, string value)
		{
			records.Add (new KeyValuePair<string, string> (key, value));
		}

		/// <summary>
		/// Adds one "key=value&amp;key=value" string per group of GROUP_SIZE records, values
		/// URL-encoded, and returns how many groups it added.
		/// </summary>
		public int GetLogData (List<string> result)
		{
			int groups = 0;
			for (int start = 0; start < records.Count; start += GROUP_SIZE) {
				StringBuilder group = new StringBuilder ();
				for (int i = start; i < records.Count && i < start + GROUP_SIZE; i++) {
					if (group.Length > 0) {
						group.Append ("&");
					}
					group.Append (records [i].Key).Append ("=").Append (CommTools.URLEncode (records [i].Value));
				}
				result.Add (group.ToString ());
				groups++;
			}
			return groups;
		}

		public void Clear ()
		{
			records.Clear ();
		}
	}
}
