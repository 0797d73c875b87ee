/*
 * Wraps an Eyeshot entity with its stack of containing block references and passes both unchanged
 * to SilhoWireData.
 */
using System.Collections.Generic;

sealed class NestedEntityWire : global::devDept.Eyeshot.SilhoWireData
{
    public NestedEntityWire(global::devDept.Eyeshot.Entities.Entity entityData,
                 Stack<global::devDept.Eyeshot.Entities.BlockReference> containerHierarchy) :
        base(entityData, containerHierarchy)
    {
    }
}
