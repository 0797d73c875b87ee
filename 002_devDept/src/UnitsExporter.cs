/*
 * Writes a fixed-layout text report to the TextWriter. It starts with four opening lines and a
 * header built from the encoded name, split into 72-character lines. Numbered lines follow for
 * description, project, units, tolerance, scale, owner and version. Their numbers shift by the
 * number of header lines. The entities then write themselves in two passes, and a closing line
 * carries the final id counts. After each entity, lvw receives the completed count and the total;
 * a false result closes the writer and ends the report without its closing line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

internal sealed class UnitsExporter : ExporterBase
{
    private TextWriter output;

    /// <summary>
    /// Constructor
    /// </summary>
    public UnitsExporter(TextWriter output)
    {
        this.output = output;
    }

    public void WriteReport(List<ElementBase2> entities, string name, string owner, string version, string description, string project, linearUnitsType linearUnitsType, double scale)
    {
        output.WriteLine(StringTable.plg(-908593104));
        output.WriteLine(StringTable.plg(-908593057));
        output.WriteLine(StringTable.plg(-908593018));
        output.WriteLine(StringTable.plg(-908592917));
        int headerLineCount;

        // The header is the encoded name plus a fixed suffix, and its length decides how many
        // lines it needs.
        string h = SerialHelper.EncodeLengthPrefix(name) + StringTable.plg(-908930337);

        if (h.Length <= 72)
        {
            headerLineCount = 1;
            output.WriteLine(StringTable.plg(-908592955), h);
        }
        else
        {
            // For example, a 150-character header needs Ceiling(150/72) = 3 lines of 72, 72 and 6
            // characters, numbered 2, 3 and 4.
            headerLineCount = (int)System.Math.Ceiling(h.Length / 72d);

            for (int i = 0; i < headerLineCount; i++)
            {
                int startAt = 72 * i;
                // Every chunk is 72 characters except the last, which takes whatever remains.
                int length = startAt + 72 < h.Length ? 72 : h.Length - startAt;

                output.WriteLine(StringTable.plg(-908591309), h.Substring(startAt, length), 2 + i);
            }
        }

        // Description, owner and version are each cut to their first 68 characters before
        // encoding; a null value would throw here.
        var descriptionscaped = description.Length > 68 ? description.Substring(0, 68) : description;
        // With a one-line header, the description is numbered 3, project 4, and so on, up to 12
        // for the line after version.
        output.WriteLine(StringTable.plg(-908591309), SerialHelper.EncodeLengthPrefix(descriptionscaped) + StringTable.plg(-908930337), 2 + headerLineCount);

        output.WriteLine(StringTable.plg(-908591309), SerialHelper.EncodeLengthPrefix(StringTable.plg(-908597589) + project) + StringTable.plg(-908930337), 3 + headerLineCount);
        output.WriteLine(StringTable.plg(-908591329), 4 + headerLineCount);
        output.WriteLine(StringTable.plg(-908591292), 5 + headerLineCount);

        int units = 0;
        string unitsDescription = string.Empty;
        // Each supported unit type maps to a numeric code and a description. Any other value
        // throws with the type name appended.
        switch (linearUnitsType)
        {
            case linearUnitsType.Inches:
                units = 1; // Inches
                unitsDescription = StringTable.plg(-908591185);
                break;
            case linearUnitsType.Centimeters:
                units = 10; // Centimeters
                unitsDescription = StringTable.plg(-908860333);
                break;
            case linearUnitsType.Feet:
                units = 4; // Feet
                unitsDescription = StringTable.plg(-908860326);
                break;
            case linearUnitsType.Millimeters:
                units = 2; // Millimeters
                unitsDescription = StringTable.plg(-909050454);
                break;
            case linearUnitsType.Miles:
                units = 5; // Miles
                unitsDescription = StringTable.plg(-908591200);
                break;
            case linearUnitsType.Meters:
                units = 6; // Meters
                unitsDescription = StringTable.plg(-908958074);
                break;
            case linearUnitsType.Mils:
                units = 8; // Mils
                unitsDescription = StringTable.plg(-908591214);
                break;
            case linearUnitsType.Microns:
                units = 9; // Microns
                unitsDescription = StringTable.plg(-908913996);
                break;
            case linearUnitsType.Kilometers:
                units = 7; // Kilometers
                unitsDescription = StringTable.plg(-908591207);
                break;
            case linearUnitsType.Microinches:
                units = 11; // Microinches
                unitsDescription = StringTable.plg(-908591228);
                break;
            default:
                throw new System.Exception(StringTable.plg(-908880831) + linearUnitsType.ToString());
        }

        // This line includes DateTime.Now, so two runs with equal input produce different output.
        string databaseVersion = string.Format(StringTable.plg(-908591106), units, SerialHelper.EncodeLengthPrefix(unitsDescription), System.DateTime.Now);

        output.WriteLine(StringTable.plg(-908591309), databaseVersion, 6 + headerLineCount);
        // Invariant culture keeps '.' as the decimal separator for the fixed 1e-08 value and for
        // the scale, whatever the thread's locale.
        output.WriteLine(StringTable.plg(-908591309), 1e-08.ToString(StringTable.plg(-908942919), CultureInfo.InvariantCulture.NumberFormat) + StringTable.plg(-908930337), 7 + headerLineCount);
        output.WriteLine(StringTable.plg(-908591309), scale.ToString(StringTable.plg(-908942919), CultureInfo.InvariantCulture.NumberFormat) + StringTable.plg(-908930337), 8 + headerLineCount);
        var ownerscaped = owner.Length > 68 ? owner.Substring(0, 68) : owner;
        output.WriteLine(StringTable.plg(-908591309), SerialHelper.EncodeLengthPrefix(ownerscaped) + StringTable.plg(-908930337), 9 + headerLineCount);
        var versionscaped = version.Length > 68 ? version.Substring(0, 68) : version;
        output.WriteLine(StringTable.plg(-908591309), SerialHelper.EncodeLengthPrefix(versionscaped) + StringTable.plg(-908930337), 10 + headerLineCount);
        output.WriteLine(StringTable.plg(-908591157), 11 + headerLineCount);

        // Both counters start at 1, and each entity call advances them by reference. The closing
        // line subtracts 1 to report how many ids were used.
        int nextFreeId = 1;
        int nextFreeIdAppInfo = 1;

        var count = entities.Count;
        // Progress runs from 1 to 2×count over both passes. With 5 entities, the first pass
        // reports 1–5 of 10 and the second 6–10.
        var totalCount = count * 2; // two passes over the entities

        for (int i = 0; i < count; i++)
        {
            entities[i].__n7fd4b523031645c43b7114fa(output, ref nextFreeId);

            if (lvw(i + 1, totalCount) == false)
            {
                // Stopping early closes the writer here. On normal completion the writer is left
                // open for the caller.
                output.Close();
                return;
            }
        }

        for (int i = 0; i < count; i++)
        {
            entities[i].__n2bfb89cdb2771a476436687f(output, ref nextFreeIdAppInfo);

            if (lvw(count + i + 1, totalCount) == false)
            {
                output.Close();
                return;
            }
        }

        // The first number is the last numbered header line, followed by the ids used by each of
        // the two passes.
        output.WriteLine(StringTable.plg(-908591569), 11 + headerLineCount, nextFreeId - 1, nextFreeIdAppInfo - 1);
    }
}
