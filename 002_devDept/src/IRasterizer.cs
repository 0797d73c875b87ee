/*
 * Turns an operator token and its arguments into an IReportExporter.
 */
using System.Collections.Generic;

internal interface IRasterizer
{
	[DebugHidden]
	IReportExporter Rasterize(OperatorToken token, IReadOnlyList<Expression2> args);
}
