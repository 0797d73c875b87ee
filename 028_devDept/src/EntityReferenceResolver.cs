/*
 * Reads one target ID at construction. ResolveTargets looks that ID up and passes resolution on to
 * the found object when it is a boa or a Point3Binding.
 */
using System.Collections;

internal sealed class EntityReferenceResolver : BlockBase
{
    // Fields 
    internal boa PrimaryTarget;
    internal Point3Binding SecondaryTarget;

    private int targetId = -1;

    // Constructors 
    internal EntityReferenceResolver(LoadContext iGESEntity, Hashtable entities) : base(iGESEntity.jez, iGESEntity.jey, string.Empty, entities)
    {
        targetId = iGESEntity.jfq(0, 0);
    }

    // Methods 
    internal override void ResolveTargets()
    {
        // The object can match either type, both or neither; each field is null for a type it does
        // not match.
        BlockBase obj = zeq(targetId, zei);
        if (obj != null)
        {
            PrimaryTarget = obj as boa;
            if (PrimaryTarget != null)
            {
                PrimaryTarget.__n1af6b9314ef638f6023f7ed2();
            }

            SecondaryTarget = obj as Point3Binding;
            if (SecondaryTarget != null)
            {
                SecondaryTarget.ResolveSources();
            }
        }
    }
}
