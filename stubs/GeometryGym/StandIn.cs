// Plain stand-in for GeometryGym.Ifc: the shared base of its types; values set on them are kept, every toolkit call throws.
using System;
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    /// <summary>
    /// Base of every stand-in type. Properties keep what is set on them; methods are toolkit work and
    /// throw <see cref="NotSupportedException"/>, since the toolkit itself is not present.
    /// </summary>
    public class StandIn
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

        public static NotSupportedException Missing(string member)
        {
            return new NotSupportedException("The IFC toolkit (GeometryGym) is not present in this build: " + member + " is not available.");
        }
    }
}

