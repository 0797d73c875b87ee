using System;

/// <summary>
/// One Type 1 charstring operator: its name and what it does to the outline being built.
/// </summary>
internal sealed class Command
{
    private readonly string name;
    private readonly Action<CharStringCanvas> run;

    public Command(string name, Action<CharStringCanvas> run)
    {
        this.name = name ?? throw new ArgumentNullException(nameof(name));
        this.run = run ?? throw new ArgumentNullException(nameof(run));
    }

    public string GetName()
    {
        return name;
    }

    public void Run(CharStringCanvas canvas)
    {
        run(canvas);
    }

    public override string ToString()
    {
        return name;
    }
}
