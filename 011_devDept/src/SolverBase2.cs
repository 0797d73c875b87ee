/// <summary>
/// Default solver hooks: both Evaluate overloads and GetScale return 1, and Prepare, Apply,
/// OnStarted and OnFinished do nothing unless a subclass overrides them.
/// </summary>
internal class SolverBase2 {

    public SolverBase2() {
    }

    public virtual double Evaluate(PixelGrid first, PixelGrid second) {
        return 1;
    }

    public virtual void Prepare(PixelGrid grid) {

    }

    public virtual double GetScale() {
        return 1;
    }

    public virtual double Evaluate(PixelGrid grid) {
        return 1;
    }

    public virtual void Apply(PixelGrid first, PixelGrid second) {

    }

    public virtual void OnStarted(uint count) {

    }

    public virtual void OnFinished(uint count) {

    }
}
