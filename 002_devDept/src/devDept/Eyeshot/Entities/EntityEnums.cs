using System;

namespace devDept.Eyeshot.Entities
{
		/// <summary>
		/// Lets callers evaluate an entity through this one method without knowing its concrete
		/// type.
		/// </summary>
		public interface IEvaluable
		{
				/// <summary>
				/// Results come back as an array of Vector3D. Its length is set by the
				/// implementation, not by this signature.
				/// </summary>
				Geometry.Vector3D[] Evaluate(double u, int d);
		}

		#region devDept.Eyeshot

		/// <summary>Defines the possible units of measure for angle values. </summary>
		public enum angleFormatType : byte
		{
				///<summary>The unit is degree without decimals. </summary>
				DecimalDegrees,

				///<summary>The unit is radians with two decimals. </summary>
				Radians,

				///<summary>The unit is grads. </summary>
				Gradians,

				///<summary>The unit is degree, minutes and seconds without decimals. </summary>
				DegMinSec
		}

		/// <summary>Describes the characteristics of the pre-tool path for entering the part intended to be cut.</summary>
		public enum approachType : byte
		{
				///<summary> no pre tool path is calculated. The mill cutting tool comes in touch with the material with a plunge cut.</summary>
				None,

				///<summary> a linear pre tool path is calculated. The mill cutting tool describes an elliptical path before cutting the material.</summary>
				Lead,

				///<summary> a ramped pre tool path is calculated. The mill cutting tool describes a spiral path before cutting the material.</summary>
				Ramp
		}

		///<summary> Defines the representation style of the terminating symbols on geometric dimensions. </summary>
		public enum arrowheadType : byte
		{
				///<summary> The symbol is drawn as an arrow. </summary>
				Arrow,

				///<summary> The symbol is drawn as a short line bearing 45 degrees with the dimensioned object and with length equal to LinearDimension.ArrowLength. If the arrow length is equal to 0, no arrow is drawn.</summary>
				Tick,

				///<summary> The symbol is drawn as a filled circle of diameter equal to LinearDimension.ArrowLength. If the arrow length is equal to 0, no arrow is drawn. </summary>
				Dot,

				///<summary> The symbol style is as tick but its orientation is always normal to the dimension line. If the arrow length is equal to 0, no arrow is drawn.</summary>
				Oblique
		}

		///<summary>Defines the color assignment method for an Entity.</summary>     
		public enum colorMethodType : byte
		{
				///<summary>The color is specified at the Entity level (the color of each object is stored in the corresponding ColorBgra property and possibly overridden within a MeshEntity.</summary> 
				byEntity,

				///<summary>The color is stored in the layer the object is assigned to.</summary>
				byLayer,

				///<summary>The Entity instance takes color from the block reference where the entity is used.</summary>
				byParent
		}

		///<summary>Defines the corner type used at the end of normal sections by the sweep method.</summary>
		public enum cornerType
        {
            ///<summary> The curve height at the end of normal sections is modified to obtain a miter corner.</summary>
            Miter,

            ///<summary> The corners at the end of normal sections have rounded profile. </summary>
            Round,

            ///<summary> The curve height at the end of normal sections is modified to close the volume with two orthogonal faces. Using flat corners prevents non-perpendicularity of orthogonal planes at mitered corners on planar paths.</summary>
            Flat
        }

		///<summary>Defines the position of the dimension element relatively to the offset line. </summary>    
		public enum elementPositionType : byte
		{
				///<summary> Placement is done automatically to better show the meaning of the dimension. </summary>
				Auto,

				///<summary> Placement is forced inside. </summary>
				Inside,

				///<summary> Placement is forced outside. </summary>
				Outside
		}

		///<summary> Used by some entities that are able of assuming different natures, i.e. a polyline can be either a simple polyline (wire) a closed polyline (polygon) and so on. In an ExtrudedEntity it is used to describe the profile of the extruded entity.</summary>
		public enum entityNatureType : byte
		{
				///<summary> The Entity instance is actually a Point. </summary>
				None,

