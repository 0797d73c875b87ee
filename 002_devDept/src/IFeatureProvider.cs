/*
 * Maps an index and a stream reader, with a logger, to a read-only IReportExporter list.
 */
using System.Collections.Generic;

internal interface IFeatureProvider
{
    IReadOnlyList<IReportExporter> Process(int index, IStreamReader reader, ILogger logger);
}
