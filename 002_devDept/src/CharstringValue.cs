/*
 * Holds the raw bytes of one charstring as a dictionary entry with an empty name, and rejects any
 * operator group other than Charstring.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CharstringValue : CffDictionaryEntry {
    private readonly IReadOnlyList<byte> bytes;
    private readonly bool isEmpty;

    public CharstringValue(CffDictionaryEntry.OperatorGroup group, IReadOnlyList<byte> data)
        : base(string.Empty, group) {
        if (group != CffDictionaryEntry.OperatorGroup.Charstring) {
            throw new ArgumentException(
                string.Format(StringTable.Get(-908894507), group));
        }

        // The list is kept by reference, so later changes to the caller's list show through
        // GetBytes.
        bytes = data;
    }

    public IReadOnlyList<byte> GetBytes() {
        return bytes;
    }

    public override bool IsEmpty() {
        return isEmpty;
    }

    public override string ToString() {
        return string.Format(StringTable.Get(-908894850), GetName(), GetBytes().Count);
    }
}
