/*
 * Writes an exchange file as fixed-width text records: constant opening lines, then header fields
 * split or truncated to fit 72-character records with running record numbers, then two passes over
 * the entities and a closing summary line. WriteReport does all of it in one call. Each entity
 * writes its own records through the shared TextWriter, and two counters passed by reference carry
 * the next record numbers from one entity to the next. Progress is reported after every entity in
 * both passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

sealed class ExchangeFileSectionWriter : LoaderBase
{
    /// <summary>
    /// Supplied by the caller; WriteReport closes it only when progress reporting cancels, and
    /// otherwise leaves it open.
    /// </summary>
    private TextWriter writer;

    public ExchangeFileSectionWriter(TextWriter writer)
    {
        this.writer = writer;
    }

    /// <summary>
    /// Every record after the product text is numbered relative to headerLines, so adding or
    /// removing a field line means shifting every later offset, including the 11 + headerLines in
    /// the closing line. A null fileName, author or organization throws at its Length check.
    /// </summary>
    public void WriteReport(List<Entity2> entities, string productId, string author, string organization, string fileName, string systemVersion, linearUnitsType units, double maxCoordinate)
    {
        this.writer.WriteLine(
            StringResources.GetString(923234038));
        this.writer.WriteLine(
            StringResources.GetString(923233951));
        this.writer.WriteLine(
            StringResources.GetString(923233864));
        this.writer.WriteLine(
            StringResources.GetString(923233835));
        int headerLines;
        int chunk;
        int unitFlag;
        string unitName;
        // The length is measured after the prefix and the common suffix are added, so both count
        // toward the 72-character limit.
        string productLine =
            StringCodec.PrefixWithLength(
                productId) +
            StringResources.GetString(923167762);
        if (productLine.Length <= 72)
        {
            headerLines = 1;
            this.writer.WriteLine(
                StringResources.GetString(923233801),
                productLine);
        }
        else
        {
            // Longer product text is cut into 72-character pieces: 150 characters give
            // Math.Ceiling(150 / 72.0) = 3 records holding characters 0–71, 72–143 and 144–149,
            // numbered 2, 3 and 4.
            headerLines =
                (int)Math.Ceiling(
                    (double)productLine.Length / 72.0);
            for (int i = 0; i < headerLines; i = chunk + 1)
            {
                chunk = i;
                int start = 72 * chunk;
                // Only the last piece can be shorter: at start 144 of 150, start + 72 passes the
                // length, so 6 characters are taken.
                int length =
                    start + 72 >= productLine.Length ? productLine.Length - start : 72;
                this.writer.WriteLine(
                    StringResources.GetString(923233779),
                    productLine.Substring(
                        start,
                        length),
                    2 + chunk);
            }
        }

        // Names longer than 68 characters lose their tail before the length prefix is added;
        // author and organization below are cut the same way.
        string truncatedFileName =
            fileName.Length > 68 ? fileName.Substring(
                0,
                68) : fileName;
        // In the split case the product pieces take numbers 2 through headerLines + 1, so 2 +
        // headerLines continues the sequence without a gap.
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            StringCodec.PrefixWithLength(
                truncatedFileName) +
            StringResources.GetString(923167762),
            2 + headerLines);
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            StringCodec.PrefixWithLength(
                StringResources.GetString(923233759) + systemVersion) +
            StringResources.GetString(923167762),
            3 + headerLines);
        this.writer.WriteLine(
            StringResources.GetString(923233744),
            4 + headerLines);
        this.writer.WriteLine(
            StringResources.GetString(923233659),
            5 + headerLines);
        // Each supported unit maps to a numeric flag and a name that are written together in one
        // record. No case produces flag 3. Any unit not listed throws, so nothing after this point
        // is written.
        unitFlag = 0;
        unitName = string.Empty;
        switch (units)
        {
            case linearUnitsType.Inches:
                {
                    unitFlag =
                        1;
                    unitName =
                        StringResources.GetString(923233632);
                    break;
                }

            case linearUnitsType.Millimeters:
                {
                    unitFlag =
                        2;
                    unitName =
                        StringResources.GetString(923142008);
                    break;
                }

            case linearUnitsType.Feet:
                {
                    unitFlag =
                        4;
                    unitName =
                        StringResources.GetString(923233623);
                    break;
                }

            case linearUnitsType.Miles:
                {
                    unitFlag =
                        5;
                    unitName =
                        StringResources.GetString(923233614);
                    break;
                }

            case linearUnitsType.Meters:
                {
                    unitFlag =
                        6;
                    unitName =
                        StringResources.GetString(923160843);
                    break;
                }

            case linearUnitsType.Kilometers:
                {
                    unitFlag =
                        7;
                    unitName =
                        StringResources.GetString(923233605);
                    break;
                }

            case linearUnitsType.Mils:
                {
                    unitFlag =
                        8;
                    unitName =
                        StringResources.GetString(923233596);
                    break;
                }

            case linearUnitsType.Microns:
                {
                    unitFlag =
                        9;
                    unitName =
                        StringResources.GetString(923160912);
                    break;
                }

            case linearUnitsType.Centimeters:
                {
                    unitFlag =
                        10;
                    unitName =
                        StringResources.GetString(923141999);
                    break;
                }

            case linearUnitsType.Microinches:
                {
                    unitFlag =
                        11;
                    unitName =
                        StringResources.GetString(923233586);
                    break;
                }

            default:
                {
                    throw (
                        new Exception(
                            StringResources.GetString(923146585) +
                            units.ToString()));
                }
        }

        // The record also embeds DateTime.Now, so two runs with identical input give different
        // output.
        string unitLine =
            string.Format(
                StringResources.GetString(923233576),
                unitFlag,
                StringCodec.PrefixWithLength(
                    unitName),
                DateTime.Now);
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            unitLine,
            6 + headerLines);
        // Both numeric fields use the invariant number format, so the decimal separator does not
        // follow the machine's culture; the first is always the constant 1E-08, the second the
        // caller's maxCoordinate.
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            1E-08.ToString(
                StringResources.GetString(923161942),
                CultureInfo.InvariantCulture.NumberFormat) +
            StringResources.GetString(923167762),
            7 + headerLines);
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            maxCoordinate.ToString(
                StringResources.GetString(923161942),
                CultureInfo.InvariantCulture.NumberFormat) +
            StringResources.GetString(923167762),
            8 + headerLines);
        string truncatedAuthor =
            author.Length > 68 ? author.Substring(
                0,
                68) : author;
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            StringCodec.PrefixWithLength(
                truncatedAuthor) +
            StringResources.GetString(923167762),
            9 + headerLines);
        string truncatedOrganization =
            organization.Length > 68 ? organization.Substring(
                0,
                68) : organization;
        this.writer.WriteLine(
            StringResources.GetString(923233779),
            StringCodec.PrefixWithLength(
                truncatedOrganization) +
            StringResources.GetString(923167762),
            10 + headerLines);
        this.writer.WriteLine(
            StringResources.GetString(923233523),
            11 + headerLines);
        // Both counters start at 1 and are advanced by the entities themselves through ref, so
        // each entity's records continue where the previous entity's stopped.
        int directoryIndex = 1;
        int parameterIndex = 1;
        int count = entities.Count;
        // Progress spans both passes: with 5 entities the first pass reports 1 to 5 of 10 and the
        // second 6 to 10. With an empty list both loops are skipped and no progress is reported.
        int total = count * 2;
        for (int j = 0; j < count; j++)
        {
            entities[j].WriteSection(
                this.writer,
                ref directoryIndex);
            // When ReportProgress returns false the writer is closed and the method returns without the
            // terminating line, leaving the file incomplete.
            if (!this.ReportProgress(
                    j + 1,
                    total))
            {
                this.writer.Close();
                return;
            }
        }

        // The second pass starts only after every entity has finished its first-pass records, so
        // the two groups stay contiguous instead of interleaving entity by entity.
        for (int k = 0; k < count; k++)
        {
            entities[k].WriteLines(
                this.writer,
                ref parameterIndex);
            if (!this.ReportProgress(
                    count + k + 1,
                    total))
            {
                this.writer.Close();
                return;
            }
        }

        // Both counters started at 1, so subtracting one gives how far each advanced; with an
        // empty list both values are 0.
        this.writer.WriteLine(
            StringResources.GetString(923233495),
            11 + headerLines,
            directoryIndex - 1,
            parameterIndex - 1);
    }

}
