/*
 * Reads a name and, depending on that name, an alias, an argument list and a property dictionary
 * from a LicensedNode's entries, resolving them through an IPersistentStore. All the work happens
 * in the constructor. It accepts each string entry as either a PdfName or an ITextArgument and
 * throws when a required entry is missing or the name is not one of the two handled kinds. The
 * getters then expose the results, and ToString joins them with the source node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SignatureInfo
{
    private readonly string name;
    private readonly string alias;
    /// <summary>
    /// Alias, arguments and properties stay null unless the first kind branch fills them, and
    /// properties also stays null there when its dictionary entry is absent.
    /// </summary>
    private readonly System.Collections.Generic.IReadOnlyList<string> arguments;
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, Expression2> properties;
    private readonly LicensedNode source;
    internal SignatureInfo(LicensedNode node, IPersistentStore store)
    {
        this.source = node;
        // The name is tried as a PdfName first and then as text. If neither is found, construction
        // fails.
        if (ByteWriter.fmt<PdfName>(node.lpr(), PdfName.skj, store, out PdfName nameValue))
        {
            name = nameValue.GetItem();
        }
        else if (ByteWriter.fmt<ITextArgument>(node.lpr(), PdfName.skj, store, out ITextArgument nameText))
        {
            name = nameText.GetItem();
        }
        else
        {
            throw new System.ArgumentException(StringTable.plg(-908907662), StringTable.plg(-908933706));
        }

        // The name just read decides which further entries apply.
        string? kind = GetName();
        if (kind == StringTable.plg(-908907624))
        {
            PdfName? aliasValue;
            if (ByteWriter.fmt<PdfName>(node.lpr(), PdfName.sdx, store, out aliasValue))
            {
                alias = aliasValue.GetItem();
            }
            else if (ByteWriter.fmt<ITextArgument>(node.lpr(), PdfName.sdx, store, out ITextArgument aliasText))
            {
                alias = aliasText.GetItem();
            }
            else
            {
                throw new System.ArgumentException(StringTable.plg(-908907643), StringTable.plg(-908933706));
            }

            PdfName? argumentValue;
            // Arguments may be one name, one text, or an array of these. An array is converted
            // element by element in order, and any element of another type throws
            // NotImplementedException, which ends construction.
            if (ByteWriter.fmt<PdfName>(node.lpr(), PdfName.sbl, store, out argumentValue))
            {
                arguments = new string[1] { argumentValue.GetItem() };
            }
            else if (ByteWriter.fmt<ITextArgument>(node.lpr(), PdfName.sbl, store, out ITextArgument argumentText))
            {
                arguments = new string[1] { argumentText.GetItem() };
            }
            else if (ByteWriter.fmt<ExpressionList>(node.lpr(), PdfName.sbl, store, out ExpressionList? argumentList))
            {
                List<string> collected = new List<string>();
                foreach (Expression2 element in argumentList.GetItem())
                {
                    PdfName? elementName = element as PdfName;
                    if (elementName != null)
                    {
                        collected.Add(elementName.GetItem());
                    }
                    else
                    {
                        ITextArgument? elementText = element as ITextArgument;
                        if (elementText != null)
                        {
                            collected.Add(elementText.GetItem());
                        }
                        else
                        {
                            throw new System.NotImplementedException();
                        }
                    }
                }

                this.arguments = collected;
            }
            else
            {
                // When the arguments entry is absent, a one-element list holding a fixed string is
                // used, so this branch always sets arguments or throws.
                arguments = new string[1] { StringTable.plg(-908907981) };
            }

            PdfDictionary? propertyValues;
            // Returning here only skips the end of the constructor. Without the dictionary,
            // properties stays null.
            if (ByteWriter.fmt<PdfDictionary>(node.lpr(), PdfName.skw, store, out propertyValues))
            {
                this.properties = propertyValues.GetItem();
                return;
            }
        }
        else if (kind == StringTable.plg(-908907630))
        {
            // In this branch each recognized entry (seo as a dictionary or a list, sfk as a name,
            // sla as a list) throws NotImplementedException naming the key. When none is present
            // the object is built with only the name set.
            PdfDictionary? dictionaryValue;
            if (ByteWriter.fmt<PdfDictionary>(node.lpr(), PdfName.seo, store, out dictionaryValue))
            {
                throw new System.NotImplementedException(string.Format(StringTable.plg(-908868990), PdfName.seo));
            }
            else
            {
                ExpressionList? listValue;
                if (ByteWriter.fmt<ExpressionList>(node.lpr(), PdfName.seo, store, out listValue))
                {
                    throw new System.NotImplementedException(string.Format(StringTable.plg(-908868990), PdfName.seo));
                }
                else
                {
                    PdfName? nameEntry;
                    if (ByteWriter.fmt<PdfName>(node.lpr(), PdfName.sfk, store, out nameEntry))
                    {
                        throw new System.NotImplementedException(string.Format(StringTable.plg(-908868990), PdfName.sfk));
                    }
                    else if (ByteWriter.fmt<ExpressionList>(node.lpr(), PdfName.sla, store, out ExpressionList? entryList))
                    {
                        throw new System.NotImplementedException(string.Format(StringTable.plg(-908868990), PdfName.sla));
                    }
                }
            }
        }
        else
        {
            // Any other name is rejected, and the name is included in the message.
            throw new System.ArgumentException(StringTable.plg(-908907994) + this.GetName() + StringTable.plg(-908907905), StringTable.plg(-908921219));
        }
    }

    public string GetName()
    {
        return name;
    }

    public string? GetAlias()
    {
        return alias;
    }

    public System.Collections.Generic.IReadOnlyList<string> GetArguments()
    {
        return arguments;
    }

    public System.Collections.Generic.IReadOnlyDictionary<string, Expression2> GetProperties()
    {
        return properties;
    }

    public LicensedNode GetSource()
    {
        return this.source;
    }

    public override string ToString()
    {
        // GetSource is followed by a null-conditional, so a null source adds nothing to the
        // string.
        return GetName() + StringTable.plg(-908919880) + this.GetAlias() + StringTable.plg(-908933297) + string.Join(StringTable.plg(-908930337), GetArguments()) + StringTable.plg(-908907926) + GetSource()?.ToString();
    }
}
