/*
 * Parse failure that carries the CDT file line number. One constructor wraps an inner error with a
 * message, and the other uses a default message.
 */
namespace Obnevex.LibCDT.Exceptions
{
	public class CdtFileParseException : Exception
	{
		public CdtFileParseException(string message, int cdtLineNumber, Exception innerException) : base(message, innerException)
		{
			CdtLineNumber = cdtLineNumber;
		}
		public CdtFileParseException(int cdtLineNumber) : base("CDT parsing failed.")
		{
			CdtLineNumber = cdtLineNumber;
		}

		public int CdtLineNumber { get; }
    }
}
