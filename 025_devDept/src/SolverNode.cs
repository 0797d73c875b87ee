/*
 * Node that extends FaceInput with an id, an index exposed as its level, a depth, a weight, a lock
 * flag, and three-slot arrays of neighbours, handles and faces. Lookups by edge or child index
 * read those arrays, and an id or owner code of -1 means the slot is empty.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using devDept.Geometry;
using devDept.Graphics;

internal sealed class SolverNode : FaceInput
{
    #region [      Internal fields     ]

    internal Int32 Id;
    internal Int32 Index;
    internal RingEntry[] Neighbors;
    internal Element3[] Handles;
    internal HalfEdgeRef[] Faces;
    internal Int32 Depth;
    internal Double Weight;
    internal Boolean IsLocked;

    #endregion

    #region [    Constructors   ]

    public SolverNode()
      : base()
    {
        // Each array has three slots, so valid child and edge indices are 0 to 2.
        Handles = new Element3[3];
        Faces = new HalfEdgeRef[3];
        Neighbors = new RingEntry[3];
    }

    #endregion

    #region [      Properties     ]

    /// <summary>
    /// The level is stored in the Index field.
    /// </summary>
    [SpecialName]
    public Int32 GetLevel()
    {
        return Index;
    }

    [SpecialName]
    public void SetLevel(Int32 value)
    {
        Index = value;
    }

    [SpecialName]
    public Int32 GetDepth()
    {
        return Depth;
    }

    [SpecialName]
    public void SetDepth(Int32 value)
    {
        Depth = value;
    }

    [SpecialName]
    public Double GetWeight()
    {
        return Weight;
    }

    [SpecialName]
    public void SetWeight(Double value)
    {
        Weight = value;
    }

    public Element3 GetHandle(Int32 nChildIndex)
    {
        return Handles[nChildIndex];
    }

    public Int32 GetHandleCode(Int32 nChildIndex)
    {
        return Handles[nChildIndex].xpc;
    }

    public FaceInput GetNeighbor(Int32 nEdgeId)
    {
        // A neighbour whose Id is -1 marks an empty slot and gives null; GetNeighborLevel gives -1
        // in the same case.
        if (Neighbors[nEdgeId].absk.Id != -1)
            return Neighbors[nEdgeId].absk;
        return null;
    }

    public Int32 GetNeighborLevel(Int32 nEdgeId)
    {
        if (Neighbors[nEdgeId].absk.Id != -1)
            return Neighbors[nEdgeId].absk.Index;
        return -1;
    }

    public IIndexedSource GetFaceOwner(Int32 nEdgeId)
    {
        // An owner whose nzo is -1 marks an empty face slot and gives null.
        if (Faces[nEdgeId].Owner.nzo != -1)
            return Faces[nEdgeId].Owner;
        return null;
    }

    public override Int32 GetHashCode()
    {
        // The hash is the Id, so Id must not change while the node sits in a hashed collection.
        return Id;
    }

    public override String ToString()
    {
        return String.Format(StringLookup.GetString(1159851570), Id);
    }

    #endregion
}
