/*
 * Marker attribute with no members, allowed on classes and methods.
 */
using System;

[AttributeUsage( AttributeTargets.Class | AttributeTargets.Method )]
internal sealed class TagAttribute2:Attribute {
}
