using System;
using Ignition.Text;

namespace Example
{
	/// <summary>
	/// Evaluates each argument as a C# snippet and prints its result.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			foreach (var code in args)
			{
				try
				{
					// The dynamic result makes this program reference System.Core and Microsoft.CSharp,
					// which the default references hand on to the snippet's dynamic TempMain.
					dynamic result = StringInvoker.Default.Evaluate<Func<dynamic>>(code, "snippet.cs")();
					Console.WriteLine(result);
				}
				catch (StringInvoker.CodeCompilationException ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
		}
	}
}
