using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class ReferenceEntry : Element2
{
    internal CoordinateElement Node;
    internal ArrayNode Reference;
    
    internal ReferenceEntry(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool resolve) : base(command.Index, command.Name, string.Empty, elements, ref position, resolve)
    {
        targetId = command.GetInt(0, 0);
        Coordinates = new double[3];
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool resolve)
    {
        // The same id is looked up as both types. A coordinate element takes priority and supplies
        // the label and position.
        CoordinateElement _prt = Element2.Find(targetId, elements) as CoordinateElement;
        Reference = Element2.Find(targetId, elements) as ArrayNode;

        if (_prt != null)
        {
            Node = _prt;

            if (Node != null)
            {
                Label = Node.Tag;

                Coordinates[0] = Node.PositionX;
                Coordinates[1] = Node.PositionY;
                Coordinates[2] = Node.PositionZ;
            }
        }
        else
        {
            if (Reference != null)
            {
                Label = Reference.Name;
            }
        }
    }

    private int targetId = -1;
}
