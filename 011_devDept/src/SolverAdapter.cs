internal sealed class SolverAdapter {
    private PathEvaluator evaluator = new PathEvaluator();
    public SolverAdapter() {
    }
    public void SetFlag(bool value) {
        evaluator.SetFlag(value);
    }
    public double Compute(PathSolver solver, uint vertex, uint target, uint unused) {
        return evaluator.Evaluate(solver.GetPoints(), solver.GetAdjacencyStart(vertex), solver.Adjacency, target, solver.GetValues());
    }
}
