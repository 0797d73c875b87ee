/*
 * Builds an IndexData from two index lists read one after the other from the source in default
 * mode.
 */
using System.Collections.Generic;

internal sealed class IndexData
{
    public IndexData(IList<int> first, IList<int> second)
    {
    }

    public static IndexData ReadFrom(DataSource source)
    {
        return new IndexData(IndexListReader.ReadIndicesMapped(source, ReadMode.Default), IndexListReader.ReadIndicesMapped(source, ReadMode.Default));
    }
}
