/*
 * The exception type for zip-library errors, with the standard exception constructors; the
 * protected one restores an instance during runtime serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Ionic.Zip
{
	[Serializable]
	[System.Runtime.InteropServices.GuidAttribute("ebc25cf6-9120-4283-b972-0e5520d00006")]
	public class ZipException : Exception
	{
		public ZipException() : base() { }
		public ZipException(System.String message) : base(message) { }
		public ZipException(System.String message, System.Exception innerException) : base(message, innerException) { }
		protected ZipException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
