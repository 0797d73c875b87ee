using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal static class ToolDefaults
{
    public static readonly byte DefaultCode = 14;
    public static readonly byte? DefaultOverride = default(byte?);
    private static readonly bool _legacyMode = false;
    private static readonly bool _defaultVisible = true;
    private static readonly NamedHandler _defaultBinding = new NamedHandler(ResourceStrings.GetString(984688132), ApplyDefaults);

    #region Property Methods

    public static bool IsLegacyMode()
	{
	    return _legacyMode;
	}

    public static bool IsDefaultVisible()
	{
	    return _defaultVisible;
	}

    public static NamedHandler GetDefaultBinding()
    {
        return _defaultBinding;
    }

    #endregion

    public static void ApplyDefaults(ItemIndex item)
    {
        item.GetPrimaryBuffer().jok();
    }
}
