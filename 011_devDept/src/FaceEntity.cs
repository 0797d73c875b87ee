/*
 * Holds a record that pairs a placement element with two numbers, scale and offset. Parsing
 * follows the staged Reset pattern: the first call pulls the body id and both numbers from Text,
 * and a later call looks the id up in the shared element dictionary. A second constructor builds
 * the record straight from geometry and skips those stages. WriteEntry writes the body first so
 * that its entity id can appear in this record's own line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using devDept.Geometry;

#nullable disable
internal sealed class FaceEntity : Element2
{
    public PlacementEntity body;
    public double scale;
    public double offset;
    private string faceLabel;
    private int bodyId;

    internal FaceEntity(
      int a,
      string b,
      string c,
      Dictionary<int, Element2> d,
      ref int e,
      bool f)
      : base(a, b, c, d, ref e, f)
    {
        this.Tag = (string) null;
        this.body = (PlacementEntity) null;
        this.bodyId = -1;
        this.scale = 0.0;
        this.offset = 0.0;
        this.Reset(d, f);
    }

    /// <summary>
    /// Computes normal as the cross product b × c; for b = (1,0,0) and c = (0,1,0) it is (0,0,1).
    /// The PlacementEntity gets a, that normal and b, while d and e become scale and offset
    /// directly.
    /// </summary>
    internal FaceEntity(double[] a, double[] b, double[] c, double d, double e)
    {
        double[] normal = new double[3];
        normal[0] = b[1] * c[2] - b[2] * c[1];
        normal[1] = b[2] * c[0] - b[0] * c[2];
        normal[2] = b[0] * c[1] - b[1] * c[0];
        this.body = new PlacementEntity(a, normal, b);
        this.scale = d;
        this.offset = e;
    }

    public string GetLabel() => this.faceLabel;

    public void SetLabel(string a) => this.faceLabel = a;

    internal override void Reset(
      Dictionary<int, Element2> a,
      bool b)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                string remaining = this.Text;
                // Drops characters from the front until the first marker no longer occurs. This
                // removes everything up to and including the first character of its last
                // occurrence.
                int markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
                while (markerIndex > -1)
                {
                    remaining = remaining.Remove(0, 1);
                    markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
                }
                // Removes one character at each occurrence of the second marker until none is
                // left.
                for (markerIndex = remaining.IndexOf(StringResources.GetString(923163380)); markerIndex > -1; markerIndex = remaining.IndexOf(StringResources.GetString(923163380)))
                    remaining = remaining.Remove(markerIndex, 1);
                string bodyField = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref remaining, ref bodyField);
                string trimmedBodyField = bodyField.Trim();
                string bodyIdText = trimmedBodyField.Remove(0, 1);
                int result;
                if (int.TryParse(bodyIdText, out result))
                    this.bodyId = result;
                else
                    this.bodyId = -1;
                // numberField is reused for the next split; scale and offset are the second and
                // third fields.
                string numberField = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref remaining, ref numberField);
                string scaleText = numberField.Trim();
                this.scale = Utility.DoubleParse(scaleText);
                StepValueHelper.SplitTopLevelComma(ref remaining, ref numberField);
                string offsetText = numberField.Trim();
                this.offset = Utility.DoubleParse(offsetText);
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            // If the lookup fails or finds an element that is not a PlacementEntity, the state
            // stays Parsed and a later Reset retries.
            case ParseState2.Parsed:
                this.body = Element2.Find(this.bodyId, a) as PlacementEntity;
                if (this.body == null)
                    break;
                this.Visited = true;
                this.Kind = ParseState2.Resolved;
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    /// <summary>
    /// body must be set, either by resolution or by the geometry constructor. Its entity is written
    /// first, and the id it returns goes into this record's arguments. The method returns the id
    /// that WriteEntity assigned to this record. Both numbers are formatted with the invariant
    /// culture so the decimal separator does not follow the machine's locale.
    /// </summary>
    internal int WriteEntry(StepExporter a)
    {
        int bodyEntityId = this.body.WriteEntity(a);
        string header = string.Empty;
        int entityId = a.WriteEntity(StringResources.GetString(923144837), ref header);
        string arguments = string.Format(StringResources.GetString(923145643), (object) bodyEntityId, (object) this.scale.ToString(StringResources.GetString(923161942), (IFormatProvider) CultureInfo.InvariantCulture.NumberFormat), (object) this.offset.ToString(StringResources.GetString(923161942), (IFormatProvider) CultureInfo.InvariantCulture.NumberFormat));
        string line = header + arguments;
        a.GetWriter().WriteLine(line);
        return entityId;
    }
}
