/*
 * Compares the string forms of two objects with the Windows shell's StrCmpLogical, which orders
 * digit runs by numeric value, so item2 sorts before item10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Ignition
{
	public class LogicalComparer : IComparer
	{
		[DllImport("shlwapi", CharSet = CharSet.Auto), SuppressUnmanagedCodeSecurity]
		public static extern int StrCmpLogical(String x, String y);

		public bool IsDescending { get; set; }

		public int Compare(object x, object y)
		{
			var result = StrCmpLogical(x == null ? "" : x.ToString(), y == null ? "" : y.ToString());
			return IsDescending ? -result : result;
		}
	}
}
