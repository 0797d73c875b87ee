// Stand-in for the xBIM Xbim.Common namespaces: entities held as STEP attribute values, item sets, model factors, vectors and matrices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Xbim.Common
{
    public delegate void ReportProgressDelegate(int percentProgress, object userState);

    public interface IPersistEntity
    {
        int EntityLabel { get; }
        IModel Model { get; }
        Metadata.ExpressType ExpressType { get; }
    }

    public interface IModel
    {
        IEntityCollection Instances { get; }
    }

    public interface IEntityCollection : IEnumerable<IPersistEntity>
    {
        T New<T>() where T : PersistEntity, new();
    }

    public interface ITransaction : IDisposable
    {
        void Commit();
    }

    /// <summary>
    /// Tolerances and detail levels the geometry builder reads. OneMilliMeter is one millimetre in
    /// the model's length unit.
    /// </summary>
    public interface IModelFactors
    {
        double Precision { get; set; }
        int ProfileDefLevelOfDetail { get; set; }
        double DeflectionTolerance { get; set; }
        double DeflectionAngle { get; set; }
        double OneMilliMeter { get; }
    }

    public class ModelFactors : IModelFactors
    {
        public ModelFactors(double oneMilliMeter)
        {
            OneMilliMeter = oneMilliMeter;
            Precision = 1e-5;
            DeflectionTolerance = oneMilliMeter;
            DeflectionAngle = 0.5;
        }

        public double Precision { get; set; }
        public int ProfileDefLevelOfDetail { get; set; }
        public double DeflectionTolerance { get; set; }
        public double DeflectionAngle { get; set; }
        public double OneMilliMeter { get; }
    }

    /// <summary>
    /// A list attribute: a STEP aggregate whose entries are attribute values, entities or nested lists.
    /// </summary>
    public interface IItemSet<T> : IList<T>
    {
        T GetAt(int index);
    }

    /// <summary>Receives the undo step of each change made inside an open transaction.</summary>
    internal interface IUndoLog
    {
        void Log(Action undo);
    }

    /// <summary>An entity instance: its STEP type name and its attribute values in schema order.</summary>
    public class PersistEntity : IPersistEntity
    {
        internal object[] Values;
        internal string ExpressName;

        public int EntityLabel { get; internal set; }
        public IModel Model { get; internal set; }

        /// <summary>The schema type: the class's name where the reader made a typed instance, else the STEP name.</summary>
        public Metadata.ExpressType ExpressType => new Metadata.ExpressType(GetType() != typeof(PersistEntity) ? GetType().Name : ExpressName);

        /// <summary>Number of attributes a new instance of this type writes.</summary>
        protected virtual int AttributeCount => 0;

        internal void Init(IModel model, int label, string expressName, object[] values)
        {
            Model = model;
            EntityLabel = label;
            ExpressName = expressName;
            Values = values ?? new object[AttributeCount];
        }

        internal void Log(Action undo)
        {
            (Model as IUndoLog)?.Log(undo);
        }

        protected T Get<T>(int index)
        {
            return index < Values.Length ? ItemSet<T>.Read(Values[index]) : default(T);
        }

        protected void Set(int index, object value)
        {
            var old = Values[index];
            Values[index] = value;
            Log(() => Values[index] = old);
        }

        protected IItemSet<T> GetSet<T>(int index)
        {
            return new ItemSet<T>(create =>
            {
                var list = Values[index] as StepList;
                if (list == null && create)
                {
                    list = new StepList(this);
                    Set(index, list);
                }
                return list;
            });
        }

        /// <summary>Drops every reference to the given entity from this entity's attributes.</summary>
        internal void RemoveReferencesTo(IPersistEntity entity)
        {
            for (var i = 0; i < Values.Length; i++)
            {
                if (Values[i] == entity)
                {
                    Set(i, null);
                }
                else if (Values[i] is StepList list)
                {
                    list.RemoveAll(entity);
                }
            }
        }
    }

    /// <summary>The stored form of a STEP aggregate; changes are logged on the owning entity.</summary>
    public class StepList
    {
        internal readonly List<object> Items = new List<object>();
        private readonly PersistEntity owner;

        internal StepList(PersistEntity owner)
        {
            this.owner = owner;
        }

        internal PersistEntity Owner => owner;

        internal void Insert(int index, object value)
        {
            Items.Insert(index, value);
            owner?.Log(() => Items.RemoveAt(index));
        }

        internal void RemoveAt(int index)
        {
            var old = Items[index];
            Items.RemoveAt(index);
            owner?.Log(() => Items.Insert(index, old));
        }

        internal void SetAt(int index, object value)
        {
            var old = Items[index];
            Items[index] = value;
            owner?.Log(() => Items[index] = old);
        }

        internal void Clear()
        {
            var old = Items.ToList();
            Items.Clear();
            owner?.Log(() => Items.AddRange(old));
        }

        internal void RemoveAll(object value)
        {
            for (var i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i] == value)
                {
                    RemoveAt(i);
                }
                else if (Items[i] is StepList inner)
                {
                    inner.RemoveAll(value);
                }
            }
        }
    }

    /// <summary>
    /// Typed view of a stored aggregate. A list attribute that is still unset reads as empty and is
    /// created by the first change. GetAt on a list of lists adds empty inner lists up to the index.
    /// </summary>
    public class ItemSet<T> : IItemSet<T>
    {
        private static readonly Type innerItemType =
            typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(IItemSet<>)
                ? typeof(T).GetGenericArguments()[0] : null;

        private readonly Func<bool, StepList> list;

        internal ItemSet(Func<bool, StepList> list)
        {
            this.list = list;
        }

        internal StepList Stored(bool create) => list(create);

        internal static T Read(object value)
        {
            if (value is T typed)
            {
                return typed;
            }
            if (innerItemType != null && value is StepList inner)
            {
                var view = typeof(ItemSet<>).MakeGenericType(innerItemType);
                Func<bool, StepList> same = create => inner;
                return (T)Activator.CreateInstance(view, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                    null, new object[] { same }, null);
            }
            if (value is IConvertible && (typeof(T).IsPrimitive || Nullable.GetUnderlyingType(typeof(T)) != null))
            {
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return default(T);
        }

        private static object Write(T value)
        {
            if (innerItemType != null && value != null)
            {
                return value.GetType().GetMethod("Stored", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(value, new object[] { true });
            }
            return value;
        }

        private List<object> Items => list(false)?.Items ?? new List<object>();

        public T GetAt(int index)
        {
            if (innerItemType != null)
            {
                var stored = list(true);
                while (stored.Items.Count <= index)
                {
                    stored.Insert(stored.Items.Count, new StepList(stored.Owner));
                }
            }
            return this[index];
        }

        public T this[int index]
        {
            get => Read(Items[index]);
            set => list(true).SetAt(index, Write(value));
        }

        public int Count => Items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => Insert(Count, item);
        public void Insert(int index, T item) => list(true).Insert(index, Write(item));
        public void RemoveAt(int index) => list(true).RemoveAt(index);
        public void Clear() => list(true).Clear();
        public bool Contains(T item) => IndexOf(item) >= 0;
        public int IndexOf(T item) => this.ToList().IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => this.ToList().CopyTo(array, arrayIndex);

        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
            }
            return index >= 0;
        }

        public IEnumerator<T> GetEnumerator() => Items.Select(Read).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Xbim.Common.Exceptions
{
    public class XbimException : Exception
    {
        public XbimException(string message) : base(message) { }
    }
}

namespace Xbim.Common.Step21
{
    public enum XbimSchemaVersion
    {
        Ifc2X3,
        Ifc4,
        Unsupported
    }

    /// <summary>An enumeration value such as .T. or .ELEMENT.</summary>
    public class StepEnum
    {
        public StepEnum(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A value written with its type name, such as IFCLABEL('A').</summary>
    public class StepTypedValue
    {
        public StepTypedValue(string typeName, object value)
        {
            TypeName = typeName;
            Value = value;
        }

        public string TypeName { get; }
        public object Value { get; }
    }

    /// <summary>A value kept exactly as written in the file: the derived marker *, a binary or a complex instance.</summary>
    public class StepRawValue
    {
        public StepRawValue(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

namespace Xbim.Common.Geometry
{
    public struct XbimVector3D
    {
        public XbimVector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X;
        public double Y;
        public double Z;

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public XbimVector3D Normalized()
        {
            var length = Length;
            return length == 0 ? this : new XbimVector3D(X / length, Y / length, Z / length);
        }

        public static XbimVector3D CrossProduct(XbimVector3D a, XbimVector3D b)
        {
            return new XbimVector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static XbimVector3D operator -(XbimVector3D a, XbimVector3D b) => new XbimVector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    /// <summary>
    /// Affine matrix for row vectors: rows 1 to 3 are the axes, row 4 holds the offset.
    /// </summary>
    public struct XbimMatrix3D
    {
        private readonly double[] m;

        /// <summary>Identity rotation moved by the given offset.</summary>
        public XbimMatrix3D(XbimVector3D offset)
            : this(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, offset.X, offset.Y, offset.Z, 1)
        {
        }

        public XbimMatrix3D(double m11, double m12, double m13, double m14, double m21, double m22, double m23, double m24,
            double m31, double m32, double m33, double m34, double offsetX, double offsetY, double offsetZ, double m44)
        {
            m = new[] { m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, offsetX, offsetY, offsetZ, m44 };
        }

        public XbimVector3D Transform(XbimVector3D p)
        {
            var a = m ?? Identity.m;
            return new XbimVector3D(
                p.X * a[0] + p.Y * a[4] + p.Z * a[8] + a[12],
                p.X * a[1] + p.Y * a[5] + p.Z * a[9] + a[13],
                p.X * a[2] + p.Y * a[6] + p.Z * a[10] + a[14]);
        }

        /// <summary>First a, then b.</summary>
        public static XbimMatrix3D Multiply(XbimMatrix3D a, XbimMatrix3D b)
        {
            var x = a.m ?? Identity.m;
            var y = b.m ?? Identity.m;
            var r = new double[16];
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    for (var k = 0; k < 4; k++)
                    {
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
                    }
                }
            }
            return new XbimMatrix3D(r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8], r[9], r[10], r[11], r[12], r[13], r[14], r[15]);
        }

        public static XbimMatrix3D Identity => new XbimMatrix3D(new XbimVector3D(0, 0, 0));
    }

    /// <summary>
    /// Triangles of each product, in world coordinates, as built by the model context; every three
    /// points make one triangle.
    /// </summary>
    public class XbimGeometryStore
    {
        public Dictionary<int, List<XbimVector3D>> Triangles { get; } = new Dictionary<int, List<XbimVector3D>>();

        public bool IsEmpty => Triangles.Count == 0;
    }
}
