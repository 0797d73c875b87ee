using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Geometry;

internal sealed class DirectionEntity : Element2
{
    internal double OriginX;
    internal double OriginY;
    internal PlacementEntity Frame;
    private string label;
    private int frameId;

    internal DirectionEntity(
      int id,
      string name,
      string token,
      Dictionary<int, Element2> ents,
      ref int refIds,
      bool staticEntity)
      : base(id, name, token, ents, ref refIds, staticEntity)
    {
        this.frameId = -1;
        this.OriginX = 0.0;
        this.OriginY = 0.0;
        this.Frame = (PlacementEntity)null;
        this.Reset(ents, staticEntity);
    }

    public DirectionEntity(
      double[] origin,
      double radius,
      double height,
      double[] xAxis,
      double[] yAxis)
    {
        // Cross product xAxis × yAxis, used as the placement axis; for example x (1,0,0) and y
        // (0,1,0) give (0,0,1).
        double[] vector = new double[3]
        {
      (xAxis[1] * yAxis[2] - xAxis[2] * yAxis[1]),
      (xAxis[2] * yAxis[0] - xAxis[0] * yAxis[2]),
      (xAxis[0] * yAxis[1] - xAxis[1] * yAxis[0])
        };
        this.Frame = new PlacementEntity(origin, vector, xAxis);
        this.OriginX = radius;
        this.OriginY = height;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    /// <summary>
    /// Parse runs in stages across calls: Unparsed reads the frame reference and two numbers,
    /// Parsed resolves the frame from entities, and only a resolved frame sets Visited. A missing
    /// frame keeps the entity in Parsed.
    /// </summary>
    internal override void Reset(
      Dictionary<int, Element2> entities,
      bool isStatic)
    {
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                string text = this.Text;
                for (int index = text.IndexOf(StringResources.GetString(923163388)); index > -1; index = text.IndexOf(StringResources.GetString(923163388)))
                    text = text.Remove(0, 1);
                for (int index = text.IndexOf(StringResources.GetString(923163380)); index > -1; index = text.IndexOf(StringResources.GetString(923163380)))
                    text = text.Remove(index, 1);
                string reference = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref text, ref reference);
                reference = reference.Trim();
                // Drops the first character of the reference token before reading the number; a
                // failed parse leaves frameId at -1, so the frame never resolves.
                reference = reference.Remove(0, 1);
                int id;
                if (int.TryParse(reference, out id))
                    this.frameId = id;
                else
                    this.frameId = -1;
                string value = string.Empty;
                StepValueHelper.SplitTopLevelComma(ref text, ref value);
                value = value.Trim();
                this.OriginX = Utility.DoubleParse(value);
                StepValueHelper.SplitTopLevelComma(ref text, ref value);
                value = value.Trim();
                this.OriginY = Utility.DoubleParse(value);
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                this.Frame = Element2.Find(this.frameId, entities) as PlacementEntity;
                if (this.Frame != null)
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    internal int WriteEntry(StepExporter writer)
    {
        // The frame is written first so that its line number exists for the reference in this
        // entity.
        int frameLine = this.Frame.WriteEntity(writer);
        string line = string.Empty;
        int startLine = writer.WriteEntity(StringResources.GetString(923145287), ref line);
        string str = string.Format(StringResources.GetString(923145643), (object)frameLine, (object)StepTranslator.ExtensionMethodsStep.ToStringStep(this.OriginX), (object)StepTranslator.ExtensionMethodsStep.ToStringStep(this.OriginY));
        line += str;
        writer.GetWriter().WriteLine(line);
        return startLine;
    }
}
