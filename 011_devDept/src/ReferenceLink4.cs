/*
 * Resolves a two-reference link from a parsed command node either to a coordinate element, whose
 * tag and position it copies, or to an array node, whose name it copies.
 */
using System;
using System.Collections.Generic;

internal sealed class ReferenceLink4 : Element2
{
    // Fields
    internal CoordinateElement linkedVector;
    internal ArrayNode linkedEntity;
    private int firstReference = -1;
    private int secondReference = -1;

    // Methods
    internal ReferenceLink4(CommandNode fabbricato, Dictionary<int, Element2> datiRecuperati, ref int numRiferimentiSconosciuti, bool limitaConteggioRifSconosciuti) : base(fabbricato.Index, fabbricato.Name, string.Empty, datiRecuperati, ref numRiferimentiSconosciuti, limitaConteggioRifSconosciuti)
    {
        // Both references are read from slots 0 and 1 of the node.
        this.firstReference = fabbricato.GetInt(0, 0);
        this.secondReference = fabbricato.GetInt(1, 0);
        // Holds X, Y and Z once Reset finds a coordinate element.
        this.Coordinates = new double[3];
    }

    /// <summary>
    /// Lookups are tried in priority order: first reference as a coordinate, second as a
    /// coordinate, first as an array node, then second as an array node. Each reference is looked
    /// up once per type, and if none matches, nothing changes.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> datiRecuperati, bool askRefUnknown)
    {
        CoordinateElement first = Element2.Find(this.firstReference, datiRecuperati) as CoordinateElement;
        CoordinateElement second = Element2.Find(this.secondReference, datiRecuperati) as CoordinateElement;
        ArrayNode firstNode = Element2.Find(this.firstReference, datiRecuperati) as ArrayNode;
        ArrayNode secondNode = Element2.Find(this.secondReference, datiRecuperati) as ArrayNode;
        if (first != null)
        {
            this.linkedVector = first;
            if (this.linkedVector != null)
            {
                this.Label = this.linkedVector.Tag;
                this.Coordinates[0] = this.linkedVector.PositionX;
                this.Coordinates[1] = this.linkedVector.PositionY;
                this.Coordinates[2] = this.linkedVector.PositionZ;
            }
        }
        else if (second != null)
        {
            this.linkedVector = second;
            if (this.linkedVector != null)
            {
                this.Label = this.linkedVector.Tag;
                this.Coordinates[0] = this.linkedVector.PositionX;
                this.Coordinates[1] = this.linkedVector.PositionY;
                this.Coordinates[2] = this.linkedVector.PositionZ;
            }
        }
        else if (firstNode != null)
        {
            this.linkedEntity = firstNode;
            this.Label = this.linkedEntity.Name;
        }
        else if (secondNode != null)
        {
            this.linkedEntity = secondNode;
            this.Label = this.linkedEntity.Name;
        }
    }
}
