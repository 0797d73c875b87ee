using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
internal static class ProfileDefaults
    {
    public static readonly byte DefaultDepth = 14;

    public static readonly byte? OptionalDepth = default;

    private static readonly bool legacyEnabled = false;

    private static readonly bool strictEnabled = true;

    private static readonly Command defaultAction =
        new Command(StringTable.GetString(873862773), new Action<CharStringCanvas>(ApplyDefaults));

    public static bool IsLegacyEnabled() {
        return legacyEnabled;
        }

    public static bool IsStrictEnabled() {
        return strictEnabled;
        }

    public static Command GetDefaultAction() {
        return defaultAction;
        }

    /// <summary>
    /// The default command action; it invalidates the canvas's context.
    /// </summary>
    public static void ApplyDefaults(CharStringCanvas a) {
        a.GetStack().Clear();
        }
    }
