// Plain stand-in for the DWG/DXF toolkit: the shared base of its types; values set on them are kept, every toolkit call throws.
using System;
using System.Collections.Generic;

namespace Teigha
{
    /// <summary>
    /// Base of every stand-in type. Properties keep what is set on them; methods are toolkit work and
    /// throw <see cref="NotSupportedException"/>, since the toolkit itself is not present.
    /// </summary>
    public class StandIn : IDisposable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public StandIn(params object[] args)
        {
        }

        protected dynamic Get(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        protected void Set(string name, object value)
        {
            values[name] = value;
        }

        public void Dispose()
        {
        }

        public static NotSupportedException Missing(string member)
        {
            return new NotSupportedException("The DWG/DXF toolkit is not present in this build: " + member + " is not available.");
        }
    }
}

namespace Teigha.Core
{
    public static class OdGe
    {
        public enum EntityId { kCircArc2d, kCone, kCylinder, kEllipArc2d, kEllipArc3d, kEllipCone, kEllipCylinder, kLineSeg2d, kLineSeg3d, kNurbCurve2d, kNurbCurve3d, kNurbSurface, kPlane, kSphere, kTorus }
    }

    public class OdError : Exception
    {
        public OdError(OdResult result) : base("DWG/DXF toolkit error: " + result)
        {
            Result = result;
        }

        public OdResult Result { get; }
    }
}

namespace Teigha.TD
{
    public static class OdDb
    {
        public static class LineWeight
        {
            public const Teigha.Core.LineWeight kLnWtByLayer = Teigha.Core.LineWeight.kLnWtByLayer;
            public const Teigha.Core.LineWeight kLnWtByBlock = Teigha.Core.LineWeight.kLnWtByBlock;
        }
    }
}
