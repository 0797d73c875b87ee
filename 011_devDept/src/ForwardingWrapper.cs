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
        return descriptor.Count();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetShape()
    {
        return descriptor.GetShape();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int[] GetStrides()
    {
        return descriptor.GetStrides();
    }

    public override GraphNode CloneWith( GraphNode parent )
    {
        ForwardingWrapper tmp = new ForwardingWrapper( descriptor.CloneWith() );
        tmp.SetDependencies(GetDependencies());
        tmp.SetMetadata(GetMetadata());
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
