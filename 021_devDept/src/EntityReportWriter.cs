/*
 * Writes a text file as pairs of lines, a group code followed by its value. The output is a
 * SECTION/HEADER block of numbered $ variables holding the description, title, company, units, two
 * numeric values, project name and material. It is followed by every entity's definition, then
 * every entity's data, then ENDSEC and EOF. Entities write themselves through WriteDefinition and
 * WriteData, each taking a handle counter by ref. Progress is reported through the base class
 * after each entity in both passes, and a false result stops the export.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

internal sealed class EntityReportWriter : LoaderBase
{
    private TextWriter writer;

    public EntityReportWriter(TextWriter writer)
    {
        this.writer = writer;
    }

    /// <summary>
    /// The writer is closed here only when progress reporting cancels; after a normal finish it is
    /// left open for the caller.
    /// </summary>
    public void WriteHeaderAndEntries(List<EntityBase> entities, string description, string projectName, string material, string title, string company, linearUnitsType units, double scale)
    {
        writer.WriteLine("0");
        writer.WriteLine("SECTION");
        //HEADER
        writer.WriteLine("2");
        writer.WriteLine("HEADER");

        int lineCount, unitCode;
        string unitName;

        // The description is split into 72-character chunks, each written as its own group with a
        // numbered $ variable, and lineCount moves all later numbering. A text of up to 72
        // characters is one chunk; a 150-character text gives 3 chunks (72, 72, 6).
        string text = StringUtility.PrefixWithLength(description) + "\n";
        int index, count, total, start, length;
        lineCount = (int)Math.Ceiling(text.Length / 72.0);

        for (index = 0; index < lineCount; index++)
        {
            start = 72 * index;
            length = (start + 72 < text.Length) ? 72 : (text.Length - start);
            writer.WriteLine("3\n{0}\n9\n${1}", text.Substring(start, length), 2 + index);
        }

        // Title, project name and material are cut to their first 68 characters before the length
        // prefix is added; the company text is not cut.
        string shortTitle = title.Length > 68 ? title.Substring(0, 68) : title;
        // Variable numbers after the description continue from lineCount. With 3 description
        // chunks the title is $5, the company $6, and so on up to $14 for the required-versions
        // entry.
        writer.WriteLine("3\n{0}\n9\n${1}", StringUtility.PrefixWithLength(shortTitle) + "\n", 2 + lineCount);
        writer.WriteLine("3\n{0}\n9\n${1}", StringUtility.PrefixWithLength("For    " + company) + "\n", 3 + lineCount);
        writer.WriteLine("9\n$FILENAME\n9\n${0}", 4 + lineCount);
        writer.WriteLine("9\n$WINDOWINGPATH\n9\n${0}", 5 + lineCount);
        unitCode = 0;
        unitName = string.Empty;
        // Each supported unit gets a numeric code and a name for the units block. Any other value
        // throws, which stops the export with the header only partly written.
        switch (units)
        {
            case linearUnitsType.Millimeters:
                unitCode = 1;
                unitName = "Millimeters";
                break;
            case linearUnitsType.Centimeters:
                unitCode = 2;
                unitName = "Centimeters";
                break;
            case linearUnitsType.Inches:
                unitCode = 4;
                unitName = "Inches";
                break;
            case linearUnitsType.Feet:
                unitCode = 5;
                unitName = "Feet";
                break;
            case linearUnitsType.Miles:
                unitCode = 6;
                unitName = "Miles";
                break;
            case linearUnitsType.Meters:
                unitCode = 7;
                unitName = "Meters";
                break;
            case linearUnitsType.Kilometers:
                unitCode = 8;
                unitName = "Kilometers";
                break;
            case linearUnitsType.Microns:
                unitCode = 9;
                unitName = "Micron";
                break;
            case linearUnitsType.Yards:
                unitCode = 10;
                unitName = "Yards";
                break;
            case linearUnitsType.Microinches:
                unitCode = 11;
                unitName = "Microinches";
                break;
            default:
                throw new Exception("Not supported Linear Units: " + units.ToString());
        }
        string unitsText = string.Format("0\nVARIABLE\n2\n$INSUNITS\n70\n{0}\n1\n{1}\n", unitCode, StringUtility.PrefixWithLength(unitName), DateTime.Now);
        writer.WriteLine("3\n{0}\n9\n${1}", unitsText, 6 + lineCount);

        // Invariant culture keeps '.' as the decimal separator whatever the machine's locale. The
        // fixed value is written as 1.00000000E-08, and a scale of 2.5 as 2.50000000E+00.
        writer.WriteLine("3\n{0}\n9\n${1}", (1E-08).ToString("0.00000000E+00", CultureInfo.InvariantCulture.NumberFormat) + "\n", 7 + lineCount);

        writer.WriteLine("3\n{0}\n9\n${1}", scale.ToString("0.00000000E+00", CultureInfo.InvariantCulture.NumberFormat) + "\n", 8 + lineCount);

        string shortProjectName = projectName.Length > 68 ? projectName.Substring(0, 68) : projectName;
        writer.WriteLine("3\n{0}\n9\n${1}", StringUtility.PrefixWithLength(shortProjectName) + "\n", 9 + lineCount);

        string shortMaterial = material.Length > 68 ? material.Substring(0, 68) : material;

        writer.WriteLine("3\n{0}\n9\n${1}", StringUtility.PrefixWithLength(shortMaterial) + "\n", 10 + lineCount);

        writer.WriteLine("9\n$REQUIREDVERSIONS\n93\n{0}", 11 + lineCount);

        //ENTITIES
        int definitionHandle = 1;
        int dataHandle = 1;
        count = entities.Count;
        // Both passes over the same list share one progress range. With 3 entities, the definition
        // pass reports 1, 2, 3 of 6 and the data pass 4, 5, 6 of 6.
        total = count * 2;
        for (index = 0; index < count; index++)
        {
            // Each entity may advance definitionHandle itself, so the order of the list decides
            // which handles each entity receives.
            entities[index].WriteDefinition(writer, ref definitionHandle);

            if (!ReportProgress(index + 1, total))
            {
                // Cancelling ends the output without ENDSEC or EOF.
                writer.Close();
                return;
            }
        }

        for (index = 0; index < count; index++)
        {
            entities[index].WriteData(writer, ref dataHandle);

            if (!ReportProgress(count + index + 1, total))
            {
                writer.Close();
                return;
            }
        }
        writer.WriteLine("0\nENDSEC\n9\nEOF", 11 + lineCount, definitionHandle - 1, dataHandle - 1);
    }
}
