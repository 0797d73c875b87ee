/*
 * Maps the 3D mouse's virtual keys to localized display strings. KeyNameTable holds three static
 * arrays: the list of supported keys, a key-to-name table and a key-to-text table, each string
 * fetched from ResourceStrings when the type is first initialized. GetKeyText tries a direct slot
 * lookup before falling back to a linear scan, and returns an empty string for unknown keys.
 * GetKeyName always scans, and falls back to a resource string for unknown keys. KeyNameEntry and
 * KeyTextEntry are plain key/string pairs used as the table rows.
 */
using devDept.Eyeshot.Control.Mouse3D;

internal static class SpaceMouseKeyMap
{
    /// <summary>
    /// One row of KeyNames: a virtual key and its localized name, with public fields assigned by
    /// the object initializers in the table.
    /// </summary>
    public sealed class KeyNameEntry
    {
        public virtualKey Key;
        public string Name;
    }

    /// <summary>
    /// All tables are static fields initialized in textual order the first time any member is
    /// touched, so every ResourceStrings lookup below runs once at that moment.
    /// </summary>
    public static class KeyNameTable
    {
        /// <summary>
        /// Lists the 35 keys that have names, in the same order as KeyNames; the Invalid key is not
        /// part of this list.
        /// </summary>
        internal static virtualKey[] VirtualKeys =
        {
            virtualKey.V3DkMenu,
            virtualKey.V3DkFit,
            virtualKey.V3DkTop,
            virtualKey.V3DkLeft,
            virtualKey.V3DkRight,
            virtualKey.V3DkFront,
            virtualKey.V3DkBottom,
            virtualKey.V3DkBack,
            virtualKey.V3DkRollCw,
            virtualKey.V3DkRollCcw,
            virtualKey.V3DkIso1,
            virtualKey.V3DkIso2,
            virtualKey.V3Dk1,
            virtualKey.V3Dk2,
            virtualKey.V3Dk3,
            virtualKey.V3Dk4,
            virtualKey.V3Dk5,
            virtualKey.V3Dk6,
            virtualKey.V3Dk7,
            virtualKey.V3Dk8,
            virtualKey.V3Dk9,
            virtualKey.V3Dk10,
            virtualKey.V3DkEsc,
            virtualKey.V3DkAlt,
            virtualKey.V3DkShift,
            virtualKey.V3DkCtrl,
            virtualKey.V3DkRotate,
            virtualKey.V3DkPanzoom,
            virtualKey.V3DkDominant,
            virtualKey.V3DkPlus,
            virtualKey.V3DkMinus,
            virtualKey.V3DkSpinCw,
            virtualKey.V3DkSpinCcw,
            virtualKey.V3DkTiltCw,
            virtualKey.V3DkTiltCcw,
        };

        /// <summary>
        /// Computed from VirtualKeys during static initialization, so this declaration must stay
        /// below VirtualKeys; placed above it, the array would still be null and type
        /// initialization would throw. The value is 35 and is not recomputed if the array is later
        /// replaced.
        /// </summary>
        internal static uint KeyCount = (uint)VirtualKeys.Length;

