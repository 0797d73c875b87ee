using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class SolverState
{
    public Config Model;
    public Vector2 Current = new Vector2(2);
    public Vector2 Previous = new Vector2(2);
}
