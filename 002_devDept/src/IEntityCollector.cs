/*
 * Turns a collection of ShapeElement items into a single IModelData result.
 */
using System.Collections.Generic;

internal interface IEntityCollector
{
    IModelData AddItems(ICollection<ShapeElement> items);
}
