namespace Obnevex.LibCDT;

/// <summary>
/// Ordered list of the components or operations read from a CDT file.
/// </summary>
public class CDTList<T> : List<T>
{
}
