using System.Collections.Generic;

internal interface ISequenceConverter
{
    IReadOnlyList<ResourceRecord> MapToList(IEnumerable<ResourceSource> sources);
}
