/*
 * Parses a URI's query into a key/value dictionary and joins it back with '&' and '='.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ignition
{
	public class UriQuery : Dictionary<String, String>
	{
		public UriQuery()
		{
		}
		public UriQuery(Uri uri)
			: this()
		{
			foreach (var item in uri.Query.TrimStart('?').Split('&'))
			{
				var pos = item.IndexOf('=');
				if (pos == -1)
				{
					Add(item, null);
				}
				else
				{
					Add(item.Substring(0, pos), item.Substring(pos + 1));
				}
			}
		}

		public override string ToString()
		{
			// Entries with an empty key, such as the one an empty query string produces, are left
			// out.
			return String.Join("&", this.Where(pair => !String.IsNullOrEmpty(pair.Key)).Select(pair => String.Concat(pair.Key, "=", pair.Value)).ToArray());
		}
	}
}
