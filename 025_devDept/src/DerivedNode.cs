/*
 * Empty sealed subclass of ModelBase that adds no members.
 */
using System.ComponentModel.Design;

internal sealed class DerivedNode : ModelBase
{
}
