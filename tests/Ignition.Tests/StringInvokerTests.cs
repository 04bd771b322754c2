/*
 * Compiles C# snippets into typed delegates and checks parameters, caching, a class declared ahead
 * of the return statement, and compile errors that name the source file.
 */
using System;
using System.Linq.Expressions;
using Ignition.Text;
using Xunit;

namespace Ignition.Tests
{
	public class StringInvokerTests
	{
		static readonly string[] references = { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll" };

		[Fact]
		public void EvaluatesSnippets()
		{
			var invoker = new StringInvoker();
			var add = invoker.Evaluate<Func<int, int, object>>("return x * 10 + y;", "add.cs", references, Expression.Parameter(typeof(int), "x"), Expression.Parameter(typeof(int), "y"));
			// 3 * 10 + 2 gives 32.
			Assert.Equal(32, add(3, 2));
			// Identical code, name and parameters return the very same delegate, so the result is
			// cached.
			Assert.Same(add, invoker.Evaluate<Func<int, int, object>>("return x * 10 + y;", "add.cs", references, Expression.Parameter(typeof(int), "x"), Expression.Parameter(typeof(int), "y")));

			var code = "using System.Linq;\nclass Counter\n{\n\tpublic static int Sum(int n) { return Enumerable.Range(1, n).Sum(); }\n}\nreturn Counter.Sum(4);";
			Assert.Equal(10, invoker.Evaluate<Func<object>>(code, "class.cs", references)());
			// Only a line that starts with reference names an assembly.
			Assert.Equal(2, invoker.Evaluate<Func<object>>("int preference = 2; return preference;", "word.cs", references)());

			var error = Assert.Throws<StringInvoker.CodeCompilationException>(() => invoker.Evaluate<Func<object>>("return missing;", "broken.cs", references));
			Assert.Contains("broken.cs(1,", error.Message);
		}
	}
}
