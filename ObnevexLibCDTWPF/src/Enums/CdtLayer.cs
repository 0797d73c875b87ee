namespace Obnevex.LibCDT.WPF.Enums
{
    public enum CdtLayer
    {
        /// <summary>
        /// Implicit values: Framework 0, Outside1-5 are 1-5, Inside1-5 6-10, Undetermined 11;
        /// insertions renumber later members.
        /// </summary>
        Framework,

        #region Outside Layers
        /// <summary>
        /// Ontop of the framework
        /// </summary>
        Outside1,

        /// <summary>
        /// On the backside of an Outside1 layer
        /// Ontop of the Framework
        /// </summary>
        Outside2,
        Outside3,
        Outside4,
        Outside5,
        #endregion

        #region Inside Layers
        Inside1,
        Inside2,
        Inside3,
        Inside4,
        Inside5,
        #endregion

        Undetermined
    }
}
