/*
 * Holds one named numeric unknown of the sketch solver, together with a Scalar that wraps it and
 * flags for change, reducibility and dragging. Every constructor either creates that Scalar or
 * restores it. SetValue is the only writer of the value and of the changed flag. ToContext looks
 * the parameter up through the sketch's cache.
 */
using System;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    [Serializable]
    internal sealed class Param : ICloneable
    {
        public string name;

        double val;

        public bool changed;
        public bool reduceable = true;
        public bool drag;

        Scalar var;

        protected internal Param(Param another)
        {
            name = another.name;
            SetValue(another.GetValue());
            reduceable = another.reduceable;

            SetOwner(new Scalar(this));

            // SetValue above marks changed whenever the copied value is non-zero, so changed is
            // overwritten afterwards with the source's flag; keep this order.
            changed = another.changed;
        }

        public Param(string name, bool reduceable = true)
        {
            this.name = name;
            this.reduceable = reduceable;
            SetOwner(new Scalar(this));
        }

        public Param(string name, double val)
        {
            this.name = name;
            SetValue(val);
            SetOwner(new Scalar(this));
        }

        protected Param(SerializationInfo info, StreamingContext context)
        {
            name = info.GetString("__name");
            SetValue(info.GetDouble("__val"));
            SetOwner((Scalar)info.GetValue("__var", typeof(Scalar)));
        }

        public double GetValue()
        {
            return val;
        }

        public void SetValue(double value)
        {
            // Equal values and NaN leave both val and changed untouched; a new Param starts at 0,
            // so SetValue(0) does not mark it changed.
            if (val == value)
                return;
            if (!double.IsNaN(value))
            {
                changed = true;
                val = value;
            }
        }

        public Scalar GetOwner()
        {
            return var;
        }

        private void SetOwner(Scalar value)
        {
            var = value;
        }

        public object Clone() { return new Param(this); }

        public Param ToContext()
        {
            return Sketch.GetCachedParam(this);
        }

        public void WriteObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("__name", name);
            info.AddValue("__val", GetValue());
            info.AddValue("__var", GetOwner());
        }
    }
}
