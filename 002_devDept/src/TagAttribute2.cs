/*
 * Marker attribute with no members, allowed only on properties and parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
sealed class TagAttribute2 : Attribute
{

}
