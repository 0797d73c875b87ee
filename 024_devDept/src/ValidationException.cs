/*
 * Sealed exception type whose only data is the message passed to Exception.
 */
using System;

internal sealed class ValidationException : global::System.Exception {
    public ValidationException(string a) : base(a)
    {
    }
}
