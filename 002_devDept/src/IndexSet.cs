/// <summary>
/// Reads index lists from a DataSource back to back, all in the default mode. Versions below 9.0
/// supply two lists and pass null as the third; later versions supply three.
/// </summary>
internal sealed class IndexSet
{
    public IndexSet(System.Collections.Generic.IList<int> first, System.Collections.Generic.IList<int> second, System.Collections.Generic.IList<int> third)
    {
    }

    public static IndexSet Read(DataSource source)
    {
        if (source.GetVersion() < 9.0)
            return new IndexSet(IndexListReader.ReadIndicesMapped(source, ReadMode.Default), IndexListReader.ReadIndicesMapped(source, ReadMode.Default), null);
        else
            return new IndexSet(IndexListReader.ReadIndicesMapped(source, ReadMode.Default), IndexListReader.ReadIndicesMapped(source, ReadMode.Default), IndexListReader.ReadIndicesMapped(source, ReadMode.Default));
    }
}
