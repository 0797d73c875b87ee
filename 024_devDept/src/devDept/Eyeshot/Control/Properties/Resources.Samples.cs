using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace devDept.Eyeshot.Control.Properties
{
    internal static partial class Resources
    {
        /// <summary>
        /// The sample design file; null when the assembly does not embed it.
        /// </summary>
        internal static byte[] EyeshotDesignSample2024
        {
            get { return GetBytes(nameof(EyeshotDesignSample2024)); }
        }

        /// <summary>
        /// The sample manufacture file; null when the assembly does not embed it.
        /// </summary>
        internal static byte[] EyeshotManufactureSample2024
        {
            get { return GetBytes(nameof(EyeshotManufactureSample2024)); }
        }

        /// <summary>
        /// The sample simulation file; null when the assembly does not embed it.
        /// </summary>
        internal static byte[] EyeshotSimulationSample2024
        {
            get { return GetBytes(nameof(EyeshotSimulationSample2024)); }
        }

        /// <summary>
        /// The bytes of the embedded resource whose name ends with <paramref name="name"/> (any
        /// extension after it); null when the assembly embeds none.
        /// </summary>
        private static byte[] GetBytes(string name)
        {
            Assembly assembly = typeof(Resources).Assembly;
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + name, StringComparison.OrdinalIgnoreCase) || n.IndexOf("." + name + ".", StringComparison.OrdinalIgnoreCase) >= 0);
            if (resourceName == null)
                return null;

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
