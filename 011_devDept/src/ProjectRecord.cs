/*
 * Groups a project's descriptive strings with its settings objects as public fields, with no
 * behavior or checks.
 */
using System;

internal sealed class ProjectRecord
{
    public string Title;

    public string Description;

    public string Author;

    public Tuning Units;

    public string Path;

    public string FileName;

    public string Version;

    public string Comment;

    public SolverSettings Material;

    public TickTimes Tool;

    public BoxParams Machine;

    public RunStatistics Layer;

    public BoxSet Document;
}
