/*
 * Holds two lists of EndpointPair2, Primary and Secondary, both empty at construction.
 */
using System.Collections.Generic;

internal sealed class LinkLists
{
    public List<EndpointPair2> Primary = new List<EndpointPair2>();
    public List<EndpointPair2> Secondary = new List<EndpointPair2>();

    public LinkLists()
    {
    }
}
