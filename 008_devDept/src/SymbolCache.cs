using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal static class SymbolCache
{
    private static readonly Dictionary<string, Symbol> _symbols = new Dictionary<string, Symbol>(
                                                                                    comparer: StringComparer.OrdinalIgnoreCase);

    private static readonly object _sync = new object();
    private static readonly AssemblyMarker _loader = new AssemblyMarker();

    /// <summary>
    /// Lookups ignore case and run under one lock. A hit from the loader is cached; a miss is not
    /// cached, so the loader is asked again next time.
    /// </summary>
    public static bool TryGetSymbol(string name, out Symbol symbol)
    {
        symbol = null;
        lock (_sync)
        {
            if (_symbols.TryGetValue(
                                 key: name, 
                                 value: out symbol))
            {
                return true;
            }

            if (_loader.kfi(
                         name, 
                         out symbol))
            {
                _symbols[name] = symbol;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Goes to the loader directly and bypasses the name cache.
    /// </summary>
    public static Symbol GetSymbol(ByteReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException(paramName: ResourceStrings.GetString(984648096));
        }

        return _loader.kfh(reader);
    }
}
