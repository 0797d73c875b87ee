/*
 * Flags routing paths that cut fully across a board layer. Validate walks each Routing as a
 * polyline from Start through each entry of Lines and tests every segment against every BoardLayer
 * outline. Resolve removes the routings recorded there, so it must run on the same instance after
 * Validate.
 */
using Obnevex.LibCDT.Components;
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT.Validation.Validations;

[Validation(false,
    "Checks for routing lines that go through an entire board without any tabs.",
    "Remove routing lines or manually add tabs.")]
public class RoutingLineWithNoTabsValidation : IValidation, IResolvableValidation
{
    /// <summary>
    /// Filled by Validate and read by Resolve; cleared at the start of each Validate so that stale
    /// entries are not removed.
    /// </summary>
    private List<Routing> _failingRoutings = new();

    public Task<ValidationResult> Validate(CDTFile cdtFile)
    {
        _failingRoutings.Clear();

        var routingLines = cdtFile.AllOperations.OfType<Routing>();

        foreach (var routingLine in routingLines)
        {
            var currentLinePoint = routingLine.Start;

            foreach (var fullLine in routingLine.Lines)
            {
                foreach (var component in cdtFile.AllComponents.OfType<BoardLayer>())
                {
                    // The four segments form the outline of the rectangle from Position to
                    // Position + Dimensions.
                    var l1 = LineIntersectsLine(currentLinePoint, fullLine.Position,
                        component.Position, component.Position.AddY(component.Dimensions));

                    var l2 = LineIntersectsLine(currentLinePoint, fullLine.Position,
                        component.Position.AddX(component.Dimensions), component.Position + component.Dimensions);

                    var l3 = LineIntersectsLine(currentLinePoint, fullLine.Position,
                        component.Position.AddY(component.Dimensions), component.Position + component.Dimensions);
                    var l4 = LineIntersectsLine(currentLinePoint, fullLine.Position,
                        component.Position, component.Position.AddX(component.Dimensions));

                    // Crossing two or more edges means the segment enters and leaves the board. A
                    // segment through a corner touches two edges there and also counts.
                    if (new[] { l1, l2, l3, l4 }.Where(x => x).Count() > 1)
                    {
                        if (!_failingRoutings.Contains(routingLine))
                        {
                            _failingRoutings.Add(routingLine);
                        }
                    }
                }

                // The next segment starts where this one ended.
                currentLinePoint = fullLine.Position;
            }
        }

        if (_failingRoutings.Count > 0)
        {
            return Task.FromResult(ValidationResult.Failure);
        }

        return Task.FromResult(ValidationResult.Pass);
    }

    /// <summary>
    /// Parametric test: r and s are the fractions along each segment at which the lines meet, and
    /// both must lie in 0..1, endpoints included. Example: (0,0)-(2,2) against (0,2)-(2,0) gives q
    /// = -4 and d = -8, so r = 0.5 and s = 0.5, which is true at (1,1).
    /// </summary>
    private static bool LineIntersectsLine(Position l1p1, Position l1p2, Position l2p1, Position l2p2)
    {
        double q = (l1p1.Y - l2p1.Y) * (l2p2.X - l2p1.X) - (l1p1.X - l2p1.X) * (l2p2.Y - l2p1.Y);
        double d = (l1p2.X - l1p1.X) * (l2p2.Y - l2p1.Y) - (l1p2.Y - l1p1.Y) * (l2p2.X - l2p1.X);

        // Zero d means the segments are parallel or collinear; they count as not intersecting even
        // when they overlap.
        if (d == 0)
        {
            return false;
        }

        double r = q / d;

        q = (l1p1.Y - l2p1.Y) * (l1p2.X - l1p1.X) - (l1p1.X - l2p1.X) * (l1p2.Y - l1p1.Y);

        double s = q / d;

        if (r < 0 || r > 1 || s < 0 || s > 1)
        {
            return false;
        }

        return true;
    }

    public Task<ResolutionResult> Resolve(CDTFile cDTFile)
    {
        foreach (var failing in _failingRoutings)
        {
            // Each Remove result is ignored, and Success is returned regardless.
            _ = cDTFile.Operations.Remove(failing);
        }

        return Task.FromResult(ResolutionResult.Success);
    }
}
