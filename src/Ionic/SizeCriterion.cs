/*
 * Tests a file's length on disk, or a zip entry's uncompressed size, against Size using the chosen
 * comparison operator.
 */
using System;
using System.Text;
using System.IO;

namespace Ionic
{
	internal class SizeCriterion : SelectionCriterion
	{
		internal ComparisonOperator Operator;
		internal Int64 Size;

		public override String ToString()
		{
			var sb = new StringBuilder();
			sb.Append("size ")
				.Append(EnumUtil.GetDescription(Operator))
				.Append(" ")
				.Append(Size.ToString());
			return sb.ToString();
		}

		internal override bool Evaluate(String filename)
		{
			// FileInfo.Length throws if the file does not exist, so callers get that exception
			// rather than false.
			var fi = new FileInfo(filename);
			return _Evaluate(fi.Length);
		}
		private bool _Evaluate(Int64 Length)
		{
			Boolean result = false;
			switch (Operator)
			{
				case ComparisonOperator.GreaterThanOrEqualTo:
					result = Length >= Size;
					break;
				case ComparisonOperator.GreaterThan:
					result = Length > Size;
					break;
				case ComparisonOperator.LesserThanOrEqualTo:
					result = Length <= Size;
					break;
				case ComparisonOperator.LesserThan:
					result = Length < Size;
					break;
				case ComparisonOperator.EqualTo:
					result = Length == Size;
					break;
				case ComparisonOperator.NotEqualTo:
					result = Length != Size;
					break;
				default:
					// Any operator outside the six listed fails rather than matching nothing.
					throw new ArgumentException("Operator");
			}
			return result;
		}

		internal override bool Evaluate(Ionic.Zip.ZipEntry entry)
		{
			// Entries are judged by uncompressed size, not stored size.
			return _Evaluate(entry.UncompressedSize);
		}
	}
}
