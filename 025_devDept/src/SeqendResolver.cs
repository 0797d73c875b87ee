/*
 * Handles a parsed record whose owner type is the sequence-end type. It finds the owning record
 * through the link, detaches the link target, and picks a lookup key from the owner's name prefix.
 * It gets the owner's record table or creates one. Table lookups run only when the caller supplied
 * neither a count nor blocks.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Resolves the owner of a sequence end record.
/// </summary>
internal sealed class SeqendResolver
{
    public SeqendResolver()
    {
    }

    public static void ResolveSeqend(ParsedRecord2 record, uint count, BlockInfo[] blocks)
    {
        DecodeState state = record.Layer;
        // Any other owner type is left untouched.
        if (record.Owner != DwgObjectType.DWG_TYPE_SEQEND)
            return;

        ParsedRecord2 owner = Converter2.FindOwner(state, record.Header.Common.Link);
        if (owner == null)
            return;

        record.Header.Common.Link.Target = null;

        Dictionary<string, LookupTables.TableColumn> columns;
        string key = TextHelper.StartsWithText(owner.Name, StringLookup.GetString(1159986843)) ? StringLookup.GetString(1159893038) : StringLookup.GetString(1159961174);

        RecordTable table = owner.Header.Common.Extras.Table;
        if (table == null)
        {
            table = new RecordTable();
            table.Initialize(owner.Header.Common);
        }

        // The column map is keyed by Key; ToDictionary throws if two columns share a key.
        if (count == 0u && blocks == null)
        {
            columns = ((IEnumerable<LookupTables.TableColumn>)LookupTables.Columns).ToDictionary(column => column.Key);
            LookupTables.Lookup(table, owner.Name, StringLookup.GetString(1159861193), ref count, (LookupTables.TableRow)null, columns);
            LookupTables.Lookup(table, owner.Name, key, ref blocks, (LookupTables.TableRow)null, columns);
        }
    }
}
