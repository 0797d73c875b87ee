using System.Collections.Generic;

/// <summary>
/// Record that refers to one <see cref="ReferenceEntry"/> (the colour record it styles with),
/// read from the command's first integer and resolved in <see cref="Reset"/>.
/// </summary>
internal sealed class ReferenceNode2 : Element2
{
    internal ReferenceEntry Entry;

    private int entryId = -1;

    internal ReferenceNode2(CommandNode command, Dictionary<int, Element2> elements, ref int position, bool flag)
        : base(command.Index, command.Name, string.Empty, elements, ref position, flag)
    {
        this.entryId = command.GetInt(0, 0);
    }

    internal override void Reset(Dictionary<int, Element2> elements, bool flag)
    {
        // An id that resolves to no entry leaves Entry as it was.
        Element2 element = Element2.Find(this.entryId, elements);
        if (element == null)
            return;
        this.Entry = element as ReferenceEntry;
        if (this.Entry != null)
            this.Entry.Reset(elements, flag);
    }
}
