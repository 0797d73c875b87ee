/*
 * Parses a record holding two references and resolves them in the staged Reset pattern. The first
 * call reads firstId and secondId from Text. A later call looks both up in the shared element
 * dictionary, requiring a ReferenceResolver for the first and accepting any element for the
 * second. ToString prefixes Tag with a fixed resource string.
 */
using System;
using System.Collections.Generic;

#nullable disable
internal sealed class PairReference : Element2
{
    private int firstId;
    private int secondId;
    internal ReferenceResolver firstTarget;
    internal Element2 secondTarget;

    internal PairReference(
      int id,
      string title,
      string text,
      Dictionary<int, Element2> elements,
      ref int nextId,
      bool flag)
      : base(id, title, text, elements, ref nextId, flag)
    {
        this.firstId = -1;
        this.secondId = -1;
        this.firstTarget = (ReferenceResolver) null;
        this.Reset(elements, flag);
    }

    internal override void Reset(
      Dictionary<int, Element2> elements,
      bool flag)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                string remainingText = this.Text;
                string skippedField = string.Empty;
                int parsedId = -1;
                // The first comma field is skipped; the second field, with its leading character
                // dropped, gives the candidate first id.
                StepValueHelper.SplitTopLevelComma(ref remainingText, ref skippedField);
                string trimmedSkipped = skippedField.Trim();
                string nextField = trimmedSkipped.Remove(0, 1);
                StepValueHelper.SplitTopLevelComma(ref remainingText, ref nextField);
                string trimmedField = nextField.Trim();
                string idText = trimmedField.Remove(0, 1);
                int.TryParse(idText, out parsedId);
                // A zero id, which TryParse also produces on failure, makes the loop read further
                // fields until one is non-zero. For fields 'x, #0, #0, #9, #4' firstId is 9 and
                // secondId is 4. The loop only ends on a non-zero field.
                if (parsedId != 0)
                {
                    this.firstId = parsedId;
                }
                else
                {
                    do
                    {
                        StepValueHelper.SplitTopLevelComma(ref remainingText, ref idText);
                        idText = idText.Trim();
                        idText = idText.Remove(0, 1);
                        int.TryParse(idText, out parsedId);
                    }
                    while (parsedId.Equals(0));
                    this.firstId = parsedId;
                }
                StepValueHelper.SplitTopLevelComma(ref remainingText, ref idText);
                string trimmedSecond = idText.Trim();
                string secondIdText = trimmedSecond.Remove(0, 1);
                // secondId takes whatever TryParse yields, so a non-numeric field gives 0, not the
                // -1 set in the constructor.
                int.TryParse(secondIdText, out parsedId);
                this.secondId = parsedId;
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                this.firstTarget = Element2.Find(this.firstId, elements) as ReferenceResolver;
                this.secondTarget = Element2.Find(this.secondId, elements);
                // Both targets must be found for the state to advance; otherwise a later Reset
                // retries the lookup.
                if (this.firstTarget == null || this.secondTarget == null)
                    break;
                this.Visited = true;
                this.Kind = ParseState2.Resolved;
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    public override string ToString() => StringResources.GetString(923144546) + this.Tag;
}
