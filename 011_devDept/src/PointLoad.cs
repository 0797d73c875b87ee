/*
 * Holds an entity that links two other Element2 records, a target and a DirectionStepEntity, read
 * from text or supplied directly. Reset moves it from Unparsed to Parsed by reading two reference
 * numbers, and to Resolved once both are found in the recovered data, so raw text needs at least
 * two calls. EvaluateAndLog writes the target and the evaluator first, then this entity with their
 * ids.
 */
using System;
using System.Collections.Generic;

internal sealed class PointLoad : Element2
{
    // Fields
    private int firstReference;
    private int secondReference;
    internal Element2 target;
    internal DirectionStepEntity evaluator;

    // Methods
    internal PointLoad(int codice, string data, string typeIdentify, Dictionary<int, Element2> datiRecuperati, ref int numRiferimentiSconosciuti, bool limitaConteggioRifSconosciuti) : base(codice, data, typeIdentify, datiRecuperati, ref numRiferimentiSconosciuti, limitaConteggioRifSconosciuti)
    {
        this.firstReference = -1;
        this.secondReference = -1;
        this.target = null;
        this.evaluator = null;
        // When Kind starts as Unparsed, this call only parses; the references resolve on a later
        // Reset.
        this.Reset(datiRecuperati, limitaConteggioRifSconosciuti);
    }

    /// <summary>
    /// Takes the target and evaluator ready made, without parsing any text.
    /// </summary>
    public PointLoad(GeometryEntry relationship, DirectionStepEntity recoveryObject)
    {
        this.target = relationship.Target;
        this.evaluator = recoveryObject;
    }

    internal override void Reset(Dictionary<int, Element2> datiRecuperati, bool askRefUnknown)
    {
        string str;
        string str2;
        this.Visited = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                str = this.Text;
                str2 = string.Empty;
                // Each split leaves one argument in str2; trimming it and removing its first
                // character leaves the number, e.g. #12 becomes 12. A failed parse leaves the
                // reference at 0.
                StepValueHelper.SplitTopLevelComma(ref str, ref str2);
                str2 = str2.Trim();
                str2 = str2.Remove(0, 1);
                int.TryParse(str2, out this.firstReference);
                StepValueHelper.SplitTopLevelComma(ref str, ref str2);
                str2 = str2.Trim();
                str2 = str2.Remove(0, 1);
                int.TryParse(str2, out this.secondReference);
                this.Visited = false;
                this.Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                this.target = Element2.Find(this.firstReference, datiRecuperati);
                this.evaluator = Element2.Find(this.secondReference, datiRecuperati) as DirectionStepEntity;
                // Both lookups must succeed, the second as a DirectionStepEntity; otherwise Kind
                // stays Parsed with Visited false, so a later Reset can retry.
                if ((this.target != null) && (this.evaluator != null))
                {
                    this.Visited = true;
                    this.Kind = ParseState2.Resolved;
                    return;
                }
                break;

            case ParseState2.Resolved:
                this.Visited = true;
                break;
        }
    }

    /// <summary>
    /// Returns this entity's id from the exporter. A target of none of the listed types, or a null
    /// evaluator, is written as reference -1. Both dependencies are written before this line, so
    /// their ids exist when it is formatted.
    /// </summary>
    internal int EvaluateAndLog(StepExporter exporter)
    {
        int targetId = -1;
        int evaluatorId = -1;
        if (this.target is SpectralSeries)
        {
            targetId = (this.target as SpectralSeries).WriteEntry(exporter);
        }
        else if (this.target is CurveRecord)
        {
            targetId = (this.target as CurveRecord).WriteRecord(exporter);
        }
        else if (this.target is EntityLoop)
        {
            targetId = (this.target as EntityLoop).WriteEntry(exporter);
        }
        else if (this.target is DimensionRecord)
        {
            targetId = (this.target as DimensionRecord).Report(exporter);
        }
        else if (this.target is FunctionCell)
        {
            targetId = (this.target as FunctionCell).Export(exporter, false);
        }
        else if (this.target is DirectionEntity)
        {
            targetId = (this.target as DirectionEntity).WriteEntry(exporter);
        }
        else if (this.target is GeometryRecord)
        {
            targetId = (this.target as GeometryRecord).WriteRecord(exporter);
        }
        else if (this.target is FaceEntity)
        {
            targetId = (this.target as FaceEntity).WriteEntry(exporter);
        }
        else if (this.target is ArrayCell)
        {
            targetId = (this.target as ArrayCell).WriteDimension(exporter);
        }
        if (this.evaluator != null)
        {
            evaluatorId = this.evaluator.Export(exporter);
        }
        string str = string.Empty;
        // WriteEntity returns the new id and fills str with the start of the line; the formatted
        // reference ids are appended and written as one line.
        int entityId = exporter.WriteEntity(StringResources.GetString(923142374), ref str);
        string str2 = string.Format(StringResources.GetString(923142339), targetId, evaluatorId);
        str = str + str2;
        exporter.GetWriter().WriteLine(str);
        return entityId;
    }
}
