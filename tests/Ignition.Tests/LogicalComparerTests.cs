/*
 * Digit runs compare by value and letters ignore case, so a02b, whose 02 equals A2's 2, follows A2
 * and a10 follows both; null equals an empty string.
 */
using System;
using Xunit;

namespace Ignition.Tests
{
	public class LogicalComparerTests
	{
		[Fact]
		public void SortsLogically()
		{
			var items = new[] { "a10", "b", "A2", "a1", "a02b" };
			var comparer = new LogicalComparer();
			Array.Sort(items, comparer);
			Assert.Equal(new[] { "a1", "A2", "a02b", "a10", "b" }, items);

			comparer.IsDescending = true;
			Array.Sort(items, comparer);
			Assert.Equal(new[] { "b", "a10", "a02b", "A2", "a1" }, items);

			Assert.Equal(0, comparer.Compare(null, ""));
			Assert.True(new LogicalComparer().Compare(null, "a") < 0);
		}
	}
}
