// Stand-in for the xBIM Xbim.Ifc namespace: an in-memory model opened from and saved to a STEP file, with undoable transactions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Exceptions;
using Xbim.Common.Geometry;
using Xbim.Common.Step21;
using Xbim.IO;

namespace Xbim.Ifc
{
    public class XbimEditorCredentials
    {
        public string ApplicationFullName { get; set; }
        public string ApplicationVersion { get; set; }
        public string EditorsOrganisationName { get; set; }
    }

    public class IfcStore : IModel, IUndoLog
    {
        private readonly EntityCollection instances;
        private readonly string header;
        private Transaction current;

        private IfcStore(StepFile file)
        {
            header = file.Header;
            SchemaVersion = file.SchemaVersion;
            instances = new EntityCollection(this);
            var byLabel = new Dictionary<int, PersistEntity>();
            foreach (var record in file.Records)
            {
                var entity = EntityFactory.Create(SchemaVersion, record.Name);
                entity.Init(this, record.Label, record.Name, record.Values);
                byLabel[record.Label] = entity;
                instances.Add(entity);
            }
            foreach (var entity in instances.Entities)
            {
                for (var i = 0; i < entity.Values.Length; i++)
                {
                    entity.Values[i] = Resolve(entity.Values[i], entity, byLabel);
                }
            }
            ModelFactors = new ModelFactors(OneMilliMeterOfLengthUnit());
        }

        private static object Resolve(object value, PersistEntity owner, Dictionary<int, PersistEntity> byLabel)
        {
            switch (value)
            {
                case StepReference reference:
                    return byLabel.TryGetValue(reference.Label, out var entity) ? entity : null;
                case List<object> values:
                    var list = new StepList(owner);
                    list.Items.AddRange(values.Select(v => Resolve(v, owner, byLabel)));
                    return list;
                case StepTypedValue typed:
                    return new StepTypedValue(typed.TypeName, Resolve(typed.Value, owner, byLabel));
                default:
                    return value;
            }
        }

        /// <summary>Reads the SI length unit of the file: IFCSIUNIT(*,.LENGTHUNIT.,prefix,.METRE.).</summary>
        private double OneMilliMeterOfLengthUnit()
        {
            var prefixes = new Dictionary<string, double> { { "MILLI", 1 }, { "CENTI", 0.1 }, { "DECI", 0.01 }, { "KILO", 1e-6 } };
            foreach (var unit in instances.Entities.Where(e => e.ExpressName == "IFCSIUNIT" && e.Values.Length > 3))
            {
                if ((unit.Values[1] as StepEnum)?.Name == "LENGTHUNIT")
                {
                    var prefix = (unit.Values[2] as StepEnum)?.Name;
                    return prefix == null ? 0.001 : prefixes.TryGetValue(prefix, out var value) ? value : 0.001;
                }
            }
            return 1;
        }

        /// <summary>
        /// Opens a STEP file. The whole model is kept in memory whatever the size threshold, and the
        /// saved file keeps the header as read, so the editor details are not written.
        /// </summary>
        public static IfcStore Open(string path, XbimEditorCredentials editorDetails = null, double? ifcDatabaseSizeThreshold = null)
        {
            return new IfcStore(StepFile.Read(path));
        }

        public XbimSchemaVersion SchemaVersion { get; }
        public IEntityCollection Instances => instances;
        public IModelFactors ModelFactors { get; }
        public int UserDefinedId { get; set; }
        public XbimGeometryStore GeometryStore { get; } = new XbimGeometryStore();
        public IModel ReferencingModel => this;

        public ITransaction BeginTransaction()
        {
            if (current != null)
            {
                throw new XbimException("A transaction is already open on this model");
            }
            current = new Transaction(this);
            return current;
        }

        void IUndoLog.Log(Action undo)
        {
            current?.Undo.Add(undo);
        }

        /// <summary>Removes the entity and every reference other entities hold to it.</summary>
        public void Delete(IPersistEntity entity)
        {
            var index = instances.Entities.IndexOf((PersistEntity)entity);
            if (index < 0)
            {
                return;
            }
            instances.Entities.RemoveAt(index);
            ((IUndoLog)this).Log(() => instances.Entities.Insert(index, (PersistEntity)entity));
            foreach (var other in instances.Entities)
            {
                other.RemoveReferencesTo(entity);
            }
        }

        public void SaveAs(string path)
        {
            StepFile.Write(path, header, instances.Entities);
        }

        private class Transaction : ITransaction
        {
            private readonly IfcStore model;
            public readonly List<Action> Undo = new List<Action>();

            public Transaction(IfcStore model)
            {
                this.model = model;
            }

            public void Commit()
            {
                Undo.Clear();
                model.current = null;
            }

            /// <summary>Without a commit every change made in the transaction is undone.</summary>
            public void Dispose()
            {
                for (var i = Undo.Count - 1; i >= 0; i--)
                {
                    Undo[i]();
                }
                Undo.Clear();
                if (model.current == this)
                {
                    model.current = null;
                }
            }
        }

        private class EntityCollection : IEntityCollection
        {
            private readonly IfcStore model;
            public readonly List<PersistEntity> Entities = new List<PersistEntity>();
            private int lastLabel;

            public EntityCollection(IfcStore model)
            {
                this.model = model;
            }

            public void Add(PersistEntity entity)
            {
                Entities.Add(entity);
                lastLabel = Math.Max(lastLabel, entity.EntityLabel);
            }

            public T New<T>() where T : PersistEntity, new()
            {
                var entity = new T();
                entity.Init(model, ++lastLabel, typeof(T).Name.ToUpperInvariant(), null);
                Entities.Add(entity);
                ((IUndoLog)model).Log(() => Entities.Remove(entity));
                return entity;
            }

            public IEnumerator<IPersistEntity> GetEnumerator() => Entities.Cast<IPersistEntity>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
