/*
 * Tests whether routing points fall within a rectangular board area in the XY plane, and filters
 * operation sequences by type.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevex.LibCDT.Components;
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT;
public static class OperationExtensions
{
    /// <summary>
    /// Returns true only if the start and every line position lie inside, checking the start first.
    /// Z is never checked.
    /// </summary>
    public static bool IsInsideXY(this Routing routing, BoardLayer board)
    {
        if (!routing.Start.IsInsideXY(board)) return false;
        
        foreach(var line in routing.Lines)
        {
            if (!line.Position.IsInsideXY(board)) return false;
        }

        return true;
    }

    /// <summary>
    /// Edges count as inside: for a board at X 10 with a length of 100, X 110 passes and 110.01
    /// fails.
    /// </summary>
    public static  bool IsInsideXY(this Position position, BoardLayer board)
    {
        //This is quite simple as we only have simple rectangular boards.
        return position.X >= board.Position.X && position.X <= board.Position.X + board.Dimensions.Length.Millimeters &&
            position.Y >= board.Position.Y && position.Y <= board.Position.Y + board.Dimensions.Width.Millimeters;
    }


    /// <summary>
    /// Forwards to LINQ's Enumerable.OfType, keeping only items that are of type T.
    /// </summary>
    public static IEnumerable<T> OfType<T>(IEnumerable<IOperation> operations) where T : IOperation
    {
        return operations.OfType<T>();
    }

    
}
