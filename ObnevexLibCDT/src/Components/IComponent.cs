using Obnevex.LibCDT.Operations;
using System.Collections.Generic;

namespace Obnevex.LibCDT.Components
{
    /// <summary>
    /// Implementations read their own lines from the shared reader, so each Parse call leaves the
    /// reader at the next section.
    /// </summary>
    public interface IComponent
    {
        IEnumerable<IOperation> Operations { get; }

        /// <summary>
        /// Updates this instance with data from CDT.
        /// </summary>
        /// <param name="reader"></param>
        void Parse(CDTFileReader reader);

        /// <summary>
        /// Writes out Cdt for this component
        /// </summary>
        /// <param name="builder"></param>
        void Write(ICDTWriter builder);
    }
}
