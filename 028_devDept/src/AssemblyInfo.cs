using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

[assembly: NeutralResourcesLanguageAttribute( "en" )]

[assembly: AssemblyTitle( "Eyeshot - suite of 3D visualization components for .NET" )]
[assembly: AssemblyDescription( "Eyeshot is a suite of .NET modules for displaying CAID models in WPF and WinForms applications, with triangulation, blanking and contouring capabilities. Client Module (Windows)" )]
[assembly: AssemblyCompany( "devDept Software s.r.l." )]
[assembly: AssemblyProduct( "devDept.Eyeshot.Control" )]
[assembly: AssemblyCopyright( "Copyright © 2001-2021 devDept Software s.r.l." )]
[assembly: AssemblyTrademark( "Eyeshot is a trademark of devDept Software s.r.l." )]

#if NIGHTLY_BUILD
[assembly: AssemblyConfiguration( "NIGHTLY BUILD" )]
#endif

#if (CLSCOMPLIANT)
[assembly: CLSCompliant( true )]
#endif

#pragma warning disable 436

[assembly: AssemblyVersion( "2021.3.577" )]
[assembly: AssemblyFileVersion( "2021.3.577.0" )]
