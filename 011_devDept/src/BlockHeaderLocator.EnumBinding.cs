/*
 * Binds a named value to a header entry by looking up a definition under a resource-string prefix
 * plus the name, then matching the result against a chain of record types. For the first type that
 * matches, PrepareEntry fills in the entry's kind, length, description and title, and only then is
 * the definition stored in its own slot under entry.Entries.Records.Entries. That definition, or
 * its Core or Content member, is then attached to entry.Entries.Records. A definition of any other
 * type throws, and on success the entry's checksum is copied onto the records.
 */
using System;

internal sealed partial class BlockHeaderLocator
{
    /// <summary>
    /// entry is passed by ref and handed on by ref to PrepareEntry, so every field write lands on
    /// the caller's entry.
    /// </summary>
    public static void BindEnumValue(string name, FontFile font, ref HeaderEntry entry)
    {
        // The lookup key is a resource string followed by name, so the same name can reach
        // FindDefinition and, in PrepareEntry, Enum.Parse under different prefixes.
        object definition = FindDefinition(StringResources.GetString(922939311) + name);
        // Tests run top to bottom and only the first match is taken. A null definition matches
        // none of them and falls through to the throw.
        if (definition is HeaderRecord header)
        {
            // PrepareEntry runs before the slot is assigned in every branch, so a name that fails
            // to parse as an ObjectType stops the binding before anything is stored or attached.
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Header = header;
            // The attach target is always entry.Entries.Records. Header-style definitions attach
            // through their Core member.
            entry.Entries.Records.Entries.Header.Core.Attach(entry.Entries.Records);
        }
        else if (definition is LinkSegment link)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Link = link;
            // Some types, such as this one, attach through a Content member instead of Core.
            entry.Entries.Records.Entries.Link.Content.Attach(entry.Entries.Records);
        }
        else if (definition is FlagRecord flag)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Flag = flag;
            entry.Entries.Records.Entries.Flag.Content.Attach(entry.Entries.Records);
        }
        else if (definition is EmptyRecord emptyRecord)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.EmptyRecord = emptyRecord;
            entry.Entries.Records.Entries.EmptyRecord.Core.Attach(entry.Entries.Records);
        }
        else if (definition is RangeBounds range)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Range = range;
            entry.Entries.Records.Entries.Range.Core.Attach(entry.Entries.Records);
        }
        else if (definition is EmptyState2 emptyState)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.EmptyState = emptyState;
            entry.Entries.Records.Entries.EmptyState.Core.Attach(entry.Entries.Records);
        }
        else if (definition is SealedMarker sealedMarker)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Sealed = sealedMarker;
            entry.Entries.Records.Entries.Sealed.Core.Attach(entry.Entries.Records);
        }
        else if (definition is IndexedRecord indexed)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Indexed = indexed;
            entry.Entries.Records.Entries.Indexed.Core.Attach(entry.Entries.Records);
        }
        else if (definition is EmptyElement emptyElement)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.EmptyElement = emptyElement;
            entry.Entries.Records.Entries.EmptyElement.Core.Attach(entry.Entries.Records);
        }
        else if (definition is ReferenceRecord reference)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Reference = reference;
            entry.Entries.Records.Entries.Reference.Core.Attach(entry.Entries.Records);
        }
        else if (definition is Sentinel sentinel)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Sentinel = sentinel;
            entry.Entries.Records.Entries.Sentinel.Core.Attach(entry.Entries.Records);
        }
        else if (definition is RecordBlock block)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Block = block;
            entry.Entries.Records.Entries.Block.Content.Attach(entry.Entries.Records);
        }
        else if (definition is MeasurementSet measurements)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Measurements = measurements;
            entry.Entries.Records.Entries.Measurements.Content.Attach(entry.Entries.Records);
        }
        else if (definition is DelimitedElement delimited)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Delimited = delimited;
            entry.Entries.Records.Entries.Delimited.Core.Attach(entry.Entries.Records);
        }
        else if (definition is LayerGroup layers)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Layers = layers;
            // Layer groups, containers, plain, titled, labeled, counter and ConfigBlock entries
            // are attached directly, with no Core or Content hop.
            entry.Entries.Records.Entries.Layers.Attach(entry.Entries.Records);
        }
        else if (definition is ArrayContainer container)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Container = container;
            entry.Entries.Records.Entries.Container.Attach(entry.Entries.Records);
        }
        else if (definition is PlainEntry plain)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Plain = plain;
            entry.Entries.Records.Entries.Plain.Attach(entry.Entries.Records);
        }
        else if (definition is ConfigBlock2 config2)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Config2 = config2;
            entry.Entries.Records.Entries.Config2.Content.Attach(entry.Entries.Records);
        }
        else if (definition is WaveData wave)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Wave = wave;
            entry.Entries.Records.Entries.Wave.Content.Attach(entry.Entries.Records);
        }
        else if (definition is TitledRecord titled)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Titled = titled;
            entry.Entries.Records.Entries.Titled.Attach(entry.Entries.Records);
        }
        else if (definition is ConfigBlock config)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Config = config;
            entry.Entries.Records.Entries.Config.Attach(entry.Entries.Records);
        }
        else if (definition is ConfigBlock4 config4)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Config4 = config4;
            entry.Entries.Records.Entries.Config4.Content.Attach(entry.Entries.Records);
        }
        else if (definition is LabeledRecord labeled)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Labeled = labeled;
            entry.Entries.Records.Entries.Labeled.Attach(entry.Entries.Records);
        }
        else if (definition is CounterNode counter)
        {
            PrepareEntry(name, font, ref entry);
            entry.Entries.Records.Entries.Counter = counter;
            entry.Entries.Records.Entries.Counter.Attach(entry.Entries.Records);
        }
        else
        {
            // Reached for any definition type not listed above, including a null lookup result,
            // and nothing is bound.
            throw new Exception(StringResources.GetString(922939280));
        }
        // Runs only after a successful branch, because the else path throws first.
        entry.Entries.Records.Checksum = entry.Checksum;
    }

    /// <summary>
    /// Fills the entry's identifying fields from name. Kind, Length and Description are all derived
    /// from one parsed enum value.
    /// </summary>
    private static void PrepareEntry(string name, FontFile font, ref HeaderEntry entry)
    {
        // Enum.Parse throws if the prefixed name is not an ObjectType member, which aborts
        // BindEnumValue before any slot is assigned.
        entry.Kind = (ObjectType)Enum.Parse(typeof(ObjectType), StringResources.GetString(922892033) + name);
        // Length holds the numeric value of the kind, and that value drives the threshold test
        // below.
        entry.Length = (int)entry.Kind;
        entry.Description = EnumNameHelper.GetName(entry.Kind);
        entry.Title = name;
        // When the helper has no name for the kind, the raw name passed in becomes the
        // description.
        if (entry.Description == null)
        {
            entry.Description = entry.Title;
        }
        // If font.Height shares any bit with the IsolateStrings mask, the description is replaced
        // by a fresh string instance with the same text.
        if ((font.Height & OptionFlags.IsolateStrings()) != 0)
        {
            entry.Description = string.Copy(entry.Description);
        }
        // For example, a kind whose numeric value is 80 gives Length 80, so the owner is updated.
        // A kind with value 40 skips this call. The update runs after every other field is set, so
        // UpdateOwner sees the finished entry.
        if (entry.Length >= 72)
        {
            UpdateOwner(entry.Owner, entry);
        }
    }
}
