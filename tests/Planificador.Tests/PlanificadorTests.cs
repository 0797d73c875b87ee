using System;
using Xunit;

public class PlanificadorTests
{
    // Two unit squares of two triangles each, nine floats a triangle: one at z = 0..1, one standing at x = 2.
    static readonly float[] Floor = { 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 0, 0, 1, 1, 0, 0, 1, 0 };
    static readonly float[] Wall = { 2, 0, 0, 2, 1, 0, 2, 1, 1, 2, 0, 0, 2, 1, 1, 2, 0, 1 };

    [Fact]
    public void PlannerStopsWhereTheDesignControlDoesNotLoad()
    {
        // The planner's jobs (add meshes, plan between two levels, plan along a camera direction) all start
        // from its constructor, which names the Design control; under Mono the control's base Workspace holds
        // fields of WPF types, so the type does not load and no job runs past this point.
        var e = Assert.Throws<TypeLoadException>(() =>
        {
            var planner = new TPlanificador();
            planner.AdicionaMalha(Floor, 1);
            planner.AdicionaMalha(Wall, 2);
            planner.Planifica(0.25, 0.75);
        });
        Assert.Contains("devDept.Eyeshot.Control.Workspace", e.Message);
        Assert.Contains("PresentationFramework", e.Message);
    }
}
