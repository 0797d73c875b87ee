internal sealed class LeadPass : PathSegment
{
    public LeadPass(devDept.Eyeshot.Milling.Lead lead, ToolpathBase point, int index, bool reverse, double feedrate, double rapidFeedrate, devDept.Eyeshot.Milling.cutDirectionType cutDirection) : base(lead, point, index, reverse, feedrate, rapidFeedrate, cutDirection)
    {
    }

    internal bool TryGenerateMotions(devDept.Eyeshot.Milling.Geometry3D geom, devDept.Eyeshot.Milling.Setup setup, devDept.Eyeshot.Milling.Machining3D settings, double elevation, out devDept.Eyeshot.Entities.Toolpath.Motion[] motions)
    {
        motions = null;
        // The first motion's settings are copied onto every projected motion further down.
        var motion0 = jar[0];
        // The motions are deep-copied before transforming, so the lead's own motions are left
        // unchanged.
        var tp = new devDept.Eyeshot.Entities.Toolpath(devDept.Geometry.Utility.DeepCopy<devDept.Eyeshot.Entities.Toolpath.Motion>(jar), 0);
        tp.TransformBy(setup.Transformation);
        tp.Regen(settings.Tolerance);
        // Projection uses the elevation reduced by the axial stock to leave.
        var project = new devDept.Eyeshot.Milling.Project3D(setup, settings.Tool, geom, tp.allVertices, 0, elevation - settings.AxialStockToLeave)
        {
            Tolerance = settings.Tolerance,
            AxialStockToLeave = settings.AxialStockToLeave,
            RadialStockToLeave = settings.RadialStockToLeave,
            IsLeadProjection = true
        };
        project.DoWork();
        var mots = project.Result.MotionList;
        // An empty projection returns false with motions left null.
        if (mots.Count < 1)
        {
            return false;
        }
        foreach (var m in mots)
        {
            m.CopyFrom(motion0);
        }
        motions = mots.ToArray();
        return true;
    }
}
