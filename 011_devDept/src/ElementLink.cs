/*
 * Reads a record that links an owner element to a placement element. Reset drives it in three
 * stages. The first call parses the two referenced ids out of Text, and a later call looks them up
 * in the shared id-to-element dictionary and stores typed references. Once both are found, further
 * calls only mark the element visited. Each call advances at most one stage, so callers must call
 * Reset until Kind reaches Resolved.
 */
using System;
using System.Collections.Generic;

#nullable disable
internal sealed class ElementLink : Element2
{
    /// <summary>
    /// Stays null until a Parsed-stage Reset finds an element of type PairedLink under ownerId.
    /// </summary>
    internal PairedLink ownerRef;
    internal PlacementEntity targetRef;
    /// <summary>
    /// Parsed in the Unparsed stage; -1 when the field is not an integer.
    /// </summary>
    private int ownerId;
    private int targetId;

    internal ElementLink(
      int a,
      string b,
      string c,
      Dictionary<int, Element2> d,
      ref int e,
      bool f)
      : base(a, b, c, d, ref e, f)
    {
        this.ownerRef = (PairedLink) null;
        this.targetRef = (PlacementEntity) null;
        // Advances the record one stage straight after the base constructor has run.
        this.Reset(d, f);
    }

    internal override void Reset(
      Dictionary<int, Element2> a,
      bool b)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                string remaining = this.Text;
                // Removes every '(' and then every ')', one at a time, so the fields are split
                // from a flat string.
                int openIndex = remaining.IndexOf('(');
                while (openIndex > -1)
                {
                    remaining = remaining.Remove(openIndex, 1);
                    openIndex = remaining.IndexOf('(');
                }
                int closeIndex;
                for (closeIndex = remaining.IndexOf(')'); closeIndex > -1; closeIndex = remaining.IndexOf(')'))
                    remaining = remaining.Remove(closeIndex, 1);
                string ownerField = string.Empty;
                // Takes the first comma field off remaining. Trim and Remove(0, 1) then drop the
                // whitespace and the leading character, so ' #12' gives 12. An empty trimmed field
                // makes Remove throw.
                StepValueHelper.SplitTopLevelComma(ref remaining, ref ownerField);
                string trimmedOwnerField = ownerField.Trim();
                string ownerIdText = trimmedOwnerField.Remove(0, 1);
                int parsedOwnerId;
                if (int.TryParse(ownerIdText, out parsedOwnerId))
                    this.ownerId = parsedOwnerId;
                else
                    this.ownerId = -1;
                string targetField = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref remaining, ref targetField);
                string trimmedTargetField = targetField.Trim();
                string targetIdText = trimmedTargetField.Remove(0, 1);
                int parsedTargetId;
                if (int.TryParse(targetIdText, out parsedTargetId))
                    this.targetId = parsedTargetId;
                else
                    this.targetId = -1;
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            // The type casts yield null on a mismatch; the state moves on to Resolved only when
            // both references are found.
            case ParseState2.Parsed:
                this.ownerRef = Element2.Find(this.ownerId, a) as PairedLink;
                this.targetRef = Element2.Find(this.targetId, a) as PlacementEntity;
                if (this.ownerRef != null && this.targetRef != null)
                    this.Kind = ParseState2.Resolved;
                break;
            // Once resolved, each further Reset only sets Visited.
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }
}
