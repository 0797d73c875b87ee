/*
 * Extends the draw parameters with the line thickness used for edges, set by the constructor
 * alongside an optional stack of block-reference parents.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public class DrawEdgesParams : DrawParams
    {
        #region Constructors
        public DrawEdgesParams(float thickness, Stack<BlockReference> parents = null) : base(parents)
        {
            Thickness = thickness;
        }
        #endregion

        private float _Thickness;
        /// <summary>
        /// Gets or sets Thickness.
        /// </summary>
        public float Thickness
        {
            get { return _Thickness; }
            set { _Thickness = value; }
        }

    }
}
