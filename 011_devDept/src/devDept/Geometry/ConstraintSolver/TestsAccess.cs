// The library's tests reach the sketch solver, which is internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Library.Tests")]
