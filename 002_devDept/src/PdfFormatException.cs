using System;
using System.Diagnostics;
using System.Runtime.Serialization;

#nullable disable
#pragma warning disable 1591

	/// <summary>Represents errors that occur during application execution.</summary>    
	[Serializable]
	internal sealed class PdfFormatException : System.Exception{
		/// <summary>
		/// Hidden from debugger displays, so read it through GetInfo. Only the two internal
		/// constructors set it. Every other constructor, including the serialization one, leaves it
		/// at its default value.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly ErrorInfo errorInfo;
        /// <summary>Initializes a new instance of the <see cref="T:System.Exception" /> class.</summary>
        public PdfFormatException()
		{
		}

        /// <summary>Initializes a new instance of the <see cref="T:System.Exception" /> class with a specified error message.</summary>
        /// <param name="message">The message that describes the error. </param>
        public PdfFormatException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="T:System.Exception" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.</summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException" /> parameter is not a null reference, the current exception is raised in a <see langword="catch" /> block that handles the inner exception.</param>
        public PdfFormatException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        internal PdfFormatException(string message, ErrorInfo token)
            : base(message)
        {
            this.errorInfo = token;
        }

        /// <summary>
        /// Like the two-argument form, but also keeps the underlying cause as InnerException.
        /// </summary>
        internal PdfFormatException(string message, ErrorInfo token, System.Exception innerException)
            : base(message, innerException)
        {
            this.errorInfo = token;
        }

        /// <summary>Initializes a new instance of the <see cref="T:System.Exception" /> class with serialized data.</summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        private PdfFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Returns the default value unless an internal constructor supplied details. The details
        /// are neither written to nor restored from serialized data, so a deserialized instance
        /// carries none.
        /// </summary>
        internal ErrorInfo GetInfo()
        {
            return this.errorInfo;
        }
    };

#pragma warning restore 1591
#nullable restore