				///<summary> The Entity instance is actually a point (Point) or a chain of it. </summary>
				Point,

				///<summary> The Entity instance is actually an open entity or a chain of it. </summary>
				Wire,

				///<summary> The Entity instance is actually a closed entity or a chain of it and is not a RichPolygon.</summary>
				Polygon,

				///<summary> The Entity instance is actually a closed polygon (and not a chain of entities) but contains holes and/or offset arcs and/or multiple boundaries.</summary>
				RichPolygon
		}

		///<summary>Defines how linear dimensions are formatted.</summary>
		public enum linearDimensionUnitsType : byte
		{
				///<summary>Specifies scientific format. Superscripts ("A1") notation is supported</summary>
				Scientific = 0x01,

				///<summary> Specifies decimal format.</summary>
				Decimal    = 0x02,
				
				///<summary>Specifies engineering format. Feet plus decimal are displayed for distances greater than 12 units.</summary>
				Engineering = 0x03,
				
				///<summary> Specifies architectural format.</summary>
				Architectural  = 0x04,
				
				///<summary>Specifies fractional format.</summary>
				Fractional = 0x05,
				
				///<summary>Specifies Windows desktop format.</summary>
				WindowsDesktop = 0x06
		}
		
		///<summary>Defines all the different directives that can be used to code a CM.</summary>
		public enum motionType : byte
		{
				///<summary>No valid directive found.</summary>
				Undefined,

				///<summary>Linear move with rapid traverse feed rate.</summary>
				G00,

				///<summary>Linear move.</summary>
				G01,

				///<summary>Clock-wise arc move.</summary>
				G02,

				///<summary>Counterclock-wise arc move.</summary>
				G03,

				///<summary>Simple drilling cycle move.</summary>
				G81,

				///<summary>Simple drilling cycle with dwell move.</summary>
				G82,

				///<summary>Deep drilling cycle move. The retraction is complete.</summary>
				G83,

				///<summary>Deep drilling cycle move. The retraction occurs first at a reduced rapid feed and then at the programmed feed up to the R-plane or clear plane.</summary>
				G84,
		}

		///<summary>Specifies the update type of a ToolPath entity when one of its motions can not be performed by the associated cutting tool or machine. </summary>
		public enum regenType : byte
		{
				///<summary>Neither regeneration nor compilation are required.</summary>
				NotNeeded,

				///<summary>Regeneration and compilation are required.</summary>
				RegenAndCompile,

				///<summary>Compilation only is required.</summary>
				CompileOnly
		}

		///<summary>Defines the available algorithms to compute the orientation of the surface developed by a Sweep along a planar or space path. </summary>
		public enum sweepMethodType
		{
				///<summary> The direction of the normal vector is given by the cross-product between the tangent vector to the path and the second derivative vector at each point of the path. If the second derivative vector is zero the first normal vector of the path is used. </summary>
				FrenetSerret,

				///<summary> The direction of the normal vector is given by a two-step (stepping and transporting) parallel transport of the normal vector along the path. Stepping means that Bezier curves spanning the path are marched, while transporting means that the orientation is rotated around the current tangent vector to the current curve (span). The angle of rotation is computed by considering the partial derivative vector ∂S/∂u at the start of the curve and at the start of the next curve.</summary>
				RotationMinimizingFrames,

				///<summary> This method is a variation of RotationMinimizingFrames that uses only one tuning node for each span. This way the actual orientation of the normal plane at the middle of a possibly very long span is not at the mid point between its two ends but something less accurate proportional to the colatitude of the two vectors. The advantage of using one tuning node per-span is the much lower computing time. </summary>
				RoadlikeTop,

				///<summary> Simple alignment along the negative direction of the Z axis of the active plane (WorldPlane.Top). </summary>
				RoadlikeFront,

				///<summary> Simple alignment along the direction of the X axis of the active plane (WorldPlane.Top).</summary>
				RoadlikeRight
		}
		#endregion
}
