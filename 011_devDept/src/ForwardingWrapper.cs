using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class ForwardingWrapper : GraphNode
{
    private ArrayDescriptor descriptor;

    public ForwardingWrapper( ArrayDescriptor descriptor )
    {
        this.descriptor = descriptor;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int Count()
    {
        return descriptor.GetOrder();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetShape()
    {
        return descriptor.GetIndices();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetStrides()
    {
        return descriptor.GetOffsets();
    }

    public override GraphNode CloneWith( GraphNode parent )
    {
        ForwardingWrapper tmp = new ForwardingWrapper( descriptor.Clone() );
        tmp.SetDependencies(GetDependencies());
        tmp.SetMappings(GetMappings());
        tmp.SetParent(parent);

        foreach( var child in GetChildren() )
        {
            tmp.AddChild( child.CloneWith( tmp ) );
        }

        return tmp;
    }

    public static ForwardingWrapper Read(ParameterBlock block)
    {
        return new ForwardingWrapper(ArrayDescriptor.Read(block));
    }
}
