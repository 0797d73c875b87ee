using System;
using System.Reflection;

namespace devDept
{
    public static partial class LicenseManager
    {
        /// <summary>
        /// The product information of this library, read from its assembly: product name, company,
        /// copyright, version, title and description (the writers put the version in the files
        /// they write as the originating system's version). A missing attribute gives null.
        /// </summary>
        public static void GetProductInfo(out string product, out string company, out string copyright, out Version version, out string title, out string description)
        {
            Assembly assembly = typeof(LicenseManager).Assembly;
            product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            company = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
            copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            version = assembly.GetName().Version;
            title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            description = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
        }
    }
}
