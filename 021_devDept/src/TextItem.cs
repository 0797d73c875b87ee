/*
 * Wraps a record as a container entity and keeps its first field as Value.
 */
using System.Collections;

internal sealed class TextItem : ContainerEntity
{
    internal string Value;

    internal TextItem(ConfigRecord it, Hashtable pm) : base(it, pm)
    {
        Value = it.GetField(0);
    }
}
