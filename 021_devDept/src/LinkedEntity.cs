/*
 * Stores an index read from the record and, once ResolveState runs, the element at that index if
 * it is a ReferenceBinding.
 */
using System.Collections;

internal sealed class LinkedEntity : Element2
{
    private ReferenceBinding binding;
    private int referenceIndex = -1;

    internal LinkedEntity(ConfigRecord record, Hashtable table)
        : base(record.Handle, record.OwnerHandle, string.Empty, table)
    {
        binding = null;
        referenceIndex = record.GetValue(0, 0);
    }

    internal override void ResolveState()
    {
        // Any other element type leaves binding null.
        Element2 element = FindElement(referenceIndex, Elements);
        if (element != null)
            binding = element as ReferenceBinding;
    }
}
