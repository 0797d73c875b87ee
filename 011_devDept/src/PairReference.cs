using System;
using System.Collections.Generic;

#nullable disable
/// <summary>
/// References two records by id. Parse results use 0 and -1 as unset.
/// </summary>
internal sealed class PairReference : Element2
{
    private int firstId;
    private int secondId;
    internal ReferenceResolver firstTarget;
    internal Element2 secondTarget;

    internal PairReference(
      int a,
      string b,
      string c,
      Dictionary<int, Element2> d,
      ref int e,
      bool f)
      : base(a, b, c, d, ref e, f)
    {
        this.firstId = -1;
        this.secondId = -1;
        this.firstTarget = (ReferenceResolver) null;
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
                string text1 = this.Text;
                string txa1 = string.Empty;
                int result = -1;
                StepValueHelper.SplitTopLevelComma(ref text1, ref txa1);
                string str1 = txa1.Trim();
                // The first field is dropped; for each later field the leading character is
                // removed before parsing.
                string txa2 = str1.Remove(0, 1);
                StepValueHelper.SplitTopLevelComma(ref text1, ref txa2);
                string str2 = txa2.Trim();
                string txa3 = str2.Remove(0, 1);
                int.TryParse(txa3, out result);
                // A zero parse, whether a failed parse or a literal 0, keeps reading further
                // fields until a nonzero id appears. If no later field ever parses to a nonzero
                // id, this loop does not finish.
                if (result != 0)
                {
                    this.firstId = result;
                }
                else
                {
                    do
                    {
                        StepValueHelper.SplitTopLevelComma(ref text1, ref txa3);
                        txa3 = txa3.Trim();
                        txa3 = txa3.Remove(0, 1);
                        int.TryParse(txa3, out result);
                    }
                    while (result.Equals(0));
                    this.firstId = result;
                }
                StepValueHelper.SplitTopLevelComma(ref text1, ref txa3);
                string str3 = txa3.Trim();
                string txa4 = str3.Remove(0, 1);
                int.TryParse(txa4, out result);
                this.secondId = result;
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                this.firstTarget = Element2.Find(this.firstId, a) as ReferenceResolver;
                this.secondTarget = Element2.Find(this.secondId, a);
                // Moves to fxy only when both targets resolve with the right types; otherwise the
                // next pass tries again.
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
