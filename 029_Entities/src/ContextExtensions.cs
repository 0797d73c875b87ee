/// <summary>
/// Reads and writes a Bounds kept under typeof(Bounds) in an Element's or BaseContext's properties.
/// An Element without its own Bounds falls back to its context's, which is created and stored on
/// first read.
/// </summary>
internal static class ContextExtensions
{
    /// <summary>
    /// Cloning leaves a Bounds inherited from the context untouched, so only the element gets the
    /// edited copy.
    /// </summary>
    public static Element Configure(this Element a, System.Action<Bounds> b) { Bounds c = a.GetOrCreate().Clone(); b.Invoke(c); a.GetProperties()[typeof(Bounds)] = c; return a; }
    public static void Configure(this BaseContext a, System.Action<Bounds> b) { Bounds c = a.GetOrCreate().Clone(); b.Invoke(c); a.GetProperties()[typeof(Bounds)] = c; }


    public static Element Configure(this Element a, Bounds b) { a.GetProperties()[typeof(Bounds)] = b; return a; }
    public static void Configure(this BaseContext a, Bounds b) { a.GetProperties()[typeof(Bounds)] = b; }

    /// <summary>
    /// An entry under that key that is not a Bounds counts as missing.
    /// </summary>
    public static Bounds GetOrCreate(this Element a) => !a.GetProperties().TryGetValue(typeof(Bounds), out object b) || !(b is Bounds c) ? a.GetContext().GetOrCreate() : c;
    public static Bounds GetOrCreate(this BaseContext a) { Bounds c; if (a.GetProperties().TryGetValue(typeof(Bounds), out object b) && b is Bounds d) return d; else { c = new Bounds(); a.GetProperties()[typeof(Bounds)] = c; return c; } }
}
