/*
 * Adds dictionary-style Add and Remove and a throwing Pop to the concurrent collections, built on
 * their AddOrUpdate and Try- methods.
 */
using System;
using System.Collections.Concurrent;

namespace Ignition
{
	public static class ConcurrentEx
	{
		/// <summary>
		/// 指定したキーと値を登録します。
		/// </summary>
		public static void Add<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> self, TKey key, TValue value)
		{
			// Unlike Dictionary.Add, an existing key is overwritten rather than rejected.
			self.AddOrUpdate(key, value, (k, v) => value);
		}

		/// <summary>
		/// 指定したキーに紐づく値を削除します。
		/// </summary>
		public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> self, TKey key)
		{
			TValue value;
			return self.TryRemove(key, out value);
		}

		/// <summary>
		/// 空でないことが保障されたスタックの取り出し操作を行います。
		/// </summary>
		public static T Pop<T>(this ConcurrentStack<T> self)
		{
			T value;
			if (self.TryPop(out value) == false)
			{
				throw new InvalidOperationException("attempt to pop an empty stack");
			}
			return value;
		}
	}
}
