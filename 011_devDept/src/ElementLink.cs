using System;
using System.Collections.Generic;

#nullable disable
/// <summary>
/// Links an owner to a placement by id. Every parenthesis is stripped first so nested groups
/// flatten into plain fields.
/// </summary>
internal sealed class ElementLink : Element2
{
    internal PairedLink ownerRef;
    internal PlacementEntity targetRef;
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
                string text = this.Text;
                int num1 = text.IndexOf('(');
                while (num1 > -1)
                {
                    text = text.Remove(num1, 1);
                    num1 = text.IndexOf('(');
                }
                int num2;
                for (num2 = text.IndexOf(')'); num2 > -1; num2 = text.IndexOf(')'))
                    text = text.Remove(num2, 1);
                string txa1 = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref text, ref txa1);
                string str1 = txa1.Trim();
                string txa2 = str1.Remove(0, 1);
                int result1;
                // An id that fails to parse becomes -1, which then fails to resolve.
                if (int.TryParse(txa2, out result1))
                    this.ownerId = result1;
                else
                    this.ownerId = -1;
                string txa3 = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref text, ref txa3);
                string str2 = txa3.Trim();
                string txa4 = str2.Remove(0, 1);
                int result2;
                if (int.TryParse(txa4, out result2))
                    this.targetId = result2;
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
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }
}
