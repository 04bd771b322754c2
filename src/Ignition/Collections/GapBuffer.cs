/*
 * Keeps a list in one array with a run of unused slots, the gap, between a front part and a tail
 * part, so edits near one spot only shift the elements between the old and new gap position. Each
 * edit first moves the gap to its index through the GapStart setter, then widens or narrows it by
 * changing gapStart or GapEnd. Logical index i is buffer[i] before the gap and buffer[i + GapSize]
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Ignition.Collections
{
	[DebuggerDisplay("Count = {Count}")]
	[DebuggerTypeProxy(typeof(CollectionDebugView<>))]
	public class GapBuffer<T> : IList<T>
	{
		public GapBuffer()
		{
			// An empty list is one gap spanning the whole array.
			GapEnd = buffer.Length;
		}

		public GapBuffer(IEnumerable<T> collection)
			: this()
		{
			// The items fill the array with no gap; an empty collection gives a zero-length array
			// that the first insert grows to minimalCapacity.
			this.buffer = collection.ToArray();
			GapEnd = 0;
		}

		T[] buffer = new T[minimalCapacity];
		const int minimalCapacity = 4;

		int gapStart = 0;
		int GapStart
		{
			get
			{
				return gapStart;
			}
			set
			{
				if (gapStart == value)
				{
					return;
				}
				if (!HasGap)
				{
					gapStart = GapEnd = value;
					return;
				}
				if (GapStart > value)
				{
					// -↑
					// |.|
					//  a↑a
					//   |.|
					int amount = GapStart - value;
					Array.Copy(
						buffer,
						value,
						buffer,
						GapEnd - amount,
						amount);
					gapStart -= amount;
					GapEnd -= amount;
				}
				else
				{
					// -↑
					// b↑b
					// b|b↑
					//   |b↑
					int amount = value - GapStart;
					// With the gap already at the array's end there is no tail to pull forward, so
					// only the start advances.
					if (GapEnd < buffer.Length)
					{
						Array.Copy(
							buffer,
							GapEnd,
							buffer,
							GapStart,
							amount);
						GapEnd += amount;
					}
					gapStart += amount;
				}
			}
		}

		int GapEnd { get; set; }
		bool HasGap { get { return GapSize > 0; } }
		int GapSize { get { return GapEnd - GapStart; } }

		public int Capacity
		{
			get
			{
				return buffer.Length;
			}
			set
			{
				if (buffer.Length == value)
				{
					return;
				}
				if (Count > value)
				{
					throw new ArgumentOutOfRangeException("value", "capacity must be larger than current count");
				}
				if (value > 0)
				{
					var newBuffer = new T[value];
					// The tail keeps its distance from the array end: length 4 with gap [1,2)
					// grown to 8 gives newGapEnd 6, so the two tail items land in slots 6 and 7.
					var newGapEnd = value - buffer.Length + GapEnd;
					if (Count > 0)
					{
						Array.Copy(
							buffer,
							0,
							newBuffer,
							0,
							GapStart);
					}
					if (buffer.Length > GapEnd)
					{
						Array.Copy(
							buffer,
							GapEnd,
							newBuffer,
							newGapEnd,
							value - newGapEnd);
					}
					this.buffer = newBuffer;
					GapEnd = newGapEnd;
				}
				else
				{
					// Only 0 on an empty list gets here, since negative values fail the Count
					// check.
					this.buffer = new T[GapEnd = minimalCapacity];
					GapStart = 0;
				}
			}
		}

		public int IndexOf(T item)
		{
			return IndexOf(item, 0);
		}

		public int IndexOf(T item, int startIndex)
		{
			var pos = Array.IndexOf(buffer, item, startIndex >= GapStart ? startIndex + GapSize : startIndex);
			if (pos < GapStart)
			{
				return pos;
			}
			if (pos >= GapEnd)
			{
				return pos - GapSize;
			}
			// A hit inside the gap is a stale copy; searching again from GapStart begins
			// physically at GapEnd and skips it. A miss gives -1, which the first branch returns.
			return IndexOf(item, GapStart);
		}

		public void Insert(int index, T item)
		{
			if (index < 0 || index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			GapStart = index;
			EnsureGapCapacity(1);
			buffer[index] = item;
			// Bumping the field instead of the property shrinks the gap by one slot without moving
			// elements.
			gapStart++;
		}

		public void InsertRange(int index, IEnumerable<T> collection)
		{
			if (index < 0 || index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}
			if (collection is ICollection<T>)
			{
				var buf = (ICollection<T>)collection;
				if (buf.Count > 0)
				{
					GapStart = index;
					EnsureGapCapacity(buf.Count);
					buf.CopyTo(buffer, GapStart);
					gapStart += buf.Count;
				}
			}
			else
			{
				foreach (var item in collection)
				{
					Insert(index++, item);
				}
			}
		}

		void EnsureGapCapacity(int size)
		{
			if (size > GapSize)
			{
				// Count 5 needing 3 more with a 1-slot gap grows to 16.
				Capacity = Math.Max((Count + size) * 2, minimalCapacity);
			}
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			GapStart = index;
			// The element to drop now sits at GapEnd; it is reset and the gap widened over it.
			buffer[GapEnd++] = default(T);
		}

		public T this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if (index >= GapStart)
				{
					index += GapSize;
				}
				return buffer[index];
			}
			set
			{
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if (index >= GapStart)
				{
					index += GapSize;
				}
				buffer[index] = value;
			}
		}

		public void Add(T item)
		{
			GapStart = Count;
			EnsureGapCapacity(1);
			// With the gap at Count no tail remains, so this setter call only advances the start.
			buffer[GapStart++] = item;
		}

		public void AddRange(IEnumerable<T> collection)
		{
			InsertRange(Count, collection);
		}

		public void Clear()
		{
			Array.Clear(buffer, 0, buffer.Length);
			GapStart = 0;
			GapEnd = buffer.Length;
		}

		public bool Contains(T item)
		{
			return IndexOf(item) != -1;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex");
			}
			if (array.Rank > 1)
			{
				throw new ArgumentException("array");
			}
			if (arrayIndex >= array.Length || (arrayIndex + Count) > array.Length)
			{
				throw new ArgumentException("arrayIndex");
			}
			Array.Copy(
				buffer, 0,
				array, arrayIndex, GapStart);
			Array.Copy(
				buffer, GapEnd,
				array, arrayIndex + GapStart, buffer.Length - GapEnd);
		}

		public int Count { get { return buffer.Length - GapSize; } }
		bool ICollection<T>.IsReadOnly { get { return false; } }

		public bool Remove(T item)
		{
			var index = IndexOf(item);
			if (index == -1)
			{
				return false;
			}
			RemoveAt(index);
			return true;
		}

		public void RemoveRange(int index, int count)
		{
			if (index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (count < 0 || count > Count - index)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (count > 0)
			{
				GapStart = index;
				Array.Clear(buffer, GapEnd, count);
				GapEnd += count;
			}
		}

		public void TrimExcess()
		{
			// Trims only when under 90% full: 10 items in 16 slots trims to 10, 15 in 16 does not.
			if (Count < buffer.Length * 0.9)
			{
				Capacity = Count;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (var i = 0; i < buffer.Length; i++)
			{
				if (i >= GapStart && i < GapEnd) continue;
				yield return buffer[i];
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
