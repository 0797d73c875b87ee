/*
 * Holds locale settings as public fields: a numeric id, a name, decimal, group, date, time and
 * list separators, a currency, a language and a code page.
 */
using System.Diagnostics;

/// <summary>
/// In a default instance the Name, Currency and Language strings are null, and the numeric and char
/// fields are zero.
/// </summary>
internal struct LocaleInfoBlock
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Lcid;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public string Name;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char DecimalSeparator;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char GroupSeparator;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char DateSeparator;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char TimeSeparator;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public string Currency;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public string Language;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint CodePage;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char ListSeparator;
}
