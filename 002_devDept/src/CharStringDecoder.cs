/*
 * Decodes compact charstring byte programs into glyph outlines in two stages. ParseCharStrings
 * walks each glyph's bytes once. It decodes numbers into one flat operand list and turns operator
 * bytes into commands that record how many operands came before them. Along the way it inlines
 * local and global subroutine calls into the byte list and skips hint-mask bytes. The resulting
 * Glyph objects are later replayed through GetHandler, whose tables map each operator code to a
 * handler that reads operands from a CharStringContext stack and draws moves, lines and curves or
 * records stem hints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CharStringDecoder {
    /// <summary>
    /// Codes whose handlers record stem hints; CountHintMaskBytes treats operands consumed by these
    /// commands as stem pairs that widen the hint mask.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<byte> StemOperators = new System.Collections.Generic.HashSet<byte>() 
    {
        1, 3, 18, 23
    };
    /// <summary>
    /// Handlers for single-byte operators, keyed by operator code. Path handlers read their
    /// operands in order with Shift and end by clearing the stack, so leftover operands never reach
    /// the next command.
    /// </summary>
    private static readonly System.Collections.Generic.IReadOnlyDictionary<byte, OperatorEntry> Operators = new System.Collections.Generic.Dictionary<byte, OperatorEntry>
    {
        {
            1,
            new OperatorEntry(StringTable.GetString(-908918145), delegate(CharStringContext ctx)
            {
                // The first pair is an absolute start plus a width, and each later pair is an
                // offset from the previous stem's end plus a width; e.g. operands 10 20 5 30 give
                // stems (10,30) and (35,65). It needs at least two operands, since stems[0] is
                // always written, and an odd trailing operand is left unread and dropped by Clear.
                int pairCount = ctx.GetStack().GetCount() / 2;
                System.ValueTuple<double, double>[] stems = new System.ValueTuple<double, double>[pairCount];
                double start = ctx.GetStack().Shift();
                double end = start + ctx.GetStack().Shift();
                stems[0] = new System.ValueTuple<double, double>(start, end);
                double position = end;
                for (int i = 1; i < pairCount; i++)
                {
                    double offset = ctx.GetStack().Shift();
                    double width = ctx.GetStack().Shift();
                    stems[i] = new System.ValueTuple<double, double>(position + offset, position + offset + width);
                    position = position + offset + width;
                }
                ctx.AddHorizontalStems(stems);
                ctx.GetStack().Clear();
            })
        },
        {
            3,
            new OperatorEntry(StringTable.GetString(-908918157), delegate(CharStringContext ctx)
            {
                // Same pair decoding as code 1, but the stems go to AddVerticalStems.
                int pairCount = ctx.GetStack().GetCount() / 2;
                System.ValueTuple<double, double>[] stems = new System.ValueTuple<double, double>[pairCount];
                double start = ctx.GetStack().Shift();
                double end = start + ctx.GetStack().Shift();
                stems[0] = new System.ValueTuple<double, double>(start, end);
                double position = end;
                for (int i = 1; i < pairCount; i++)
                {
                    double offset = ctx.GetStack().Shift();
                    double width = ctx.GetStack().Shift();
                    stems[i] = new System.ValueTuple<double, double>(position + offset, position + offset + width);
                    position = position + offset + width;
                }
                ctx.AddVerticalStems(stems);
                ctx.GetStack().Clear();
            })
        },
        {
            4,
            new OperatorEntry(StringTable.GetString(-908918169), delegate(CharStringContext ctx)
            {
                // Vertical move: starts a new subpath at the current point shifted by dy and makes
                // that the current point, so later relative operators measure from it.
                double dy = ctx.GetStack().Shift();
                ctx.GetPath().MoveTo(ctx.GetCurrentPoint().GetX(), ctx.GetCurrentPoint().GetY() + dy);
                ctx.SetCurrentPoint(ctx.GetCurrentPoint().OffsetY(dy));
                ctx.GetStack().Clear();
            })
        },
        {
            5,
            new OperatorEntry(StringTable.GetString(-908918187), delegate(CharStringContext ctx)
            {
                // Each operand pair is one relative line; e.g. 6 operands draw 3 lines, and an odd
                // last operand is dropped by Clear.
                int count = ctx.GetStack().GetCount() / 2;
                for (int i = 0; i < count; i++)
                {
                    double dx = ctx.GetStack().Shift();
                    double dy = ctx.GetStack().Shift();
                    ctx.LineTo(dx, dy);
                }
                ctx.GetStack().Clear();
            })
        },
        {
            6,
            new OperatorEntry(StringTable.GetString(-908918197), delegate(CharStringContext ctx)
            {
                // Lines alternate direction starting horizontal. With an odd count the first
                // operand draws a lone horizontal line and the rest go in vertical-then-horizontal
                // pairs, so 3 operands give h, v, h. With an even count the pairs are
                // horizontal-then-vertical, so 4 give h, v, h, v.
                bool odd = ctx.GetStack().GetCount() % 2 != 0;
                int count = ctx.GetStack().GetCount() - (odd ? 1 : 0);
                if (odd)
                {
                    double dx = ctx.GetStack().Shift();
                    ctx.HorizontalLineTo(dx);
                    for (int i = 0; i < count; i += 2)
                    {
                        ctx.VerticalLineTo(ctx.GetStack().Shift());
                        ctx.HorizontalLineTo(ctx.GetStack().Shift());
                    }
                }
                else
                {
                    for (int j = 0; j < count; j += 2)
                    {
                        ctx.HorizontalLineTo(ctx.GetStack().Shift());
                        ctx.VerticalLineTo(ctx.GetStack().Shift());
                    }
                }
                ctx.GetStack().Clear();
            })
        },
        {
            7,
            new OperatorEntry(StringTable.GetString(-908918087), delegate(CharStringContext ctx)
            {
                // Mirror of code 6 starting vertical: 3 operands give v, h, v, and an even count
                // goes in vertical-then-horizontal pairs.
                bool odd = ctx.GetStack().GetCount() % 2 != 0;
                int count = ctx.GetStack().GetCount() - (odd ? 1 : 0);
                if (odd)
                {
                    double dy = ctx.GetStack().Shift();
                    ctx.VerticalLineTo(dy);
                    for (int i = 0; i < count; i += 2)
                    {
                        ctx.HorizontalLineTo(ctx.GetStack().Shift());
                        ctx.VerticalLineTo(ctx.GetStack().Shift());
                    }
                }
                else
                {
                    for (int j = 0; j < count; j += 2)
                    {
                        ctx.VerticalLineTo(ctx.GetStack().Shift());
                        ctx.HorizontalLineTo(ctx.GetStack().Shift());
                    }
                }
                ctx.GetStack().Clear();
            })
        },
        {
            8,
            new OperatorEntry(StringTable.GetString(-908918097), delegate(CharStringContext ctx)
            {
                // Each six operands form one relative curve (two control points and an end point);
                // leftovers beyond a multiple of six are cleared.
                int count = ctx.GetStack().GetCount() / 6;
                for (int i = 0; i < count; i++)
                {
                    ctx.CurveTo(ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift());
                }
                ctx.GetStack().Clear();
            })
        },
        {
            10,
            new OperatorEntry(StringTable.GetString(-908918113), delegate(CharStringContext ctx)
            {
            })
        },
        {
            11,
            new OperatorEntry(StringTable.GetString(-908918130), delegate(CharStringContext ctx)
            {
            })
        },
        {
            14,
            new OperatorEntry(StringTable.GetString(-908918141), delegate(CharStringContext ctx)
            {
                // Only clears the operands; it draws nothing.
                ctx.GetStack().Clear();
            })
        },
        {
            18,
            new OperatorEntry(StringTable.GetString(-908918031), delegate(CharStringContext ctx)
            {
                // Same stem decoding as code 1, also added as horizontal stems.
                int pairCount = ctx.GetStack().GetCount() / 2;
                System.ValueTuple<double, double>[] stems = new System.ValueTuple<double, double>[pairCount];
                double start = ctx.GetStack().Shift();
                double end = start + ctx.GetStack().Shift();
                stems[0] = new System.ValueTuple<double, double>(start, end);
                double position = end;
                for (int i = 1; i < pairCount; i++)
                {
                    double offset = ctx.GetStack().Shift();
                    double width = ctx.GetStack().Shift();
                    stems[i] = new System.ValueTuple<double, double>(position + offset, position + offset + width);
                    position = position + offset + width;
                }
                ctx.AddHorizontalStems(stems);
                ctx.GetStack().Clear();
            })
        },
        {
            19,
            new OperatorEntry(StringTable.GetString(-908918041), delegate(CharStringContext ctx)
            {
                // Hint-mask bytes were already skipped at parse time, so here only the pending
                // operands are discarded.
                ctx.GetStack().Clear();
            })
        },
        {
            20,
            new OperatorEntry(StringTable.GetString(-908918058), delegate(CharStringContext ctx)
            {
                // Like code 19, only the pending operands are discarded.
                ctx.GetStack().Clear();
            })
        },
        {
            21,
            new OperatorEntry(StringTable.GetString(-908918075), delegate(CharStringContext ctx)
            {
                // Relative move in both axes: the new point starts a subpath and becomes the
                // current point.
                double dx = ctx.GetStack().Shift();
                double dy = ctx.GetStack().Shift();
                Point2 point = new Point2(ctx.GetCurrentPoint().GetX() + dx, ctx.GetCurrentPoint().GetY() + dy);
                ctx.GetPath().MoveTo(point.GetX(), point.GetY());
                ctx.SetCurrentPoint(point);
                ctx.GetStack().Clear();
            })
        },
        {
            22,
            new OperatorEntry(StringTable.GetString(-908918469), delegate(CharStringContext ctx) {
                // Horizontal counterpart of code 4.
                double dx = ctx.GetStack().Shift();
                ctx.GetPath().MoveTo(ctx.GetCurrentPoint().GetX() + dx, ctx.GetCurrentPoint().GetY());
                ctx.SetCurrentPoint(ctx.GetCurrentPoint().OffsetX(dx));
                ctx.GetStack().Clear();
            })
        },
        {
            23,
            new OperatorEntry(StringTable.GetString(-908918487), delegate(CharStringContext ctx) {
                // Same decoding as code 3; these stems also go to AddVerticalStems.
                int pairCount = ctx.GetStack().GetCount() / 2;
                System.ValueTuple<double, double>[] stems = new System.ValueTuple<double, double>[pairCount];
                double start = ctx.GetStack().Shift();
                double end = start + ctx.GetStack().Shift();
                stems[0] = new System.ValueTuple<double, double>(start, end);
                double position = end;
                for (int i = 1; i < pairCount; i++)
                {
                    double offset = ctx.GetStack().Shift();
                    double width = ctx.GetStack().Shift();
                    stems[i] = new System.ValueTuple<double, double>(position + offset, position + offset + width);
                    position = position + offset + width;
                }
                ctx.AddVerticalStems(stems);
                ctx.GetStack().Clear();
            })
        },
        {
            24,
            new OperatorEntry(StringTable.GetString(-908918497), delegate(CharStringContext ctx)
            {
                // Reserves the last two operands for a closing line: e.g. 14 operands give
                // (14-2)/6 = 2 curves followed by one line.
                int count = (ctx.GetStack().GetCount() - 2) / 6;
                for (int i = 0; i < count; i++)
                {
                    ctx.CurveTo(ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift());
                }
                ctx.LineTo(ctx.GetStack().Shift(), ctx.GetStack().Shift());
                ctx.GetStack().Clear();
            })
        },
        {
            25,
            new OperatorEntry(StringTable.GetString(-908918520), delegate(CharStringContext ctx)
            {
                // Reserves the last six operands for a closing curve: e.g. 10 operands give
                // (10-6)/2 = 2 lines, then one curve.
                for (int count = (ctx.GetStack().GetCount() - 6) / 2, j = 0; j < count; j++)
                {
                    ctx.LineTo(ctx.GetStack().Shift(), ctx.GetStack().Shift());
                }
                ctx.CurveTo(ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift());
                ctx.GetStack().Clear();
            })
        },
        {
            26,
            new OperatorEntry(StringTable.GetString(-908918407), delegate(CharStringContext ctx)
            {
                // Curves that start and end vertically, four operands each. When the count is not
                // a multiple of four, the first curve also reads a leading x offset for its first
                // control point; e.g. 9 operands give 2 curves, the first using 5 of them.
                bool hasExtra = ctx.GetStack().GetCount() % 4 != 0;
                int count = ctx.GetStack().GetCount() / 4;
                for (int i = 0; i < count; i++)
                {
                    double dx1 = 0.0;
                    if (i == 0 && hasExtra)
                    {
                        dx1 = ctx.GetStack().Shift();
                    }
                    double dya = ctx.GetStack().Shift();
                    double dxb = ctx.GetStack().Shift();
                    double dyb = ctx.GetStack().Shift();
                    double dyc = ctx.GetStack().Shift();
                    ctx.CurveTo(dx1, dya, dxb, dyb, 0.0, dyc);
                }
                ctx.GetStack().Clear();
            })
        },
        {
            27,
            new OperatorEntry(StringTable.GetString(-908918423), delegate(CharStringContext ctx)
            {
                // An optional leading y offset makes the first curve take five operands and start
                // slightly off the horizontal; e.g. 9 operands give one five-operand curve and one
                // four-operand curve.
                if (ctx.GetStack().GetCount() % 4 != 0)
                {
                    double dy1 = ctx.GetStack().Shift();
                    double dxa = ctx.GetStack().Shift();
                    double dxb = ctx.GetStack().Shift();
                    double dyb = ctx.GetStack().Shift();
                    double dxc = ctx.GetStack().Shift();
                    ctx.CurveTo(dxa, dy1, dxb, dyb, dxc, 0.0);
                }
                // After the optional five-operand curve, the remaining count is divided by four.
                int count = ctx.GetStack().GetCount() / 4;
                for (int i = 0; i < count; i++)
                {
                    double dxa = ctx.GetStack().Shift();
                    double dxb = ctx.GetStack().Shift();
                    double dyb = ctx.GetStack().Shift();
                    double dxc = ctx.GetStack().Shift();
                    ctx.CurveTo(dxa, 0.0, dxb, dyb, dxc, 0.0);
                }
                ctx.GetStack().Clear();
            })
        },
        {
            29,
            new OperatorEntry(StringTable.GetString(-908918439), delegate(CharStringContext ctx)
            {
            })
        },
        {
            30,
            new OperatorEntry(StringTable.GetString(-908918455), delegate(CharStringContext ctx)
            {
                // Alternating curves that start vertical. With remainder 0 or 1, operands come in
                // groups of eight (a vertical-start curve then a horizontal-start one), and a
                // remainder of 1 supplies the last curve's final x offset. With remainder 4 or 5,
                // a single vertical-start curve comes first and the groups of eight then start
                // horizontal. Any other remainder throws.
                int remainder = ctx.GetStack().GetCount() % 8;
                if (remainder <= 1)
                {
                    int count = (ctx.GetStack().GetCount() - remainder) / 8;
                    for (int i = 0; i < count; i++)
                    {
                        double dya = ctx.GetStack().Shift();
                        double dxb = ctx.GetStack().Shift();
                        double dyb = ctx.GetStack().Shift();
                        double dxc = ctx.GetStack().Shift();
                        ctx.CurveTo(0.0, dya, dxb, dyb, dxc, 0.0);
                        double dxd = ctx.GetStack().Shift();
                        double dxe = ctx.GetStack().Shift();
                        double dye = ctx.GetStack().Shift();
                        double dyf = ctx.GetStack().Shift();
                        double lastDx = 0.0;
                        // Only the very last curve of the run reads the extra operand; all the
                        // others end exactly on an axis.
                        if (i == count - 1 && remainder == 1)
                        {
                            lastDx = ctx.GetStack().Shift();
                        }
                        ctx.CurveTo(dxd, 0.0, dxe, dye, lastDx, dyf);
                    }
                }
                else
                {
                    if (remainder != 4 && remainder != 5)
                    {
                        throw new System.InvalidOperationException(string.Format(StringTable.GetString(-908917773), ctx.GetStack().GetCount()));
                    }
                    int count = (ctx.GetStack().GetCount() - remainder) / 8;
                    // Leading curve for remainder 4 or 5: it starts vertical and ends horizontal,
                    // so the following groups start horizontal.
                    double dy1 = ctx.GetStack().Shift();
                    double dx2 = ctx.GetStack().Shift();
                    double dy2 = ctx.GetStack().Shift();
                    double dx3 = ctx.GetStack().Shift();
                    // The fifth operand belongs to this first curve only when it is the sole value
                    // left, i.e. 5 operands in total; with more groups, a remainder of 5 is read
                    // by the last curve instead.
                    double dy3 = (ctx.GetStack().GetCount() == 1) ? ctx.GetStack().Shift() : 0.0;
                    ctx.CurveTo(0.0, dy1, dx2, dy2, dx3, dy3);
                    for (int i = 0; i < count; i++)
                    {
                        double dxa = ctx.GetStack().Shift();
                        double dxb = ctx.GetStack().Shift();
                        double dyb = ctx.GetStack().Shift();
                        double dyc = ctx.GetStack().Shift();
                        ctx.CurveTo(dxa, 0.0, dxb, dyb, 0.0, dyc);
                        double dyd = ctx.GetStack().Shift();
                        double dxe = ctx.GetStack().Shift();
                        double dye = ctx.GetStack().Shift();
                        double dxf = ctx.GetStack().Shift();
                        double lastDy = 0.0;
                        if (i == count - 1 && remainder == 5)
                        {
                            lastDy = ctx.GetStack().Shift();
                        }
                        ctx.CurveTo(0.0, dyd, dxe, dye, dxf, lastDy);
                    }
                }
                ctx.GetStack().Clear();
            })
        },
        {
            31,
            new OperatorEntry(StringTable.GetString(-908918343), delegate(CharStringContext ctx)
            {
                // Horizontal-start counterpart of code 30. The same remainder rules apply with the
                // x and y roles swapped; e.g. 8 operands draw a horizontal-start curve followed by
                // a vertical-start curve.
                int remainder = ctx.GetStack().GetCount() % 8;
                if (remainder <= 1)
                {
                    int count = (ctx.GetStack().GetCount() - remainder) / 8;
                    for (int i = 0; i < count; i++)
                    {
                        double dxa = ctx.GetStack().Shift();
                        double dxb = ctx.GetStack().Shift();
                        double dyb = ctx.GetStack().Shift();
                        double dyc = ctx.GetStack().Shift();
                        ctx.CurveTo(dxa, 0.0, dxb, dyb, 0.0, dyc);
                        double dyd = ctx.GetStack().Shift();
                        double dxe = ctx.GetStack().Shift();
                        double dye = ctx.GetStack().Shift();
                        double dxf = ctx.GetStack().Shift();
                        double lastDy = 0.0;
                        if (i == count - 1 && remainder == 1)
                        {
                            lastDy = ctx.GetStack().Shift();
                        }
                        ctx.CurveTo(0.0, dyd, dxe, dye, dxf, lastDy);
                    }
                }
                else
                {
                    if (remainder != 4 && remainder != 5)
                    {
                        throw new System.InvalidOperationException(string.Format(StringTable.GetString(-908918219), ctx.GetStack().GetCount()));
                    }
                    int count = (ctx.GetStack().GetCount() - remainder) / 8;
                    double dx1 = ctx.GetStack().Shift();
                    double dx2 = ctx.GetStack().Shift();
                    double dy2 = ctx.GetStack().Shift();
                    double dy3 = ctx.GetStack().Shift();
                    // As in code 30, the first curve takes the fifth operand only when it is the
                    // sole value left.
                    double dx3 = (ctx.GetStack().GetCount() == 1) ? ctx.GetStack().Shift() : 0.0;
                    ctx.CurveTo(dx1, 0.0, dx2, dy2, dx3, dy3);
                    for (int i = 0; i < count; i++)
                    {
                        double dya = ctx.GetStack().Shift();
                        double dxb = ctx.GetStack().Shift();
                        double dyb = ctx.GetStack().Shift();
                        double dxc = ctx.GetStack().Shift();
                        ctx.CurveTo(0.0, dya, dxb, dyb, dxc, 0.0);
                        double dxd = ctx.GetStack().Shift();
                        double dxe = ctx.GetStack().Shift();
                        double dye = ctx.GetStack().Shift();
                        double dyf = ctx.GetStack().Shift();
                        double lastDx = 0.0;
                        if (i == count - 1 && remainder == 5)
                        {
                            lastDx = ctx.GetStack().Shift();
                        }
                        ctx.CurveTo(dxd, 0.0, dxe, dye, lastDx, dyf);
                    }
                }
                ctx.GetStack().Clear();
            })
        },
        {
            byte.MaxValue,
            new OperatorEntry(StringTable.GetString(-908908879), delegate(CharStringContext ctx)
            {
            })
        }
    };

    /// <summary>
    /// Handlers for two-byte operators, keyed by the byte after the escape code 12. Arithmetic and
    /// stack handlers use Pop and Push and do not clear, so their results stay as operands for a
    /// later command; the path handlers read with Shift and clear like the single-byte ones.
    /// </summary>
    private static readonly System.Collections.Generic.IReadOnlyDictionary<byte, OperatorEntry> EscapedOperators = new System.Collections.Generic.Dictionary<byte, OperatorEntry>
    {
        {
            3,
            new OperatorEntry(StringTable.GetString(-908918359), (CharStringContext ctx) => {
                // Pushes 1 only when both popped values are nonzero, otherwise 0.
                double first = ctx.GetStack().Pop();
                double second = ctx.GetStack().Pop();
                ctx.GetStack().Push((first == 0.0 || second == 0.0) ? 0 : 1);
            })
        },
        {
            4,
            new OperatorEntry(StringTable.GetString(-908918365), (CharStringContext ctx) => {
                // Pushes 0 only when both popped values are zero, otherwise 1.
                double first = ctx.GetStack().Pop();
                double second = ctx.GetStack().Pop();
                ctx.GetStack().Push((first == 0.0 && second == 0.0) ? 0 : 1);
            })
        },
        {
            5,
            new OperatorEntry(StringTable.GetString(-908918380), (CharStringContext ctx) => {
                // Logical negation: 0 becomes 1, and any nonzero value becomes 0.
                ctx.GetStack().Push((ctx.GetStack().Pop() == 0.0) ? 1 : 0);
            })
        },
        {
            9,
            new OperatorEntry(StringTable.GetString(-908918386), (CharStringContext ctx) => {
                ctx.GetStack().Push(Math.Abs(ctx.GetStack().Pop()));
            })
        },
        {
            10,
            new OperatorEntry(StringTable.GetString(-908918400), delegate(CharStringContext ctx)
            {
                double value = ctx.GetStack().Pop();
                ctx.GetStack().Push(ctx.GetStack().Pop() + value);
            })
        },
        {
            11,
            new OperatorEntry(StringTable.GetString(-908918278), delegate(CharStringContext ctx)
            {
                // The value popped first is subtracted from the one beneath it: pushing 7 then 2
                // leaves 5.
                double subtrahend = ctx.GetStack().Pop();
                double minuend = ctx.GetStack().Pop();
                ctx.GetStack().Push(minuend - subtrahend);
            })
        },
        {
            12,
            new OperatorEntry(StringTable.GetString(-908918292), delegate(CharStringContext ctx)
            {
                // Same operand order as subtraction: 8 then 2 leaves 4. A zero divisor yields an
                // infinity or NaN under double arithmetic rather than an exception.
                double divisor = ctx.GetStack().Pop();
                double dividend = ctx.GetStack().Pop();
                ctx.GetStack().Push(dividend / divisor);
            })
        },
        {
            14,
            new OperatorEntry(StringTable.GetString(-908918298), (CharStringContext ctx) => {
                ctx.GetStack().Push(-1.0 * ctx.GetStack().Pop());
            })
        },
        {
            15,
            new OperatorEntry(StringTable.GetString(-908918312), delegate(CharStringContext ctx)
            {
                // Pushes 1 when the two popped values are exactly equal, otherwise 0.
                double value = ctx.GetStack().Pop();
                ctx.GetStack().Push((value == ctx.GetStack().Pop()) ? 1 : 0);
            })
        },
        {
            18,
            new OperatorEntry(StringTable.GetString(-908918319), delegate(CharStringContext ctx)
            {
                // Discards the top value.
                ctx.GetStack().Pop();
            })
        },
        {
            20,
            new OperatorEntry(StringTable.GetString(-908918332), (CharStringContext ctx) => {
                // The index is on top and the value beneath it; the value is stored in the
                // context's transient slot at that index, truncated toward zero.
                double index = ctx.GetStack().Pop();
                ctx.StoreTransient(ctx.GetStack().Pop(), (int)index);
            })
        },
        {
            21,
            new OperatorEntry(StringTable.GetString(-908918722), (CharStringContext ctx) => {
                // Replaces the popped index with the value stored in that transient slot.
                ctx.GetStack().Push(ctx.LoadTransient((int)ctx.GetStack().Pop()));
            })
        },
        {
            22,
            new OperatorEntry(StringTable.GetString(-908918736), (CharStringContext ctx) => {
            })
        },
        {
            23,
            new OperatorEntry(StringTable.GetString(-908918747), delegate(CharStringContext ctx)
            {
                ctx.GetStack().Push(0.5);
            })
        },
        {
            24,
            new OperatorEntry(StringTable.GetString(-908918758), delegate(CharStringContext ctx)
            {
                double value = ctx.GetStack().Pop();
                ctx.GetStack().Push(ctx.GetStack().Pop() * value);
            })
        },
        {
            26,
            new OperatorEntry(StringTable.GetString(-908918772), (CharStringContext ctx) => {
                ctx.GetStack().Push(Math.Sqrt(ctx.GetStack().Pop()));
            })
        },
        {
            27,
            new OperatorEntry(StringTable.GetString(-908918777), delegate(CharStringContext ctx)
            {
                // Duplicates the top value.
                double value = ctx.GetStack().Pop();
                ctx.GetStack().Push(value);
                ctx.GetStack().Push(value);
            })
        },
        {
            28,
            new OperatorEntry(StringTable.GetString(-908918663), delegate(CharStringContext ctx)
            {
                // Swaps the top two values: the first-popped value goes back first, so the former
                // second value ends on top.
                double value = ctx.GetStack().Pop();
                double value2 = ctx.GetStack().Pop();
                ctx.GetStack().Push(value);
                ctx.GetStack().Push(value2);
            })
        },
        {
            29,
            new OperatorEntry(StringTable.GetString(-908918676), delegate(CharStringContext ctx)
            {
                // Pops an index, truncated to int, and pushes a copy of the entry GetAt returns
                // for it; the other entries stay in place.
                double index = ctx.GetStack().Pop();
                double value = ctx.GetStack().GetAt((int)index);
                ctx.GetStack().Push(value);
            })
        },
        {
            30,
            new OperatorEntry(StringTable.GetString(-908918688), (CharStringContext ctx) => {
            })
        },
        {
            34,
            new OperatorEntry(StringTable.GetString(-908918693), (CharStringContext ctx) => {
                // Clears operands only; nothing is drawn.
                ctx.GetStack().Clear();
            })
        },
        {
            35,
            new OperatorEntry(StringTable.GetString(-908918705), delegate(CharStringContext ctx)
            {
                // Two consecutive six-operand curves; a thirteenth operand is then read and
                // discarded before the stack is cleared.
                ctx.CurveTo(ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift());
                ctx.CurveTo(ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift(), ctx.GetStack().Shift());
                ctx.GetStack().Shift();
                ctx.GetStack().Clear();
            })
        },
        {
            36,
            new OperatorEntry(StringTable.GetString(-908918718), (CharStringContext ctx) => {
                ctx.GetStack().Clear();
            })
        },
        {
            37,
            new OperatorEntry(StringTable.GetString(-908918601), (CharStringContext ctx) => {
                // Eleven operands: five delta pairs for two curves plus one final value, d6.
                double dx1 = ctx.GetStack().Shift();
                double dy1 = ctx.GetStack().Shift();
                double dx2 = ctx.GetStack().Shift();
                double dy2 = ctx.GetStack().Shift();
                double dx3 = ctx.GetStack().Shift();
                double dy3 = ctx.GetStack().Shift();
                double dx4 = ctx.GetStack().Shift();
                double dy4 = ctx.GetStack().Shift();
                double dx5 = ctx.GetStack().Shift();
                double dy5 = ctx.GetStack().Shift();
                double d6 = ctx.GetStack().Shift();
                double sumX = dx1 + dx2 + dx3 + dx4 + dx5;
                double sumY = dy1 + dy2 + dy3 + dy4 + dy5;
                // The final value goes on the axis with the larger total movement, and the other
                // axis returns to the start by negating its sum; e.g. sumX 50 and sumY 10 end the
                // second curve with (d6, -10).
                bool horizontal = Math.Abs(sumX) > Math.Abs(sumY);
                ctx.CurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
                ctx.CurveTo(dx4, dy4, dx5, dy5, horizontal ? d6 : -sumX, horizontal ? -sumY : d6);
                ctx.GetStack().Clear();
            })
        }
    };

    /// <summary>
    /// Finds the handler for a recorded command. ProcessOperator records escaped commands only for
    /// codes in EscapedOperators and maps every other unknown code to byte.MaxValue, which has a
    /// no-op entry, so commands it builds always find a handler. An unknown code from anywhere else
    /// makes the indexer throw KeyNotFoundException.
    /// </summary>
    public static OperatorEntry GetHandler(CharStringFont.Glyph.GlyphCommand command) {
        if (command.IsEscaped()) {
            return EscapedOperators[command.GetCode()];
        }
        return Operators[command.GetCode()];
    }

    /// <summary>
    /// Parses one glyph per charstring, naming it by position through names and taking its
    /// subroutine sets from boundsProvider. names is not checked for null. Glyphs are stored by
    /// name, so a repeated name keeps the later glyph.
    /// </summary>
    public static CharStringFont ParseCharStrings(System.Collections.Generic.IReadOnlyList<System.Collections.Generic.IReadOnlyList<byte>> charStrings,
            GlyphBoundsProvider boundsProvider, IStringTable names) 
    { 
        if (charStrings == null) {
            throw new System.ArgumentNullException(StringTable.GetString(-908918613));
        }
        if (boundsProvider == null) {
            throw new System.ArgumentNullException(StringTable.GetString(-908918626));
        }
        System.Collections.Generic.Dictionary<string, CharStringFont.Glyph> dictionary = new Dictionary<string, CharStringFont.Glyph>();
        for (int i = 0; i < charStrings.Count; i++) {
            System.Collections.Generic.IReadOnlyList<byte> list = charStrings[i];
            string key = names.GetFontName(i);
            ValueTuple<SectionHandle, SectionHandle> subroutines = boundsProvider.GetSubroutines(i);
            // Item1 is used as the global set and Item2 as the local set.
            SectionHandle globalSubroutines = subroutines.Item1;
            SectionHandle localSubroutines = subroutines.Item2;
            // ToList hands ParseGlyph a new list, because inlining subroutines rewrites the byte
            // list in place and the caller's list must stay unchanged.
            CharStringFont.Glyph value = ParseGlyph(System.Linq.Enumerable.ToList<byte>(list), localSubroutines, globalSubroutines);
            dictionary[key] = value;
        }
        return new CharStringFont(dictionary);
    }

    /// <summary>
    /// Limit on how many inlined subroutine bodies may enclose the current byte at once. ParseGlyph
    /// throws past it, which also stops a call that keeps expanding into itself.
    /// </summary>
    private const int MaxSubroutineDepth = 10;

    /// <summary>
    /// Scans the byte list once, growing it as subroutine calls are replaced by their bodies.
    /// Numbers go into one operand list for the whole glyph that is never cleared. Each command
    /// stores the operand count at the point it was read, which is how its handler later finds its
    /// operands.
    /// </summary>
    private static CharStringFont.Glyph ParseGlyph(System.Collections.Generic.List<byte> code, SectionHandle localSubroutines, SectionHandle globalSubroutines)
    {
        System.Collections.Generic.List<float> stack = new System.Collections.Generic.List<float>();
        System.Collections.Generic.List<CharStringFont.Glyph.GlyphCommand> instructions = new System.Collections.Generic.List<CharStringFont.Glyph.GlyphCommand>();
        System.Collections.Generic.List<int> subroutineEnds = new System.Collections.Generic.List<int>();
        for (int i = 0; i < code.Count; i++) {
            // subroutineEnds holds the end offsets of inlined bodies, innermost last. An entry is
            // dropped once the scan reaches it, so the list's size is the current nesting depth.
            while (subroutineEnds.Count > 0 && i >= subroutineEnds[subroutineEnds.Count - 1]) {
                subroutineEnds.RemoveAt(subroutineEnds.Count - 1);
            }
            byte b = code[i];
            // Bytes 0 to 31 are operators, except 28, which starts a 16-bit number.
            if (b <= 31 && b != 28) {
                int countBefore = code.Count;
                // Offset of the call's operand byte, which is where ProcessOperator inserts the
                // subroutine body.
                int callStart = i - 1;
                System.Nullable<CharStringFont.Glyph.GlyphCommand> nullable = ProcessOperator(b, code, stack, instructions, localSubroutines, globalSubroutines, ref i);
                if (b == 10 || b == 29) {
                    // The call swaps 2 bytes for the body, so the body length is the growth plus
                    // 2. Example: operand at 5, call at 6 and a 4-byte body grow the list by 2;
                    // the body fills 5..8, the new end is 9, and every enclosing end moves up by
                    // 2.
                    int inserted = code.Count - countBefore + 2;
                    for (int e = 0; e < subroutineEnds.Count; e++) {
                        subroutineEnds[e] += inserted - 2;
                    }
                    subroutineEnds.Add(callStart + inserted);
                    if (subroutineEnds.Count > MaxSubroutineDepth) {
                        throw new System.InvalidOperationException("Subroutine nesting exceeds the maximum depth of " + MaxSubroutineDepth + ".");
                    }
                }
                // Calls and returns yield no command, so the flattened program carries no call or
                // return markers.
                if (nullable.HasValue) {
                    instructions.Add(nullable.Value);
                }
            } else {
                // ReadNumber advances i past any extra bytes it consumes.
                float item = ReadNumber(b, code, ref i);
                stack.Add(item);
            }
        }
        return new CharStringFont.Glyph(stack, instructions);
    }

    /// <summary>
    /// Decodes one operand whose first byte is already read and leaves index on its last byte. 28
    /// gives a big-endian signed 16-bit value (0xFF 0xFE is -2). 32..246 give first-139, i.e.
    /// -107..107. 247..250 give (first-247)*256+next+108, so 247 0 is 108 and 250 255 is 1131.
    /// 251..254 are the negative mirror, -108 to -1131. Anything else, which ParseGlyph reaches
    /// only for 255, reads four bytes as a signed 16.16 fixed-point value.
    /// </summary>
    private static float ReadNumber(byte first, System.Collections.Generic.IReadOnlyList<byte> code, ref int index) {
        if (first == 28) {
            return (float)((short)((int)code[++index] << 8 | (int)code[++index]));
        }
        if (first >= 32 && first <= 246) {
            return (float)((int)first - 139);
        }
        if (first >= 247 && first <= 250) {
            byte second = code[++index];
            return (float)((int)(first - 247) * 256 + (int)second + 108);
        }
        if (first >= 251 && first <= 254) {
            byte second = code[++index];
            return (float)(-(float)((int)(first - 251) * 256) - (int)second - 108);
        }
        int integerPart = (short)((int)code[++index] << 8 | (int)code[++index]);
        int fractionPart = (int)code[++index] << 8 | (int)code[++index];
        // Example: 00 01 80 00 is 1 + 32768/65536 = 1.5.
        return (float)integerPart + (float)fractionPart / 65536f;
    }

    /// <summary>
    /// Turns one operator byte into a command, or returns null for subroutine calls and returns.
    /// Calls are inlined by editing code in place, and hint-mask operators also move index past
    /// their mask bytes.
    /// </summary>
    private static System.Nullable<CharStringFont.Glyph.GlyphCommand> ProcessOperator(
        byte op, System.Collections.Generic.List<byte> code, 
        System.Collections.Generic.List<float> stack, 
        System.Collections.Generic.List<CharStringFont.Glyph.GlyphCommand> instructions, 
        SectionHandle localSubroutines, SectionHandle globalSubroutines, ref int index) 
    {
        if (op == 12) {
            // The escaped code is the next byte; unknown escaped codes become the no-op
            // byte.MaxValue command.
            byte escaped = code[++index];
            if (EscapedOperators.ContainsKey(escaped)) {
                return new CharStringFont.Glyph.GlyphCommand(stack.Count, true, escaped);
            }
            return new CharStringFont.Glyph.GlyphCommand(stack.Count, false, byte.MaxValue);
        } else {
            if (op == 10 || op == 29) {
                bool isLocal = op == 10;
                if (stack.Count == 0) {
                    throw new System.InvalidOperationException("Subroutine call without an operand.");
                }
                // The call's operand is the last number read, truncated to int. It is offset by
                // GetSubroutineBias for the subroutine count before the range check.
                int number = (int)stack[stack.Count - 1];
                int subroutineCount = isLocal ? localSubroutines.Count : globalSubroutines.Count;
                int subroutineIndex = CharStringContext.GetSubroutineBias(subroutineCount) + number;
                if (subroutineIndex < 0 || subroutineIndex >= subroutineCount) {
                    throw new System.InvalidOperationException("Subroutine index " + subroutineIndex + " is out of range.");
                }
                System.Collections.Generic.IReadOnlyList<byte> list = isLocal ? localSubroutines[subroutineIndex] : globalSubroutines[subroutineIndex];
                // Removes the byte before the call and the call byte itself, then inserts the body
                // at that spot.
                code.RemoveRange(index - 1, 2);
                code.InsertRange(index - 1, list);
                // The operand was only the subroutine number, so it is dropped from the glyph's
                // operands.
                stack.RemoveAt(stack.Count - 1);
                // After the loop's i++, the scan resumes at index - 1, the first byte of the
                // inserted body.
                index -= 2;
                return null;
            } else if (op == 19 || op == 20) {
                // The mask bytes follow the operator in the stream; moving index past them keeps
                // them from being decoded as numbers or operators.
                int maskBytes = CountHintMaskBytes(stack, instructions);
                index += maskBytes;
            }
            if (Operators.ContainsKey(op)) {
                // A return ends an inlined body and is not recorded.
                if (op == 11) {
                    return null;
                }
                return new CharStringFont.Glyph.GlyphCommand(stack.Count, false, op);
            } else {
                return new CharStringFont.Glyph.GlyphCommand(stack.Count, false, byte.MaxValue);
            }
        }
    }

    /// <summary>
    /// Works out how many mask bytes follow a hint-mask operator: one bit per stem pair declared so
    /// far, rounded up to whole bytes. It walks the operand positions in order, with pending
    /// counting operands not yet consumed, and checks the commands recorded at each position. The
    /// mask operator being parsed is not yet in instructions, so only earlier commands are seen.
    /// </summary>
    private static int CountHintMaskBytes(System.Collections.Generic.IReadOnlyList<float> stack,
        System.Collections.Generic.IReadOnlyList<CharStringFont.Glyph.GlyphCommand> instructions)
    {
        int bits = 0;
        int pending = 0;
        bool maskFound = false;
        // Starting at -1 also covers commands recorded before any operand was read.
        for (int i = -1; i < stack.Count; i++) {
            if (i >= 0) {
                pending++;
            }
            // Commands whose stack count is i + 1 were read right after operand i.
            foreach (CharStringFont.Glyph.GlyphCommand item in System.Linq.Enumerable.Where<CharStringFont.Glyph.GlyphCommand>(instructions, (CharStringFont.Glyph.GlyphCommand x) => x.GetStackCount() == i + 1)) {
                if (!item.IsEscaped() && (item.GetCode() == 19 || item.GetCode() == 20)) {
                    // At an earlier mask, the operands pending before it count as stem pairs and
                    // the scan stops, so only stems before the first mask are counted.
                    if (!maskFound) {
                        maskFound = true;
                        bits += CountStemPairs(pending);
                        break;
                    }
                } 
                // Non-stem commands consume pending operands without adding bits; stem commands,
                // and escaped codes up to 35, turn pending operands into pairs.
                if (!item.IsEscaped() && !StemOperators.Contains(item.GetCode())) {
                    pending = 0;
                } else if (item.IsEscaped() && item.GetCode() > 35) {
                    pending = 0;
                } else {
                    bits += CountStemPairs(pending);
                    pending = 0;
                }
            }
            if (maskFound) {
                break;
            }
        }
        // With no earlier mask, operands left before this operator count as stem pairs too.
        // Example: a stem command with 6 operands gives 3 pairs and 4 pending operands give 2
        // more, so 5 bits round up to 1 byte; 9 pairs would need 2 bytes.
        int result = (int)Math.Ceiling((double)(bits + ((pending > 0 && !maskFound) ? CountStemPairs(pending) : 0)) / 8.0);
        return result;
    }

    /// <summary>
    /// Number of pairs in a count of operands, ignoring an odd leftover: 6 gives 3 and 5 gives 2.
    /// </summary>
    internal static int CountStemPairs(int valueCount) {
        if (valueCount % 2 == 0) {
            return valueCount / 2;
        }
        return (valueCount - 1) / 2;
    }
}
