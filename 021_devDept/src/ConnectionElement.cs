/*
 * Reads a group record's parameter text and, for form 15, marks each entity that its pointer list
 * names, so members are flagged as soon as the group's parameters are read.
 */
using System;
using System.Collections.Generic;

/// <summary>
///   Group entity that marks its members when linked
/// </summary>
internal sealed class ConnectionElement : ElementBase2
{
    public ConnectionElement(int directoryIndex, int parameterIndex, int parameterLines, int structure, bool blanked, bool subordinate, int form)
        : base(directoryIndex, parameterIndex, parameterLines, structure, blanked, subordinate, form)
    {
        EntityType = 402;
        EntityLabel = StringResolver.Lookup(965893832);
    }

    public override void ReadParameters(string parameters, List<ElementBase2> entities)
    {
        string[] fields = parameters.TrimEnd(new char[] { ';' }).Split(new char[] { ',' });
        if (FormNumber == 15 && fields.Length > 1)
        {
            int count = StringUtility.ParseCount(fields[1]);
            // A claimed count is clamped to the fields after it and to zero at the bottom, e.g. a
            // count of 5 with 4 fields gives 2.
            count = Math.Max(0, Math.Min(count, fields.Length - 2));
            int[] pointers = new int[count];
            for (int i = 0; i < count; i++)
            {
                pointers[i] = StringUtility.ParseCount(fields[2 + i]);
                // Each pointer is halved to get a list position, so pointer 7 gives index 3;
                // out-of-range positions are skipped.
                int entityIndex = pointers[i] / 2;
                if (entityIndex >= 0 && entityIndex < entities.Count)
                    entities[entityIndex].SetMarked(true);
            }
        }
    }
}
