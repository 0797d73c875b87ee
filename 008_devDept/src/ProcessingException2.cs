/*
 * Exception that carries only a message.
 */
using System;

internal sealed class ProcessingException2:Exception {
	public ProcessingException2(string a):base( a ) {
	}
}
