using System;

/// <summary>
/// LoopRef parses in two steps: Initial reads the target reference and a trailing flag, and Parsed
/// resolves the target as a ReferenceList2.
/// </summary>
internal sealed class LoopRef : Element2 {
    internal ReferenceList2 Target;
    private bool isFlagged;
    private int targetId;

    internal LoopRef(int id, string rec, string rec2,
            System.Collections.Generic.Dictionary<int, Element2> elements,
            ref int position, bool resolve)
            : base(id, rec, rec2, elements, ref position, resolve) {
        this.targetId = -1;
        this.Target = null;
        this.isFlagged = false;
        this.Reset(elements, resolve);
    }

    internal override void Reset(
            System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve) {
        this.Visited = false;
        switch (this.Kind) {
            case ParseState2.Unparsed: {
                string text = this.Text;
                int pos = text.IndexOf(StringResources.GetString(923163388));
                // Characters are dropped from the front until the resource string no longer
                // occurs. This removes everything up to the first character of its last
                // occurrence.
                while (pos > -1) {
                    text = text.Remove(0, 1);
                    pos = text.IndexOf(StringResources.GetString(923163388));
                }

                pos = text.IndexOf(StringResources.GetString(923163380));
                // Each occurrence loses its first character in place.
                while (pos > -1) {
                    text = text.Remove(pos, 1);
                    pos = text.IndexOf(StringResources.GetString(923163380));
                }

                string token = string.Empty;
                // The first field is skipped; the second holds the target reference.
                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                if (int.TryParse(token, out int parsedId))
                    this.targetId = parsedId;
                else
                    this.targetId = -1;

                // Whatever remains after two fields is compared whole.
                if (text == StringResources.GetString(923167562))
                    this.isFlagged = true;
                else
                    this.isFlagged = false;

                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            }
            case ParseState2.Parsed:
                // A target that is not a ReferenceList2 leaves Target null, and the ref stays
                // Parsed.
                this.Target = Element2.Find(this.targetId, elements) as ReferenceList2;
                if (this.Target != null) {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }

                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    internal void Bind(Element2 element) {
    }
}
