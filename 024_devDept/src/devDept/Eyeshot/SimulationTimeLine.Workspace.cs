namespace devDept.Eyeshot
{
    public partial class SimulationTimeLine
    {
        /// <summary>
        /// Gets or sets the workspace whose simulation the time line shows.
        /// </summary>
        internal Control.Manufacture ParentWorkspace { get; set; }
    }
}
