using System.Collections.Generic;

internal sealed class MeshSettings {
    private TetraElement element = new TetraElement();
    public MeshSettings() {
    }
    public double Evaluate(Geometry2 geometry, BoundedWork work, TetraElement tetra) {
        return tetra.Measure(geometry);
    }
    public double Evaluate(Matrix2 matrix, Sample[] samples, TetraElement tetra) {
        return tetra.Measure(matrix);
    }
}
