/*
 * Element that refers to another element by index. The constructor reads that index with
 * command.GetInt(0, 0). Reset resolves it through the element dictionary, keeps the result as
 * target and resets that element with the same dictionary and flag.
 */
using System.Collections.Generic;
using System;

#nullable disable
internal sealed class ReferenceNode4 : Element2
{
    internal ReferenceLink6 target;
    private int targetIndex = -1;

    internal ReferenceNode4(
      CommandNode command,
      Dictionary<int, Element2> elements,
      ref int position,
      bool flag)
      : base(command.Index, command.Name, string.Empty, elements, ref position, flag)
    {
        this.targetIndex = command.GetInt(0, 0);
    }

    internal override void Reset(
      Dictionary<int, Element2> elements,
      bool flag)
    {
        // When no element has that index, Reset returns and target keeps its previous value.
        Element2 element = Element2.Find(this.targetIndex, elements);
        if (element == null)
            return;
        this.target = element as ReferenceLink6;
        this.target.Reset(elements, flag);
    }
}
