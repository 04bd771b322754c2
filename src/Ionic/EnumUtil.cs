using System;
using System.ComponentModel;

namespace Ionic
{
	internal static class EnumUtil
	{
		/// <summary>
		/// Gives the text of the member's Description attribute.
		/// </summary>
		internal static string GetDescription(Enum value)
		{
			var field = value.GetType().GetField(value.ToString());
			var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes[0].Description;
		}
	}
}
