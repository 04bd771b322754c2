/*
 * Evaluates SizeCriterion for every ComparisonOperator against a 10-byte temporary file and
 * against that file's entry in a zip, then checks its text form and the ArgumentException for an
 * undefined operator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic;
using Ionic.Zip;
using Xunit;

namespace Ignition.Tests
{
	public class SizeCriterionTests
	{
		[Fact]
		public void ComparesFilesAndEntries()
		{
			// What each operator gives for a 10 byte file against the sizes 9, 10 and 11.
			var expected = new Dictionary<ComparisonOperator, bool[]> {
				{ ComparisonOperator.GreaterThan, new[] { true, false, false } },
				{ ComparisonOperator.GreaterThanOrEqualTo, new[] { true, true, false } },
				{ ComparisonOperator.LesserThan, new[] { false, false, true } },
				{ ComparisonOperator.LesserThanOrEqualTo, new[] { false, true, true } },
				{ ComparisonOperator.EqualTo, new[] { false, true, false } },
				{ ComparisonOperator.NotEqualTo, new[] { true, false, true } },
			};
			var fileName = Path.GetTempFileName();
			var zipName = fileName + ".zip";
			File.WriteAllBytes(fileName, new byte[10]);
			try
			{
				using (var zip = new ZipFile())
				{
					zip.AddFile(fileName, "");
					zip.Save(zipName);
				}
				using (var zip = new ZipFile(zipName))
				{
					// The file went in with an empty directory path, so its entry is found by bare
					// name.
					var entry = zip[Path.GetFileName(fileName)];
					foreach (var pair in expected)
					{
						for (var i = 0; i < 3; i++)
						{
							// Size runs 9, 10, 11, matching the columns; with GreaterThan and 9,
							// the 10-byte file gives true.
							var criterion = new SizeCriterion { Operator = pair.Key, Size = 9 + i };
							Assert.Equal(pair.Value[i], criterion.Evaluate(fileName));
							Assert.Equal(pair.Value[i], criterion.Evaluate(entry));
						}
					}
				}
				// The text is size, then the same symbol the operator's Description attribute
				// holds, then the number.
				Assert.Equal("size >= 10", new SizeCriterion { Operator = ComparisonOperator.GreaterThanOrEqualTo, Size = 10 }.ToString());
				Assert.Equal("size != 3", new SizeCriterion { Operator = ComparisonOperator.NotEqualTo, Size = 3 }.ToString());
				Assert.Throws<ArgumentException>(() => new SizeCriterion { Operator = (ComparisonOperator)99 }.Evaluate(fileName));
			}
			finally
			{
				// Both temp files are deleted even if an assertion fails.
				File.Delete(fileName);
				File.Delete(zipName);
			}
		}
	}
}
