/*
 * Reads two or three index lists from a snapshot, depending on its scale; the constructor receives
 * them but keeps none.
 */
using System.Collections.Generic;

internal sealed class FaceIndexGroups
{
    public FaceIndexGroups(IList<int> firstIndices, IList<int> secondIndices, IList<int> thirdIndices)
    {
    }

    public static FaceIndexGroups FromStream(EntitySnapshot a)
    {
        // Legacy faces
        if (a.GetScale() < 9.0)
        {
            // Below scale 9.0 only two lists are read and the third is null, so 8.5 reads two
            // lists and 9.0 reads three.
            return new FaceIndexGroups(IndexReader.ReadMappedIndices(a, ElementKind2.Default), IndexReader.ReadMappedIndices(a, ElementKind2.Default), null);
        }

        return new FaceIndexGroups(IndexReader.ReadMappedIndices(a, ElementKind2.Default), IndexReader.ReadMappedIndices(a, ElementKind2.Default), IndexReader.ReadMappedIndices(a, ElementKind2.Default));
    }
}
