/*
 * Constrains two sketch curves so that a chosen measure of the first equals the chosen measure of
 * the second times the constraint's Value. Each curve's measure is picked by a LengthType entry:
 * its length, its radius, or twice its radius. GetExpressions turns these into one residual for
 * the solver. The two entries are kept in a two-slot array and travel with the constraint through
 * copying, binary serialization (GetObjectData and the deserialization constructor) and XML
 * attributes. In each of these paths slot 0 belongs to the first curve and slot 1 to the second.
 */
using devDept.Geometry.ConstraintSolver.Manipulator;
using devDept.Geometry.ConstraintSolver.Multivariate;
using devDept.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml;

namespace devDept.Geometry.ConstraintSolver {
    [Serializable()]
    public class EqualConstraint : ValueConstraint {
        #region NESTED TYPES

        internal enum LengthType : byte {
            Length = 0,
            Radius = 1,
            Diameter = 2
        }
        #endregion

        #region PRIVATE FIELDS

        /// <summary>
        /// The slot index matches the curve index used by Get(i). Both slots start as Length, the
        /// enum's zero value, until they are set.
        /// </summary>
        internal LengthType[] lengthType = new LengthType[2];
        #endregion

        #region CONSTRUCTORS

        #region COPY CONSTRUCTOR

        /// <summary>
        /// Copy Constructor.        
        /// </summary>
        protected EqualConstraint(EqualConstraint another) : base(another) {
            // The field initializer gives each instance its own array, so a copy never shares its
            // length types with the original.
            this.SetFirstLengthType(another.GetFirstLengthType());
            this.SetSecondLengthType(another.GetSecondLengthType());
        }

        #endregion

        internal EqualConstraint(SketchInternal sketch): base(sketch) {            
            this._selectByRefPoints = true;
        }

        internal EqualConstraint(SketchInternal sketch, SketchCurve c1, SketchCurve c2)
            : base(sketch) {

            Add(c1);
            Add(c2);

            Value.Source = 1;
            this._selectByRefPoints = true;
        }

        #region SERIALIZATION

        /// <summary>
        /// Initializes a new instance of the Constraint class with serialized data.
        /// Deserialization constructor.
        /// </summary>
        protected EqualConstraint(SerializationInfo info, StreamingContext context)
            : base(info, context) {

            // The keys must match the ones written in GetObjectData, or deserialization fails to
            // find them.
            this.SetFirstLengthType((LengthType)info.GetValue("_item1LengthType", typeof(LengthType)));
            this.SetSecondLengthType((LengthType)info.GetValue("_item2LengthType", typeof(LengthType)));
        }

        #endregion

        #endregion

        #region METHODS

        /// <summary>
        /// Only the first curve's type is checked, so a Length/Radius pair also counts as an
        /// equal-length constraint.
        /// </summary>
        public bool IsEqualLength() {
            return this.GetFirstLengthType() == LengthType.Length;
        }

        internal LengthType GetFirstLengthType() {
            return this.lengthType[0];
        }

        internal void SetFirstLengthType(LengthType value) {
            this.lengthType[0] = value;
        }

        internal LengthType GetSecondLengthType() {
            return this.lengthType[1];
        }

        internal void SetSecondLengthType(LengthType value) {
            this.lengthType[1] = value;
        }

        #endregion

        #region INTERNAL METHODS

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        internal override IEnumerable<Exp> GetExpressions() {
            Exp[] items = new Exp[2];

            for (int i = 0; i < 2; i++) {
                SketchCurve it = Get(i);

                // A Diameter slot reuses the curve's Radius expression doubled. Compared with a
                // Radius slot, this changes the residual by a factor of two on that side.
                switch (this.lengthType[i]) {
                    case LengthType.Length:
                        items[i] = it.Length;
                        break;
                    case LengthType.Radius:
                        items[i] = it.Radius;
                        break;
                    case LengthType.Diameter:
                        items[i] = it.Radius * 2;
                        break;
                }
            }

            // Example: the first type is Diameter, the second is Radius and Value is 1. The
            // residual is then 2·r1 − r2, so a first circle of radius 3 is driven to pair with a
            // second circle of radius 6.
            yield return items[0] - (items[1] * Value);
        }

        private protected override Transformation GetTransformation() {
            return VectorMath.NullTransformation(this.SketchInternal.plane);
        }

        private protected override void WriteXmlAttributes(XmlTextWriter xmlWriter) {
            xmlWriter.WriteAttributeString("LengthType_Item1", this.lengthType[0].ToString());
            xmlWriter.WriteAttributeString("LengthType_Item2", this.lengthType[1].ToString());
        }

        private protected override void ReadXmlAttributes(XmlNode xmlNode) {
            if (xmlNode.Attributes["LengthType_Item1"] != null) {
                // A missing attribute leaves the slot as it was, which for a new instance is
                // Length. This keeps older XML without these attributes readable.
                InvariantNumberExtensions.ParseEnumInPlace<LengthType>(xmlNode.Attributes["LengthType_Item1"].Value, ref lengthType[0]);
            }
            if (xmlNode.Attributes["LengthType_Item2"] != null) {
                InvariantNumberExtensions.ParseEnumInPlace<LengthType>(xmlNode.Attributes["LengthType_Item2"].Value, ref lengthType[1]);
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Converts the Constraint instance to its serialization surrogate.
        /// </summary>
        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate() {
			return new Serialization.EqualConstraintSurrogate(this);
		}


		public override object Clone() {
			return new EqualConstraint(this);
		}

		internal override Constraint CopyWithCurves(SketchCurve c, SketchCurve c2 = null) {
			// The new constraint gets its Value from this constructor, with Source set to 1. Only
			// the two length types are copied from this instance, not its factor.
			var constraint = new EqualConstraint(this.SketchInternal, c, c2);
			constraint.SetFirstLengthType(GetFirstLengthType());
			constraint.SetSecondLengthType(GetSecondLengthType());			
			return constraint;
		}

		/// <summary>
		//  Implement this method to serialize data. The method is called on serialization.
		/// </summary> 
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			// These are the same keys the deserialization constructor reads back, in the same slot
			// order.
			info.AddValue("_item1LengthType", this.GetFirstLengthType());
			info.AddValue("_item2LengthType", this.GetSecondLengthType());
		}

		#endregion
	}
}
