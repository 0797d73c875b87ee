/*
 * An exception that carries an ErrorContext value alongside its message. Only the two internal
 * constructors set that value, and GetDetails hands it back to the code that catches the
 * exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace devDept.Eyeshot.Control
{
	[Serializable()]
	internal sealed class DetailedException : Exception
	{
		#region Initialization

		public DetailedException() : base()
		{
		}

		public DetailedException(string message) : base(message)
		{
		}

		public DetailedException(string message, Exception inner) : base(message, inner)
		{
		}

		internal DetailedException(string message, ErrorContext type) : base(message)
		{
			this.errorContext = type;
		}

		internal DetailedException(string message, ErrorContext type, Exception inner) : base(message, inner)
		{
			this.errorContext = type;
		}

		protected DetailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		#endregion

		#region Fields

		/// <summary>
		/// Hidden from debugger views. Being readonly, it is fixed at construction, so it keeps its
		/// default value when a public constructor is used.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ErrorContext errorContext;

		#endregion

		#region Methods

		internal ErrorContext GetDetails()
		{
			return this.errorContext;
		}

		#endregion
	}
}
