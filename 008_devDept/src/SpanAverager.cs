/*
 * Orders records by the average layer of every shape under their bounds and items. Each record is
 * numbered with its sort position as it is yielded.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class SpanAverager : INodeMapper
{
    public SpanAverager()
    {
    }

    private static readonly SpanAverager Shared = new SpanAverager();

    public static SpanAverager GetShared()
    {
        return Shared;
    }

    public IEnumerable<ResourceRecord> Order(IReadOnlyList<ResourceRecord> records)
    {
        int index = 0;
        // OrderBy is stable, so records with equal averages keep their input order. SetOrder runs
        // only as results are enumerated, so records past a partial enumeration keep their old
        // order values.
        foreach (ResourceRecord record in records.OrderBy(this.AverageOf))
        {
            record.SetOrder(index++);
            yield return record;
        }
    }

    /// <summary>
    /// For example, layers 1, 2 and 6 average to 3. A record with no shapes at all makes Average
    /// throw InvalidOperationException.
    /// </summary>
    private double AverageLayer(ResourceRecord record)
    {
        return record.GetBounds()
            .SelectMany(bounds => bounds.GetItems())
            .SelectMany(source => source.GetShapes())
            .Select(shape => shape.GetLayer())
            .Average();
    }

    private double AverageOf(ResourceRecord record)
    {
        return AverageLayer(record);
    }
}
