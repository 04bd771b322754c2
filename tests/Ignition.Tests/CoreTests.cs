/*
 * Exercises core helpers one test each: Benchmark timing output, the concurrent collection
 * extensions, Coroutine frame waits, EnumEx parsing, memberwise equality, MessageDispatcher
 * sharing one source across threads, delegate comparers, UriQuery and Xorshift.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ignition.Continuation;
using Xunit;

namespace Ignition.Tests
{
	public class CoreTests
	{
		[Fact]
		public void BenchmarkPrintsElapsed()
		{
			// Output is captured and restored in finally, so an exception inside the timed code
			// cannot leave the console redirected.
			var previous = Console.Out;
			var output = new StringWriter();
			var calls = 0;
			try
			{
				Console.SetOut(output);
				using (new Benchmark())
				{
				}
				Benchmark.Test(3, () => calls++);
				using (new Benchmark(false))
				{
				}
			}
			finally
			{
				Console.SetOut(previous);
			}
			Assert.Equal(3, calls);
			var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			// Three timed regions run but only two lines are expected, so one of them writes
			// nothing; each line is an hh:mm:ss value followed by milliseconds in parentheses.
			Assert.Equal(2, lines.Length);
			Assert.All(lines, a => Assert.Matches(@"^\d\d:\d\d:\d\d\.\d+ \(\d+ms\)$", a));
		}

		[Fact]
		public void ConcurrentExAddsRemovesAndPops()
		{
			var dictionary = new ConcurrentDictionary<string, int>();
			dictionary.Add("a", 1);
			// Adding an existing key overwrites its value instead of throwing.
			dictionary.Add("a", 2);
			Assert.Equal(2, dictionary["a"]);
			Assert.True(dictionary.Remove("a"));
			// The second Remove finds nothing and returns false.
			Assert.False(dictionary.Remove("a"));

			var stack = new ConcurrentStack<int>(new[] { 1, 2 });
			Assert.Equal(2, stack.Pop());
			Assert.Equal(1, stack.Pop());
			Assert.Throws<InvalidOperationException>(() => stack.Pop());
		}

		/// <summary>
		/// Each yielded number is the count of whole frames skipped before the iterator resumes.
		/// </summary>
		static IEnumerable<int> Steps(List<string> log)
		{
			log.Add("a");
			yield return 2;
			log.Add("b");
			yield return 0;
			log.Add("c");
		}

		/// <summary>
		/// The WaitWhile keeps the iterator paused as long as hold returns true, checked on each
		/// frame.
		/// </summary>
		static IEnumerable<WaitWhile> Held(List<string> log, Func<bool> hold)
		{
			log.Add("held");
			yield return frames => hold();
			log.Add("released");
		}

		[Fact]
		public void CoroutineWaitsFrames()
		{
			var log = new List<string>();
			var hold = true;
			using (var coroutine = new Coroutine())
			{
				coroutine.Add(Steps(log));
				coroutine.Add(Held(log, () => hold));
				var seen = new List<string>();
				for (var frame = 1; frame <= 7; frame++)
				{
					// hold turns false before frame 6's EnterFrame, so Held resumes and logs
					// released within that frame.
					if (frame == 6)
					{
						hold = false;
					}
					coroutine.EnterFrame();
					seen.Add(frame + ":" + string.Join(",", log));
					// Clearing after each frame makes every entry list only that frame's work.
					log.Clear();
				}
				// 2 resumes three frames after frame 1, and 0 on the next frame.
				Assert.Equal(new[] { "1:a,held", "2:", "3:", "4:b", "5:c", "6:released", "7:" }, seen);
			}
		}

		enum Color { Red, Green }

		[Fact]
		public void EnumExParses()
		{
			Assert.Equal(Color.Green, EnumEx.Parse<Color>("Green"));
			Assert.Equal(Color.Green, EnumEx.Parse<Color>("green", true));
			Assert.Throws<ArgumentException>(() => EnumEx.Parse<Color>("green"));
			Assert.Equal(Color.Green, EnumEx.Parse("blue", Color.Green));
			Assert.Equal(Color.Green, EnumEx.Parse((string)null, Color.Green));
			Assert.Equal(Color.Green, EnumEx.Parse("green", true, Color.Red));
			Assert.Equal(new[] { Color.Red, Color.Green }, EnumEx.GetValues<Color>());
		}

		class Point
		{
			public int X { get; set; }
			public string Name { get; set; }
		}

		[Fact]
		public void EquatableComparesMembers()
		{
			var a = new Point { X = 1, Name = "a" };
			// The expected hash XORs the member hashes; a null Name adds nothing, so the next line
			// expects X's hash alone.
			Assert.Equal(1.GetHashCode() ^ "a".GetHashCode(), Equatable.GetMemberwiseHashCode(a));
			Assert.Equal(1.GetHashCode(), Equatable.GetMemberwiseHashCode(new Point { X = 1 }));
			Assert.True(a.MemberwiseEquals(new Point { X = 1, Name = "a" }));
			Assert.False(a.MemberwiseEquals(new Point { X = 1, Name = "b" }));
			// The filter keeps only the member named X, so the differing Names are ignored.
			Assert.True(a.MemberwiseEquals(new Point { X = 1, Name = "b" }, p => p.Name == "X"));
			Assert.False(a.MemberwiseEquals(null));
		}

		[Fact]
		public void MessageDispatcherSharesItems()
		{
			// Declared before the thread so its lambda can capture it; it is assigned before
			// Source starts the thread.
			MessageDispatcher<int> dispatcher = null;
			var seen = new ConcurrentQueue<int>();
			var waiter = new Thread(() =>
			{
				foreach (var item in dispatcher.GetListener())
				{
					seen.Enqueue(item);
					if (item == 2)
					{
						break;
					}
				}
			});
			// The waiter starts once the listener drives the source, and 1 repeats until it sees one.
			dispatcher = new MessageDispatcher<int>(Source(waiter, seen));

			// Enumerating here drives Source, which starts the waiter on the first MoveNext.
			var listened = dispatcher.GetListener().ToList();

			Assert.True(waiter.Join(5000));
			// Once both listeners are done, no thread is left listening.
			Assert.Null(dispatcher.ListeningThread);
			Assert.Equal(2, listened.Last());
			Assert.Equal(2, seen.Last());
			Assert.All(seen, a => Assert.Contains(a, new[] { 1, 2 }));
		}

		static IEnumerable<int> Source(Thread waiter, ConcurrentQueue<int> seen)
		{
			waiter.Start();
			while (seen.IsEmpty)
			{
				yield return 1;
				Thread.Sleep(10);
			}
			yield return 2;
			// Keeps the source open until the waiter has received 2, bounded at five seconds.
			SpinWait.SpinUntil(() => seen.Contains(2), 5000);
		}

		[Fact]
		public void ComparersServeCollections()
		{
			// The hash lower-cases each string to agree with the case-insensitive equality, so a
			// and A collapse to one entry.
			var set = new HashSet<string>(new[] { "a", "A", "b" }, new InstantEqualityComparer<string>((x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase), a => a.ToLowerInvariant().GetHashCode()));
			Assert.Equal(2, set.Count);

			var comparer = new InstantComparer<int>((x, y) => x.CompareTo(y));
			var items = new List<int> { 2, 3, 1 };
			items.Sort(comparer);
			Assert.Equal(new[] { 1, 2, 3 }, items);
			// Reverse makes the same comparer sort descending.
			comparer.Reverse = true;
			items.Sort(comparer);
			Assert.Equal(new[] { 3, 2, 1 }, items);
		}

		[Fact]
		public void UriQueryParses()
		{
			var query = new UriQuery(new Uri("http://localhost/?a=1&flag&b=x%20y"));
			Assert.Equal("1", query["a"]);
			// A key without = maps to null, and ToString writes it back as flag=; values stay
			// percent-encoded.
			Assert.Null(query["flag"]);
			Assert.Equal("x%20y", query["b"]);
			Assert.Equal("a=1&flag=&b=x%20y", query.ToString());
		}

		[Fact]
		public void XorshiftRepeatsItsSeed()
		{
			var first = new Xorshift(42);
			var second = new Xorshift(42);
			Assert.Equal(Enumerable.Range(0, 5).Select(_ => first.Next()).ToArray(), Enumerable.Range(0, 5).Select(_ => second.Next()).ToArray());
			// The upper bound is exclusive: Next(5, 10) stays within 5 to 9.
			Assert.All(Enumerable.Range(0, 100).Select(_ => first.Next(5, 10)), a => Assert.InRange(a, 5, 9));
		}
	}
}
