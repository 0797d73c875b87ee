/*
 * Holds two mutable ints as a value type. ToString renders them as "(first;second)", for example
 * (3;-4), and debuggers hide both fields.
 */
using System.Diagnostics;
internal struct IntValuePair { [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int FirstValue; [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int SecondValue; public IntValuePair(int firstValue, int secondValue) { this.FirstValue = firstValue; this.SecondValue = secondValue; } public override string ToString() { return string.Format(@"({0};{1})", new object[] { this.FirstValue, this.SecondValue}); } }
