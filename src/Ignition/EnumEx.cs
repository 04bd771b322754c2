/*
 * Generic wrappers over Enum.Parse, Enum.TryParse and Enum.GetValues that spare callers the typeof
 * and cast; the constraints approximate an enum constraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Ignition
{
	public static class EnumEx
	{
		public static T Parse<T>(String value) where T : struct, IComparable, IFormattable, IConvertible
		{
			return (T)Enum.Parse(typeof(T), value);
		}

		public static T Parse<T>(String value, bool ignoreCase) where T : struct, IComparable, IFormattable, IConvertible
		{
			return (T)Enum.Parse(typeof(T), value, ignoreCase);
		}

		/// <summary>
		/// Returns defaultValue instead of throwing when the text is not a name or number of T.
		/// </summary>
		public static T Parse<T>(String value, T defaultValue) where T : struct, IComparable, IFormattable, IConvertible
		{
			T result;

			return Enum.TryParse<T>(value, out result) ? result : defaultValue;
		}

		public static T Parse<T>(String value, bool ignoreCase, T defaultValue) where T : struct, IComparable, IFormattable, IConvertible
		{
			T result;

			return Enum.TryParse<T>(value, ignoreCase, out result) ? result : defaultValue;
		}

		public static IEnumerable<T> GetValues<T>() where T : struct, IComparable, IFormattable, IConvertible
		{
			// Cast is needed because Enum.GetValues returns an untyped Array.
			return Enum.GetValues(typeof(T)).Cast<T>();
		}
	}
}
