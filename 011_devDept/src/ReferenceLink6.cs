/*
 * Keeps a reference id read from a command node and, on Reset, finds that element, stores it as
 * Primary or Secondary, and resets it too.
 */
using System.Collections.Generic;

internal sealed class ReferenceLink6 : Element2
{
    internal ReferenceNode2 Primary;
    internal ReferenceEntry Secondary;

    private int referenceId = -1;

    internal ReferenceLink6(CommandNode p, Dictionary<int, Element2> e, ref int c, bool s) : base(p.Index, p.Name, string.Empty,
        e, ref c, s)
    {
        this.referenceId = p.GetInt(0, 0);
    }

    internal override void Reset(Dictionary<int, Element2> e, bool s)
    {
        // An unknown id leaves both fields unchanged. The as-casts accept subclasses, and a type
        // matching neither leaves that field null.
        Element2 element = Element2.Find(this.referenceId, e);
        if (element != null)
        {
            this.Primary = element as ReferenceNode2;
            if (this.Primary != null)
            {
                this.Primary.Reset(e, s);
            }
            this.Secondary = element as ReferenceEntry;
            if (this.Secondary != null)
            {
                this.Secondary.Reset(e, s);
            }
        }
    }
}
