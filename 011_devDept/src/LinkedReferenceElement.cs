/*
 * An element that parses two id fields from its text, then links them to a SingleLink and an
 * IndexedReference found in the shared instance dictionary. Each Reset call advances it one step
 * through the parse states, from Unparsed to Parsed to Resolved. Visited becomes true only once
 * the element has resolved.
 */
#nullable disable
#pragma warning disable

using System;

internal sealed class LinkedReferenceElement : Element2
{
    int objectId;
    int relatedId;

    internal SingleLink link;
    internal IndexedReference reference;
    internal LinkedReferenceElement(int index, string entityString, string entityType, System.Collections.Generic.Dictionary<int, Element2> instanceDock, ref int numStringStillToProcess, bool bNoStrictStringMatch)
        : base (index, entityString, entityType, instanceDock, ref numStringStillToProcess, bNoStrictStringMatch)
    {
        this.relatedId = -1;
        this.reference = null;

        // On an element whose Kind is Unparsed, this first Reset only parses the ids. Resolving
        // takes a later Reset, once the dictionary holds the targets.
        Reset(instanceDock, bNoStrictStringMatch);
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> instanceDock, bool bNoStrictStringMatch)
    {
        this.Visited = false;

        switch (this.Kind)
        {
            case ParseState2.Unparsed:

                String line = this.Text;

                String token = String.Empty;
                int retObj = -1;
                StepValueHelper.SplitTopLevelComma(ref line, ref token);
                token = token.Trim();
                // The leading character is dropped before parsing, so " #12 " becomes 12. A field
                // that fails to parse gives 0, and an empty field makes Remove throw.
                token = token.Remove(0, 1);
                int.TryParse(token, out retObj);
                this.objectId = retObj;

                StepValueHelper.SplitTopLevelComma(ref line, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                int.TryParse(token, out retObj);
                this.relatedId = retObj;

                this.Visited = false;
                this.Kind = ParseState2.Parsed;

                break;

            case ParseState2.Parsed:

                this.link = Element2.Find(this.objectId, instanceDock) as SingleLink;
                if (this.link != null && this.reference != null)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }

                // Resolution hinges on the related id: if no IndexedReference is found, Kind stays
                // Parsed and a later Reset retries both lookups.
                this.reference = Element2.Find(this.relatedId, instanceDock) as IndexedReference;
                if (this.reference != null)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                    break;
                }

                break;

            case ParseState2.Resolved:

                this.Visited = true;
                break;
        }
    }
}
