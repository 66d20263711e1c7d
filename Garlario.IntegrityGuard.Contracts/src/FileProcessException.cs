/*
 * Exception type for failures while processing files, offering the usual set of exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IntegrityGuard.Contracts
{
	[Serializable]
	public class FileProcessException : Exception
	{
		public FileProcessException()
		{
		}

		public FileProcessException(string message)
			: base(message)
		{
		}

		public FileProcessException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Rebuilds the exception from serialized data, which [Serializable] exceptions need in
		/// order to be deserialized.
		/// </summary>
		protected FileProcessException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