        /// <summary>
        /// Key-to-name rows searched linearly by GetKeyName; each key appears once, so the first
        /// match is the only match.
        /// </summary>
        internal static KeyNameEntry[] KeyNames =
        {
            new KeyNameEntry { Key = virtualKey.V3DkMenu,          Name = ResourceStrings.GetString(984764588) },
            new KeyNameEntry { Key = virtualKey.V3DkFit,           Name = ResourceStrings.GetString(984764577) },
            new KeyNameEntry { Key = virtualKey.V3DkTop,           Name = ResourceStrings.GetString(984692231) },
            new KeyNameEntry { Key = virtualKey.V3DkLeft,          Name = ResourceStrings.GetString(984692343) },
            new KeyNameEntry { Key = virtualKey.V3DkRight,         Name = ResourceStrings.GetString(984692247) },
            new KeyNameEntry { Key = virtualKey.V3DkFront,         Name = ResourceStrings.GetString(984692135) },
            new KeyNameEntry { Key = virtualKey.V3DkBottom,        Name = ResourceStrings.GetString(984692159) },
            new KeyNameEntry { Key = virtualKey.V3DkBack,          Name = ResourceStrings.GetString(984764763) },
            new KeyNameEntry { Key = virtualKey.V3DkRollCw,        Name = ResourceStrings.GetString(984764754) },
            new KeyNameEntry { Key = virtualKey.V3DkRollCcw,       Name = ResourceStrings.GetString(984764737) },
            new KeyNameEntry { Key = virtualKey.V3DkIso1,          Name = ResourceStrings.GetString(984764788) },
            new KeyNameEntry { Key = virtualKey.V3DkIso2,          Name = ResourceStrings.GetString(984764777) },
            new KeyNameEntry { Key = virtualKey.V3Dk1,             Name = ResourceStrings.GetString(984768447) },
            new KeyNameEntry { Key = virtualKey.V3Dk2,             Name = ResourceStrings.GetString(984764770) },
            new KeyNameEntry { Key = virtualKey.V3Dk3,             Name = ResourceStrings.GetString(984764698) },
            new KeyNameEntry { Key = virtualKey.V3Dk4,             Name = ResourceStrings.GetString(984734157) },
            new KeyNameEntry { Key = virtualKey.V3Dk5,             Name = ResourceStrings.GetString(984764690) },
            new KeyNameEntry { Key = virtualKey.V3Dk6,             Name = ResourceStrings.GetString(984764682) },
            new KeyNameEntry { Key = virtualKey.V3Dk7,             Name = ResourceStrings.GetString(984764674) },
            new KeyNameEntry { Key = virtualKey.V3Dk8,             Name = ResourceStrings.GetString(984764730) },
            new KeyNameEntry { Key = virtualKey.V3Dk9,             Name = ResourceStrings.GetString(984764722) },
            new KeyNameEntry { Key = virtualKey.V3Dk10,            Name = ResourceStrings.GetString(984652807) },
            new KeyNameEntry { Key = virtualKey.V3DkEsc,           Name = ResourceStrings.GetString(984764714) },
            new KeyNameEntry { Key = virtualKey.V3DkAlt,           Name = ResourceStrings.GetString(984764892) },
            new KeyNameEntry { Key = virtualKey.V3DkShift,         Name = ResourceStrings.GetString(984764886) },
            new KeyNameEntry { Key = virtualKey.V3DkCtrl,          Name = ResourceStrings.GetString(984764874) },
            new KeyNameEntry { Key = virtualKey.V3DkRotate,        Name = ResourceStrings.GetString(984671802) },
            new KeyNameEntry { Key = virtualKey.V3DkPanzoom,       Name = ResourceStrings.GetString(984764927) },
            new KeyNameEntry { Key = virtualKey.V3DkDominant,      Name = ResourceStrings.GetString(984764908) },
            new KeyNameEntry { Key = virtualKey.V3DkPlus,          Name = ResourceStrings.GetString(984652931) },
            new KeyNameEntry { Key = virtualKey.V3DkMinus,         Name = ResourceStrings.GetString(984703788) },
            new KeyNameEntry { Key = virtualKey.V3DkSpinCw,        Name = ResourceStrings.GetString(984764902) },
            new KeyNameEntry { Key = virtualKey.V3DkSpinCcw,       Name = ResourceStrings.GetString(984764821) },
            new KeyNameEntry { Key = virtualKey.V3DkTiltCw,        Name = ResourceStrings.GetString(984764808) },
            new KeyNameEntry { Key = virtualKey.V3DkTiltCcw,       Name = ResourceStrings.GetString(984764863) },
        };

