using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
/// <summary>
/// Stands for an element that refers to another element by id and carries a numeric factor. Reset
/// moves a text-read instance through three states on successive calls: Unparsed parses the id and
/// factor, Parsed looks the id up in the element dictionary, and Resolved only marks it visited.
/// WriteResult writes the referenced element first, then its own record citing that element's
/// number and the factor.
/// </summary>
internal sealed class SubModel : Element2
{
    internal Element2 source;
    private int sourceId;
    internal double factor;
    public SubModel(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool flag)
    : base(id, name, text, elements, ref position, flag)
    {
        // If Kind is Unparsed at this point, the Reset below only parses, and resolving the
        // reference needs a later Reset.
        this.sourceId = -1;
        this.factor = 0.0;
        this.Coordinates = new double[3];
        this.Coordinates[0] = -1.0;
        this.Coordinates[1] = -1.0;
        this.Coordinates[2] = -1.0;
        this.Reset(elements, flag);
    }
    public SubModel(ModelWrapper wrapper, double factor)
    {
        this.source = wrapper.Model;
        this.factor = factor;
    }
    internal override void Reset(Dictionary<int, Element2> elements, bool flag)
    {
        this.Visited = false;
        ParseState2 state = this.Kind;
        if (state == ParseState2.Unparsed)
        {
            string text = this.Text;
            string empty = string.Empty;
            int num = -1;
            // The first top-level field is the reference; its leading character is dropped before
            // parsing, and a non-numeric rest leaves sourceId at -1.
            StepValueHelper.SplitTopLevelComma(ref text, ref empty);
            empty = empty.Trim();
            empty = empty.Remove(0, 1);
            if (int.TryParse(empty, out num))
            {
                this.sourceId = num;
            }
            else
            {
                this.sourceId = -1;
            }
            StepValueHelper.SplitTopLevelComma(ref text, ref empty);
            empty = empty.Trim();
            this.factor = devDept.Geometry.Utility.DoubleParse(empty);
            this.Visited = false;
            this.Kind = ParseState2.Parsed;
        }
        else if (state == ParseState2.Parsed)
        {
            // When the id is not found, Kind stays Parsed and Visited stays false, so a later call
            // retries the lookup.
            this.source = Element2.Find(this.sourceId, elements);
            if (this.source != null)
            {
                this.Visited = true;
                this.Kind = ParseState2.Resolved;
            }
        }
        else if (state == ParseState2.Resolved)
        {
            this.Visited = true;
        }
    }
    internal int WriteResult(StepExporter exporter)
    {
        int num = -1;
        // num becomes the written source's entity number, or stays -1 when source is null or none
        // of these types.
        if ((object)this.source is WeightedGroupRecord record)
        {
            num = record.WriteRecord(exporter);
        }
        else if ((object)this.source is StepParsedEntity parsed)
        {
            num = parsed.WriteValue(exporter);
        }
        else if ((object)this.source is SectionReference section)
        {
            num = section.PrintValue(exporter);
        }
        else if ((object)this.source is PatchData patch)
        {
            num = patch.WriteSurface(exporter);
        }
        else if ((object)this.source is BeamElement beam)
        {
            num = beam.WriteEntity(exporter);
        }
        else if ((object)this.source is PointLoad load)
        {
            num = load.EvaluateAndLog(exporter);
        }
        else if ((object)this.source is IndexedTermBinding binding)
        {
            num = binding.ResolveAndReport(exporter);
        }
        string value = string.Empty;
        // The own record is written after the source, so the number it cites already exists; the
        // factor uses the invariant culture, keeping the decimal separator independent of machine
        // locale.
        int result = exporter.WriteEntity(StringResources.GetString(923166410), ref value);
        string arg = string.Format(StringResources.GetString(923166385), num, this.factor.ToString(StringResources.GetString(923161942), global::System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
        value += arg;
        exporter.GetWriter().WriteLine(value);
        return result;
    }
}
