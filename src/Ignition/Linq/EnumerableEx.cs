using System;
using System.Collections.Generic;
using System.Linq;

namespace Ignition.Linq
{
	public static class EnumerableEx
	{
		/// <summary>
		/// Yields value endlessly; the caller cuts the sequence, for example with TakeWhile.
		/// </summary>
		public static IEnumerable<T> Repeat<T>(T value)
		{
			while (true)
			{
				yield return value;
			}
		}

		/// <summary>
		/// Runs the query once and keeps its items in a read-only list.
		/// </summary>
		public static IList<T> Freeze<T>(this IEnumerable<T> source)
		{
			return source.ToList().AsReadOnly();
		}

		public static string Join(this IEnumerable<string> source, string separator)
		{
			return String.Join(separator, source);
		}

		/// <summary>
		/// Runs action on each item with its zero-based index.
		/// </summary>
		public static void Run<T>(this IEnumerable<T> source, Action<T, int> action)
		{
			var index = 0;
			foreach (var item in source)
			{
				action(item, index++);
			}
		}
	}
}