        /// <summary>
        /// Key-to-text rows for GetKeyText, 36 entries: the Invalid key first, then the same 35
        /// keys as VirtualKeys in the same order. Because Invalid takes slot 0, each other key sits
        /// one slot after its position in VirtualKeys.
        /// </summary>
        internal static KeyTextEntry[] KeyTexts =
        {
            new KeyTextEntry { Key = virtualKey.V3DkInvalid,       Text = ResourceStrings.GetString(984764850) },
            new KeyTextEntry { Key = virtualKey.V3DkMenu,          Text = ResourceStrings.GetString(984765023) },
            new KeyTextEntry { Key = virtualKey.V3DkFit,           Text = ResourceStrings.GetString(984765007) },
            new KeyTextEntry { Key = virtualKey.V3DkTop,           Text = ResourceStrings.GetString(984765052) },
            new KeyTextEntry { Key = virtualKey.V3DkLeft,          Text = ResourceStrings.GetString(984765037) },
            new KeyTextEntry { Key = virtualKey.V3DkRight,         Text = ResourceStrings.GetString(984764957) },
            new KeyTextEntry { Key = virtualKey.V3DkFront,         Text = ResourceStrings.GetString(984764940) },
            new KeyTextEntry { Key = virtualKey.V3DkBottom,        Text = ResourceStrings.GetString(984764991) },
            new KeyTextEntry { Key = virtualKey.V3DkBack,          Text = ResourceStrings.GetString(984764969) },
            new KeyTextEntry { Key = virtualKey.V3DkRollCw,        Text = ResourceStrings.GetString(984765145) },
            new KeyTextEntry { Key = virtualKey.V3DkRollCcw,       Text = ResourceStrings.GetString(984765130) },
            new KeyTextEntry { Key = virtualKey.V3DkIso1,          Text = ResourceStrings.GetString(984765174) },
            new KeyTextEntry { Key = virtualKey.V3DkIso2,          Text = ResourceStrings.GetString(984765158) },
            new KeyTextEntry { Key = virtualKey.V3Dk1,             Text = ResourceStrings.GetString(984765078) },
            new KeyTextEntry { Key = virtualKey.V3Dk2,             Text = ResourceStrings.GetString(984765061) },
            new KeyTextEntry { Key = virtualKey.V3Dk3,             Text = ResourceStrings.GetString(984765112) },
            new KeyTextEntry { Key = virtualKey.V3Dk4,             Text = ResourceStrings.GetString(984765103) },
            new KeyTextEntry { Key = virtualKey.V3Dk5,             Text = ResourceStrings.GetString(984765090) },
            new KeyTextEntry { Key = virtualKey.V3Dk6,             Text = ResourceStrings.GetString(984765265) },
            new KeyTextEntry { Key = virtualKey.V3Dk7,             Text = ResourceStrings.GetString(984765252) },
            new KeyTextEntry { Key = virtualKey.V3Dk8,             Text = ResourceStrings.GetString(984765307) },
            new KeyTextEntry { Key = virtualKey.V3Dk9,             Text = ResourceStrings.GetString(984765294) },
            new KeyTextEntry { Key = virtualKey.V3Dk10,            Text = ResourceStrings.GetString(984765213) },
            new KeyTextEntry { Key = virtualKey.V3DkEsc,           Text = ResourceStrings.GetString(984765203) },
            new KeyTextEntry { Key = virtualKey.V3DkAlt,           Text = ResourceStrings.GetString(984765184) },
            new KeyTextEntry { Key = virtualKey.V3DkShift,         Text = ResourceStrings.GetString(984765233) },
            new KeyTextEntry { Key = virtualKey.V3DkCtrl,          Text = ResourceStrings.GetString(984765216) },
            new KeyTextEntry { Key = virtualKey.V3DkRotate,        Text = ResourceStrings.GetString(984765392) },
            new KeyTextEntry { Key = virtualKey.V3DkPanzoom,       Text = ResourceStrings.GetString(984765378) },
            new KeyTextEntry { Key = virtualKey.V3DkDominant,      Text = ResourceStrings.GetString(984765423) },
            new KeyTextEntry { Key = virtualKey.V3DkPlus,          Text = ResourceStrings.GetString(984765339) },
            new KeyTextEntry { Key = virtualKey.V3DkMinus,         Text = ResourceStrings.GetString(984765323) },
            new KeyTextEntry { Key = virtualKey.V3DkSpinCw,        Text = ResourceStrings.GetString(984765370) },
            new KeyTextEntry { Key = virtualKey.V3DkSpinCcw,       Text = ResourceStrings.GetString(984765351) },
            new KeyTextEntry { Key = virtualKey.V3DkTiltCw,        Text = ResourceStrings.GetString(984765523) },
            new KeyTextEntry { Key = virtualKey.V3DkTiltCcw,       Text = ResourceStrings.GetString(984765564) },
        };

        /// <summary>
        /// Returns the text for vKey, or an empty string when no row matches.
        /// </summary>
        public static string GetKeyText(virtualKey vKey)
        {
            // Fast path that treats the key's numeric value n as a 1-based position and checks
            // slot n - 1. The bounds check keeps the index inside the 36-entry array: a value of
            // 36 reads slot 35, while 0 or anything above 36 skips straight to the scan.
            if (vKey > 0 && (uint)vKey <= KeyTexts.Length)
            {
                // The slot is used only if its stored key equals vKey, so when the table order
                // does not line up with the enum values the scan below still finds the right row.
                if (vKey == KeyTexts[(uint)vKey - 1].Key)
                    return KeyTexts[(uint)vKey - 1].Text;
            }

            // Fallback linear scan over all rows; returns the text of the first row whose key
            // matches.
            for (uint i = 0; i < KeyTexts.Length; i++)
            {
                if (KeyTexts[i].Key == vKey)
                    return KeyTexts[i].Text;
            }

            // Reached for any key with no row in KeyTexts; callers get an empty string rather than
            // null.
            return string.Empty;
        }

        /// <summary>
        /// Returns the localized name of vKey by scanning KeyNames from the start; unlike
        /// GetKeyText there is no direct slot lookup.
        /// </summary>
        public static string GetKeyName(virtualKey vKey)
        {
            for (uint i = 0; i < KeyNames.Length; i++)
            {
                if (KeyNames[i].Key == vKey)
                    return KeyNames[i].Name;
            }

            // Fallback for keys without a row, including the Invalid key, which KeyNames does not
            // list; unlike GetKeyText, this returns a resource string instead of an empty string.
            return ResourceStrings.GetString(984765544);
        }
    }

    /// <summary>
    /// One row of KeyTexts: a virtual key and its localized text, filled by the object initializers
    /// in the table.
    /// </summary>
    public sealed class KeyTextEntry
    {
        public virtualKey Key;
        public string Text;
    }
}
