/*
 * A named stack and the names of its files; every property is settable and nullable.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Obnevex.LibCDT.Projects
{
    public class CdtStack
    {
        public string? Name { get; set; }
        public List<CdtStackFile>? Files { get; set; }
    }

    public class CdtStackFile
    {
        public string? Name { get; set; }
    }
}
