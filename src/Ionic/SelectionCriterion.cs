/*
 * Base for filters that test a file path or a zip entry; trace output is compiled in only when
 * TRACE is defined.
 */
using System;

namespace Ionic
{
	internal abstract class SelectionCriterion
	{
		internal abstract bool Evaluate(String filename);

		internal abstract bool Evaluate(Ionic.Zip.ZipEntry entry);

		[System.Diagnostics.Conditional("TRACE")]
		protected void CriterionTrace(string format, params object[] args)
		{
			Console.WriteLine("  " + format, args);
		}
	}
}
