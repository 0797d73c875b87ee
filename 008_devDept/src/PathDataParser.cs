using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal static class PathDataParser
{
    /// <summary>
    /// Reads an offset table at position scanner, then the trailer after it. With controller true,
    /// malformed lines are skipped and a trailer that is not next is searched for; otherwise both
    /// cases throw ReaderException.
    /// </summary>
    public static StreamCursor ParsePath(IClockSource parser, long scanner, bool controller)
    {
        ExecutionContextBuilder graph;
        graph = new ExecutionContextBuilder();
        graph.SetStart(scanner);
        graph.SetScope(default(Scope));
        // Repositions only when the source is not already at scanner.
        if (parser.GetTicks() != scanner)
        {
            parser.SetTicks(scanner);
        }

        parser.IsSuccess();
        var keyword = parser.GetCurrent() as Identifier2;
        // A leading keyword is optional, but if present it must match or reading fails.
        if (keyword != null)
        {
            if (keyword.GetValue() == ResourceStrings.GetString(984655334))
            {
                parser.IsSuccess();
            }
            else
            {
                throw new ReaderException(string.Format(ResourceStrings.GetString(984659998), keyword));
            }
        }

        var value = parser.GetCurrent() as NumericObject;
        // With no number here there are no table lines, and the trailer is read at once.
        if (value != null)
        {
            TokenBuffer transaction;
            bool followsDelimiter;
            NumericObject width;
            if (!((IResultSource)parser).TryGetValue<NumericObject>(out width))
            {
                throw new ReaderException(string.Format(ResourceStrings.GetString(984660009), value, parser.GetCurrent()));
            }

            var bound = new RangeStamp(value.ToLong(), width.ToInt());
            transaction = new TokenBuffer();
            // CR (13) and LF (10) are registered as delimiters, and the loop closes a line at each
            // Sentinel2.
            parser.AddDelimiter(13, transaction);
            parser.AddDelimiter(10, transaction);
            followsDelimiter = false;
            var tokens = new List<Expression2>();
            int currentOperand = 0;
            while (parser.IsSuccess())
            {
                var current = parser.GetCurrent();
                if (current is Sentinel2)
                {
                    // followsDelimiter lets a run of delimiters, such as a CR LF pair or blank
                    // lines, close at most one line, so no empty line is processed.
                    if (followsDelimiter)
                    {
                        followsDelimiter = false;
                        currentOperand = ProcessEntryLine(tokens, graph, controller, currentOperand, ref bound);
                        tokens.Clear();
                    }
                }
                else if (!(current is Identifier2))
                {
                    var @operator = current as Identifier2;
                    bool isExec = @operator != null && (@operator.GetValue() == ResourceStrings.GetString(984692551) || @operator.GetValue() == ResourceStrings.GetString(984692503));
                    // The first token that is neither a number nor one of the two line keywords
                    // ends the table. The parser stays on that token, so ReadTrailer inspects it
                    // without advancing.
                    if (!(current is NumericObject) && !isExec)
                    {
                        break;
                    }

                    followsDelimiter = true;
                    tokens.Add(current);
                }
            }

            // A last line with no delimiter after it is still processed; its counter is no longer
            // needed.
            if (tokens.Count > 0)
            {
                ProcessEntryLine(tokens, graph, controller, currentOperand, ref bound);
            }

            parser.SetTarget(transaction);
        }

        graph.SetRoot(ReadTrailer(parser, controller));
        return graph.Build();
    }

    /// <summary>
    /// Handles one offset-table line and returns the entry counter for the next line. A line that
    /// arrives when the counter equals the subsection count is read as a new header (start, then
    /// count), and the counter resets to 0. After a header of 10 3, the next three entry lines land
    /// at 10, 11 and 12, and the fourth line is read as the next header.
    /// </summary>
    private static int ProcessEntryLine(List<Expression2> args, ExecutionContextBuilder graph, bool controller, int currentOperand, ref RangeStamp bound)
    {
        NumericObject width, height;
        if (currentOperand == bound.GetCount())
        {
            if (args[0] is NumericObject)
            {
                height = (NumericObject)args[0];
                if (args[1] is NumericObject)
                {
                    width = (NumericObject)args[1];
                    bound = new RangeStamp(height.ToLong(), width.ToInt());
                    return 0;
                }
            }

            throw new ReaderException(string.Format(ResourceStrings.GetString(984660207), args[0], args[1]));
        }

        // Entry lines need more than two tokens. With controller true, malformed lines are skipped
        // without advancing the counter; otherwise they throw.
        if (args.Count <= 2)
        {
            if (!controller)
            {
                throw new ReaderException(DescribeInvalidLine(args));
            }

            return currentOperand;
        }

        if (args[args.Count - 1] is Identifier2)
        {
            // This keyword advances the counter without adding an entry, so that index gets no
            // entry.
            if (((Identifier2)args[args.Count - 1]).GetValue() == ResourceStrings.GetString(984692551))
            {
                return currentOperand + 1;
            }
            else
            {
                if (((Identifier2)args[args.Count - 1]).GetValue() == ResourceStrings.GetString(984692503))
                {
                    if (args[0] is NumericObject)
                    {
                        height = (NumericObject)args[0];
                        if (args[1] is NumericObject)
                        {
                            width = (NumericObject)args[1];
                            // The index is the subsection start plus the counter. The first number
                            // is passed as the long value and the second as the int.
                            graph.AddEntry(bound.GetTicks() + currentOperand, width.ToInt(), height.ToLong());
                            return currentOperand + 1;
                        }
                    }
                }
                else
                {
                    if (!controller)
                    {
                        throw new ReaderException(DescribeInvalidLine(args));
                    }

                    return currentOperand;
                }
            }
        }
        else
        {
            if (!controller)
            {
                throw new ReaderException(DescribeInvalidLine(args));
            }

            return currentOperand;
        }

        return currentOperand;
    }

    /// <summary>
    /// Expects the parser to sit on the trailer keyword; TryGetValue then reads the dictionary
    /// after it.
    /// </summary>
    private static ValueDictionary ReadTrailer(IClockSource parser, bool controller)
    {
        if (parser.GetCurrent() is Identifier2 && ((Identifier2)parser.GetCurrent()).GetValue() == ResourceStrings.GetString(984660314))
        {
            ValueDictionary trailer;
            if (!((IResultSource)parser).TryGetValue<ValueDictionary>(out trailer))
            {
                throw new ReaderException(string.Format(ResourceStrings.GetString(984660296), parser.GetCurrent()));
            }

            return trailer;
        }
        else
        {
            if (controller)
            {
                // Scans forward token by token for the keyword. If that or the dictionary read
                // fails, it falls through to the same exception as the strict path.
                bool found = false;
                while (parser.IsSuccess())
                {
                    if (parser.GetCurrent() is Identifier2 && ((Identifier2)parser.GetCurrent()).GetValue() == ResourceStrings.GetString(984660314))
                    {
                        found = true;
                        break;
                    }
                }

                ValueDictionary trailer;

                if (found && ((IResultSource)parser).TryGetValue<ValueDictionary>(out trailer))
                {
                    return trailer;
                }
            }

            throw new ReaderException(ResourceStrings.GetString(984660285));
        }
    }

    private static string DescribeInvalidLine(List<Expression2> args)
    {
        return ResourceStrings.GetString(984660436) + string.Join(ResourceStrings.GetString(984722603), args.Select(arg => arg.ToString())) + ResourceStrings.GetString(984699122);
    }
}
