using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Regeneration of an entity and the quick box estimate the scene uses before it, and the
    /// hooks the translators and serialization call, which write nothing for an entity that
    /// has no data of that kind.
    /// </summary>
    public abstract partial class Entity
    {
        /// <summary>
        /// Rebuilds what the entity draws from its definition: here the bounding box. Compilation
        /// is still needed afterwards.
        /// </summary>
        public virtual void Regen(RegenParams data)
        {
            UpdateBoundingBox();
            RegenMode = regenType.CompileOnly;
        }

        /// <summary>
        /// Regenerates the entity with the given chordal deviation.
        /// </summary>
        public void Regen(double deviation)
        {
            Regen(new RegenParams(deviation));
        }

        /// <summary>
        /// The vertices the entity would have when regenerated with the given chordal deviation,
        /// made on a copy: the entity itself is left as it is.
        /// </summary>
        internal Point3D[] RegenNoChanges(double deviation)
        {
            Entity copy = (Entity)Clone();
            copy.Regen(deviation);
            return copy.Vertices;
        }

        /// <summary>
        /// A quick box estimate: the bounding box when it is up to date, else the vertices.
        /// </summary>
        public virtual Point3D[] EstimateBoundingBox(BlockKeyedCollection blocks, LayerKeyedCollection layers)
        {
            if (RegenMode != regenType.RegenAndCompile || _vertices == null)
                return new Point3D[] { BoxMin, BoxMax };

            return _vertices;
        }

        /// <summary>
        /// The control bounding box as a size.
        /// </summary>
        public virtual Size3D ControlBoundingBox()
        {
            ControlBoundingBox(out Point3D min, out Point3D max);
            return min == null || max == null ? new Size3D(0, 0, 0) : new Size3D(min, max);
        }

        /// <summary>
        /// A readable description of the entity with its common attributes; the units and collections
        /// serve the derived classes that print measures or resolve names.
        /// </summary>
        public virtual string Dump(linearUnitsType linearUnits = linearUnitsType.Unitless, massUnitsType massUnits = massUnitsType.Unitless, LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
        {
            return Dump();
        }

        /// <summary>Applies a transformation to the entity geometry.</summary>
        private protected virtual void ApplyTransformInternal(Transformation xform, bool UsingCustomHatch)
        {
            TransformBy(xform);
        }

        /// <summary>The items the entity exports as; none in the base.</summary>
        internal virtual Entity2[] CreateExportItems()
        {
            return new Entity2[0];
        }

        /// <summary>Whether the regenerated data the entity is drawn and exported from is complete; the base
        /// has none of its own to check.</summary>
        internal virtual bool HasCompleteRegenData()
        {
            return true;
        }

        /// <summary>Numbers the export items of the entity on its layer and adds them to <paramref name="items"/>.</summary>
        internal virtual void CollectIgesEntities(IList<Entity2> items, BlockKeyedCollection blocks, ref int counter)
        {
            foreach (Entity2 item in CreateExportItems())
            {
                item.Prepare(ref counter, LayerName);
                item.AssignNumber(ref counter);
                item.CollectInto(items);
            }
        }

        /// <summary>The exported entities; none in the base.</summary>
        internal virtual Entity2[] CreateEntities()
        {
            return new Entity2[0];
        }

        /// <summary>The exported entity records; none in the base.</summary>
        internal virtual Entity2[] CreateEntityRecords()
        {
            return new Entity2[0];
        }

        /// <summary>The NURBS data of the entity for export; none in the base.</summary>
        internal virtual Element2[] CreateNurbsData(Color color, Dictionary<string, List<Element2>> elementsByName, linearUnitsType units)
        {
            return new Element2[0];
        }

        /// <summary>The translated elements of the entity; none in the base.</summary>
        internal virtual Element2[] GetTranslationEntities(Color color, Dictionary<string, List<Element2>> translatedHatches, linearUnitsType linearUnits)
        {
            return new Element2[0];
        }

        /// <summary>The planes of the triangles for export; none in the base.</summary>
        internal virtual Element2[] BuildTrianglePlanes(Color defaultColor, Dictionary<string, List<Element2>> dict, linearUnitsType linearUnits)
        {
            return new Element2[0];
        }

        /// <summary>The triangle coordinates for export; none in the base.</summary>
        internal virtual double[,] BuildTriangleCoordinates(double zoomFitMultiplier, double maxWorkingArea, BlockKeyedCollection blocks)
        {
            return new double[0, 0];
        }

        /// <summary>The tessellation as a matrix for export; none in the base.</summary>
        internal virtual double[,] ToDoubleMatrix(double tol, double devFromNormal, BlockKeyedCollection blocks)
        {
            return new double[0, 0];
        }

        /// <summary>Writes the block data of the entity; nothing in the base.</summary>
        internal virtual void WriteBlockData(TextWriter tw, int key, double tol, double divFromNormal, BlockKeyedCollection blocks)
        {
        }

        /// <summary>Writes the triangles of the entity; nothing in the base.</summary>
        internal virtual void WriteTriangles(TextWriter output, int level, double zoomFitMultiplier, double maxWorkingArea, BlockKeyedCollection blocks)
        {
        }

        /// <summary>Writes the entity to an OBJ file; nothing in the base.</summary>
        internal virtual void ExportObj(ref int objGroupsCounter, TextWriter objFileSw, ref int objCounter, ref int textureCoordCounter, ref int normalsCounter, TextWriter mtlFileSw, LayerKeyedCollection layers, string materialName, MaterialKeyedCollection materials, double actualDzToMapTexCoordinate, double maxWorkingArea, BlockKeyedCollection blocks, linearUnitsType linearUnits)
        {
        }

        /// <summary>Writes the geometry of the entity to the export; nothing in the base.</summary>
        internal virtual void SerializeGeometry(ExportTraversalParams actual)
        {
        }

        /// <summary>Regenerates the entity for the export; nothing in the base.</summary>
        internal virtual void Regenerate(ExportTraversalParams dxfOutPutParams)
        {
        }

        /// <summary>The entity as an XML element; null in the base, which has no XML converter.</summary>
        public virtual XElement GetXElement(bool includeAttributes = true)
        {
            return null;
        }
    }
}
