using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The common base of a sketch and of the items (curves, points, constraints) it holds: each has
    /// an Id, knows the sketch above it and can be found by Id.
    /// </summary>
    [Serializable]
    public abstract class SketchBase : ISketchBase, ICloneable, ISerializable
    {
        protected SketchBase() { }

        protected SketchBase(SketchBase another) { }

        protected SketchBase(SerializationInfo info, StreamingContext context) { }

        internal abstract Id GetId();

        internal abstract void SetId(Id value);

        /// <summary>The sketch holding this object, or null for the outermost sketch.</summary>
        internal abstract SketchBase GetSketchBase();

        internal abstract ISketchBase FindById(Id itemId);

        /// <summary>The ids from the outermost sketch down to this object.</summary>
        public IdPath ObjectId
        {
            get
            {
                List<Id> ids = new List<Id>();
                for (SketchBase item = this; item != null; item = item.GetSketchBase())
                    ids.Insert(0, item.GetId());
                return new IdPath(ids);
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }

        public abstract object Clone();
    }

    /// <summary>The identifier of a sketch object, unique within its sketch.</summary>
    [Serializable]
    public sealed class Id : IEquatable<Id>
    {
        internal readonly int value;

        internal Id(int value)
        {
            this.value = value;
        }

        public bool Equals(Id other) { return other != null && other.value == value; }

        public override bool Equals(object obj) { return Equals(obj as Id); }

        public override int GetHashCode() { return value; }

        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>Hands out the ids of one sketch in increasing order.</summary>
    [Serializable]
    internal sealed class IdGenerator
    {
        internal int lastID;

        public Id New()
        {
            return new Id(++lastID);
        }

        /// <summary>The id written as idText (as Id.ToString gives it); later New ids stay above it.</summary>
        public Id Create(string idText)
        {
            int value = int.Parse(idText, System.Globalization.CultureInfo.InvariantCulture);
            if (value > lastID)
                lastID = value;
            return new Id(value);
        }
    }

    /// <summary>A chain of ids leading from the outermost sketch to an object.</summary>
    [Serializable]
    public sealed class IdPath
    {
        readonly Id[] ids;

        internal IdPath(IEnumerable<Id> ids)
        {
            this.ids = new List<Id>(ids).ToArray();
        }

        public override string ToString() { return string.Join("/", (object[])ids); }
    }
}
