using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Control.Labels;
using devDept.Serialization;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Contains all necessary info about a line on screen.
    /// </summary>
    public class ScreenLine
    {

        /// <summary>
        /// Flat coordinate array. Indices 0-2 hold the first point and 3-5 the second. The X1..Z2
        /// getters throw IndexOutOfRangeException if it holds fewer than six values.
        /// </summary>
        public double[] vertices;

        internal ScreenLine()
        {
        }

        /// <summary>
        /// isPoint defaults to false, so callers recording ordinary segments can leave it out.
        /// </summary>
        internal ScreenLine(double[] vertices, Environment.GfxAttributesWire attributes, int lineId, Entity parentEntity, Stack<BlockReference> parents, bool isPoint = false)
        {
            // The array is kept by reference, so later changes by the caller show through the
            // coordinate getters.
            this.vertices = vertices;
            this.attributes = attributes;
            setLineId(lineId);
            setParentEntity(parentEntity);
            // The stack is stored as given, with no copy and no null check.
            setParents(parents);
            IsPoint = isPoint;
        }

        bool isPoint;

        public bool IsPoint
        {
            get { return isPoint; }
            set { isPoint = value; }
        }

        int lineId;
        public int LineId
        {
            get { return lineId; }
        }

        private void setLineId(int value)
        {
            lineId = value;
        }

        Entity parentEntity;
        public Entity ParentEntity
        {
            get { return parentEntity; }
        }

        private void setParentEntity(Entity value)
        {
            parentEntity = value;
        }

        Stack<BlockReference> parents;

        /// <summary>
        /// Gets a collection of the BlockReference parent(s) of the ParentEntity.
        /// </summary>
        public Stack<BlockReference> Parents
        {
            get { return parents; }
        }

        private void setParents(Stack<BlockReference> value)
        {
            parents = value;
        }

        /// <summary>
        /// Assigned only in the constructor. The parameterless constructor leaves it at its
        /// default.
        /// </summary>
        readonly Environment.GfxAttributesWire attributes;
        public Environment.GfxAttributesWire Attributes
        {
            get { return attributes; }
        }

        /// <summary>
        /// Gets the first point X coordinate.
        /// </summary>
        public double X1
        {
            get { return vertices[0]; }
        }

        /// <summary>
        /// Gets the first point Y coordinate
        /// </summary>
        public double Y1
        {
            get { return vertices[1]; }
        }
        /// <summary>
        /// Gets the first point Z coordinate
        /// </summary>
        public double Z1
        {
            get { return vertices[2]; }
        }

        /// <summary>
        /// Gets the second point X coordinate.
        /// </summary>
        public double X2
        {
            get { return vertices[3]; }
        }

        /// <summary>
        /// Gets the second point Y coordinate.
        /// </summary>
        public double Y2
        {
            get { return vertices[4]; }
        }

        /// <summary>
        /// Gets the second point Z coordinate.
        /// </summary>
        public double Z2
        {
            get { return vertices[5]; }
        }

        public override string ToString()
        {
            // Only X and Y of both endpoints are formatted. Z1 and Z2 are left out.
            return string.Format(StringTable.Lookup(1542415077), new object[] { X1, Y1, X2, Y2 });
        }
    }
}
