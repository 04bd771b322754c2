/*
 * Checks GapBuffer<int> against List<int> by applying each edit to both and comparing enumeration,
 * indexing, CopyTo and IndexOf after every step. Further tests cover capacity growth and trimming,
 * the exceptions for bad indexes and arguments, and the item order CollectionDebugView shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ignition.Collections;
using Xunit;

namespace Ignition.Tests
{
	public class CollectionsTests
	{
		static void AssertSame(List<int> expected, GapBuffer<int> actual)
		{
			Assert.Equal(expected, actual);
			Assert.Equal(expected, Enumerable.Range(0, actual.Count).Select(i => actual[i]));
			// The spare first slot checks that CopyTo starts writing at the given array index;
			// Skip(1) drops it again.
			var copy = new int[actual.Count + 1];
			actual.CopyTo(copy, 1);
			Assert.Equal(expected, copy.Skip(1));
			foreach (var item in expected)
			{
				Assert.Equal(expected.IndexOf(item), actual.IndexOf(item));
			}
		}

		[Fact]
		public void EditsAgreeWithList()
		{
			var list = new List<int>();
			var gap = new GapBuffer<int>();
			// Both edit through IList<int>, so InsertRange, RemoveRange and AddRange, which IList
			// lacks, are called on each collection separately below.
			Action<Action<IList<int>>> both = edit => { edit(list); edit(gap); AssertSame(list, gap); };

			for (var i = 1; i <= 6; i++)
			{
				both(a => a.Add(i));
			}
			both(a => a.Insert(2, 10));
			both(a => a.Insert(0, 11));
			both(a => a.RemoveAt(4));
			both(a => a[5] = 12);
			// By now the list is 11,1,2,10,4,12,6: 3 went with RemoveAt(4), so this removes an
			// absent item and must leave both unchanged.
			both(a => a.Remove(3));
			list.InsertRange(3, new[] { 20, 21, 22 });
			gap.InsertRange(3, new[] { 20, 21, 22 });
			AssertSame(list, gap);
			list.InsertRange(1, Enumerable.Range(30, 3));
			gap.InsertRange(1, Enumerable.Range(30, 3));
			AssertSame(list, gap);
			list.RemoveRange(2, 4);
			gap.RemoveRange(2, 4);
			AssertSame(list, gap);
			list.AddRange(new[] { 40, 41 });
			gap.AddRange(new[] { 40, 41 });
			AssertSame(list, gap);

			// The gap holds cleared slots equal to default(int), which are not items.
			gap.Insert(1, 50);
			gap.RemoveAt(1);
			Assert.Equal(-1, gap.IndexOf(0));
			Assert.Equal(list.IndexOf(41, 5), gap.IndexOf(41, 5));

			gap.Clear();
			Assert.Empty(gap);
			// The initializer's Add runs after the constructor has taken 1, giving 1,2.
			Assert.Equal(new[] { 1, 2 }, new GapBuffer<int>(new[] { 1 }) { 2 });
		}

		[Fact]
		public void CapacityGrowsAndTrims()
		{
			var gap = new GapBuffer<string>();
			Assert.Equal(4, gap.Capacity);
			for (var i = 0; i < 5; i++)
			{
				gap.Insert(0, i.ToString());
			}
			// The fifth insert outgrows the default four slots, and growth is expected to reach
			// 10.
			Assert.Equal(10, gap.Capacity);
			// 4 is below the current count of 5.
			Assert.Throws<ArgumentOutOfRangeException>(() => gap.Capacity = 4);

			gap.TrimExcess();
			Assert.Equal(5, gap.Capacity);
			Assert.Equal(new[] { "4", "3", "2", "1", "0" }, gap);

			gap.Clear();
			gap.TrimExcess();
			// Trimming an empty buffer returns to the default capacity of 4, not 0.
			Assert.Equal(4, gap.Capacity);
		}

		[Fact]
		public void OutOfRangeThrows()
		{
			var gap = new GapBuffer<int> { 1, 2 };
			Assert.Throws<ArgumentOutOfRangeException>(() => gap[2]);
			Assert.Throws<ArgumentOutOfRangeException>(() => gap[-1] = 0);
			Assert.Throws<ArgumentOutOfRangeException>(() => gap.Insert(3, 0));
			Assert.Throws<ArgumentOutOfRangeException>(() => gap.RemoveAt(2));
			Assert.Throws<ArgumentOutOfRangeException>(() => gap.RemoveRange(1, 2));
			Assert.Throws<ArgumentNullException>(() => gap.InsertRange(0, null));
			// Two items starting at index 1 of a two-slot array do not fit.
			Assert.Throws<ArgumentException>(() => gap.CopyTo(new int[2], 1));
		}

		[Fact]
		public void DebugViewShowsItemsInOrder()
		{
			var gap = new GapBuffer<int> { 1, 3 };
			// Inserting 2 between 1 and 3 makes storage order differ from insertion order, and the
			// view must still show 1,2,3.
			gap.Insert(1, 2);
			Assert.Equal(new[] { 1, 2, 3 }, new CollectionDebugView<int>(gap).Items);
		}
	}
}
