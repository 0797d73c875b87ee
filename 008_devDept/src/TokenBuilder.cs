/*
 * Build creates a DocumentBuilder, runs the inherited nhe over the token source and string list,
 * and returns builder.zmi(). ApplyOpcode maps the opcode byte from c.nho() to one builder setter
 * and takes the argument from operand list b. Opcodes 6 to 9 use nhk(b), 19 uses nhj(b, -1), 10,
 * 11, 20 and 21 read nht of the first operand, and 12 dispatches again on the sub-code from
 * c.nhp().
 */
using System;
using System.Collections.Generic;

internal sealed class TokenBuilder : ApplyBase<Document, Document.DocumentBuilder>
{
    public TokenBuilder()
    {
    }

    public override Document Build(ITokenSource a, System.Collections.Generic.IReadOnlyList<System.String> b)
    {
        Document.DocumentBuilder builder = new Document.DocumentBuilder();
        nhe(builder, a, b);
        return builder.zmi();
    }

    protected override void ApplyOpcode(Document.DocumentBuilder a, System.Collections.Generic.List<ApplyBase<Document, Document.DocumentBuilder>.adv> b, ApplyBase<Document, Document.DocumentBuilder>.adu c, System.Collections.Generic.IReadOnlyList<System.String> d)
    {
        byte opcode = c.nho();
        // An opcode with no case falls through the switch and changes nothing on the builder.
        switch (opcode)
        {
            case 6:
                a.aiko(ApplyBase<Document, Document.DocumentBuilder>.nhk(b));
                break;
            case 7:
                a.aikq(ApplyBase<Document, Document.DocumentBuilder>.nhk(b));
                break;
            case 8:
                a.aiks(ApplyBase<Document, Document.DocumentBuilder>.nhk(b));
                break;
            case 9:
                a.aiku(ApplyBase<Document, Document.DocumentBuilder>.nhk(b));
                break;
            case 10:
                // Each case that reads b[0] needs at least one operand; with an empty list, the
                // List indexer throws ArgumentOutOfRangeException.
                a.ailc(new System.Nullable<System.Decimal>(b[0].nht()));
                break;
            case 11:
                a.aile(new System.Nullable<System.Decimal>(b[0].nht()));
                break;
            case 12:
                {
                    // Opcode 12 needs a sub-code and throws InvalidOperationException without one.
                    // A sub-code with no case below is skipped, like an unknown opcode.
                    if (!c.nhp().HasValue)
                    {
                        throw new System.InvalidOperationException("Not set subformat.");
                    }
                    switch (c.nhp().Value)
                    {
                        case 9:
                            a.aikw(new System.Nullable<System.Decimal>(b[0].nht()));
                            break;
                        case 10:
                            a.aiky(b[0].nhs());
                            break;
                        case 11:
                            a.aila(b[0].nhs());
                            break;
                        case 12:
                            // Sub-codes 12 and 13 take their value from nhl(b) rather than from
                            // the first operand.
                            a.ailg(ApplyBase<Document, Document.DocumentBuilder>.nhl(b));
                            break;
                        case 13:
                            a.aili(ApplyBase<Document, Document.DocumentBuilder>.nhl(b));
                            break;
                        case 14:
                            // The flag is true only when the operand equals exactly 1, so 0, 2 and
                            // 0.5 all give false.
                            a.ailk(new System.Nullable<System.Boolean>(b[0].nht() == decimal.One));
                            break;
                        case 17:
                            a.ailm(b[0].nhs());
                            break;
                        case 18:
                            a.ailo(new System.Nullable<System.Decimal>(b[0].nht()));
                            break;
                        case 19:
                            // Sub-code 19, and opcodes 20 and 21, pass the decimal directly
                            // instead of wrapping it in a Nullable as the other decimal setters
                            // do.
                            a.zmb(b[0].nht());
                            break;
                    }
                    break;
                }
            case 19:
                a.zmd(new System.Nullable<System.Int32>(ApplyBase<Document, Document.DocumentBuilder>.nhj(b, -1)));
                break;
            case 20:
                a.zmf(b[0].nht());
                break;
            case 21:
                {
                    a.zmh(b[0].nht());
                    break;
                }
        }
    }
}
