namespace devDept.Eyeshot.Entities {
    public partial class Curve {
        internal override Entity2[] CreateEntityRecords() {
            // A trim curve is exported through the records of its edge rather than its own data.
            TrimCurve trimCurve = this as TrimCurve;
            if (trimCurve != null) {
                return ((Entity)trimCurve.Edge).CreateEntityRecords();
            }
            devDept.Geometry.Plane plane;
            // Planarity is tested at 1e-6, and the rational flag is written as 0 or 1.
            Entity2 record = new NurbsCurveEntity(Degree, KnotVector, ControlPoints, 0, IsPlanar(1e-06, out plane), IsClosed, System.Convert.ToInt32(IsRational), false, ColorMethod == colorMethodType.byEntity, LayerName, Color, false);
            return new Entity2[] { record };
        }

        internal override Element2[] CreateNurbsData(System.Drawing.Color color, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Element2>> elementsByName, devDept.Geometry.linearUnitsType units) {
            Element2 element;
            if (IsRational) {
                System.Collections.Generic.List<HomogeneousPoint> weightedPoints = new System.Collections.Generic.List<HomogeneousPoint>();
                for (int i = 0; i < ControlPoints.Length; i++) {
                    devDept.Geometry.Point4D controlPoint = ControlPoints[i];
                    // Control points store weighted coordinates, so dividing by W gives the
                    // Cartesian point. For example, (2, 4, 6, 2) becomes (1, 2, 3) with weight 2.
                    weightedPoints.Add(new HomogeneousPoint(controlPoint.X / controlPoint.W, controlPoint.Y / controlPoint.W, controlPoint.Z / controlPoint.W, controlPoint.W));
                }
                // The knot vector is copied into a new list rather than shared.
                element = new CurveRecord(Degree, new System.Collections.Generic.List<double>(KnotVector), weightedPoints);
            } else {
                System.Collections.Generic.List<CartesianPointData> points = new System.Collections.Generic.List<CartesianPointData>();
                for (int i = 0; i < ControlPoints.Length; i++) {
                    devDept.Geometry.Point4D controlPoint = ControlPoints[i];
                    // The same division is applied to non-rational curves, and W is still appended
                    // as a fourth value.
                    points.Add(new CartesianPointData(new double[] { controlPoint.X / controlPoint.W, controlPoint.Y / controlPoint.W, controlPoint.Z / controlPoint.W, controlPoint.W }));
                }
                element = new SpectralSeries(Degree, new System.Collections.Generic.List<double>(KnotVector), points);
            }
            AddToLayerElements(element, color, elementsByName);
            return new Element2[] { element };
        }
    }
}
