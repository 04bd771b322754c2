/*
 * Checks that InvokeMethod chooses an overload from the runtime types of the arguments, that
 * properties are set and read by name, that a void method returns null, and that
 * MissingMethodException is thrown when no overload fits.
 */
using System;
using Ignition.Reflection;
using Xunit;

namespace Ignition.Tests
{
	public class DynamicInvokeTests
	{
		/// <summary>
		/// Overloads come in pairs, so each call below must choose between two candidates by
		/// argument type.
		/// </summary>
		public class Target
		{
			public string Name { get; set; }
			public int Calls { get; private set; }
			public string Add(int x, int y) { return "int " + (x + y); }
			public string Add(string x, string y) { return "string " + x + y; }
			public string Pick(string x, int y) { return "int"; }
			public string Pick(string x, DateTime y) { return "date"; }
			public string Join(object x, string y) { return "object"; }
			public string Join(string x, string y) { return "string"; }
			public void Touch() { Calls++; }
		}

		[Fact]
		public void InvokesByArgumentTypes()
		{
			var target = new Target();
			Assert.Equal("int 3", target.InvokeMethod("Add", 1, 2));
			Assert.Equal("string ab", target.InvokeMethod<string>("Add", "a", "b"));
			Assert.Equal("int 5", target.InvokeMethod("Add", 2, 3));
			// With a null argument the overload whose other parameters fit wins.
			Assert.Equal("int", target.InvokeMethod("Pick", null, 1));
			// An exact type ranks above one it is only assignable to.
			Assert.Equal("string", target.InvokeMethod("Join", "a", null));

			Assert.Equal("x", target.SetProperty("Name", "x"));
			Assert.Equal("x", target.Name);
			Assert.Equal("x", target.GetProperty<string>("Name"));
			Assert.Null(target.InvokeMethod("Touch"));
			// Calls has a private setter yet reads by name; the int comes back as object.
			Assert.Equal(1, target.GetProperty("Calls"));

			Assert.Throws<MissingMethodException>(() => target.InvokeMethod("Missing"));
			// long arguments match neither Add, since neither overload takes long.
			Assert.Throws<MissingMethodException>(() => target.InvokeMethod("Add", 1L, 2L));
		}
	}
}
