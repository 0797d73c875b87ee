/*
 * Keeps a flat list of mates plus a lookup from each component to the mates touching it, and walks
 * that lookup to load a solver with everything connected to a component. The constructor and
 * AddMate keep the list and the lookup in step through IndexMate. CollectConnectedComponents
 * recursively adds each unseen mate to the solver and each unseen component to the moving list,
 * recursing only through components that are not fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Geometry.ConstraintSolver;
using devDept.Eyeshot.Entities;

internal sealed class MateGraph
{
    public Dictionary<BlockReference, LinkedList<Mate>> MatesByComponent = new Dictionary<BlockReference, LinkedList<Mate>>();
    public List<Mate> Mates = new List<Mate>();

    public MateGraph()
    { }
    public MateGraph(List<Mate> existingMates)
    {
        // The caller's list is kept by reference, so later AddMate calls also grow that list.
        Mates = existingMates;
        foreach (var item in existingMates)
        {
            IndexMate(item);
        }
    }
    public void AddMate(Mate mate)
    {
        Mates.Add(mate);
        IndexMate(mate);
    }

    internal void IndexMate(Mate mate)
    {
        BlockReference b1 = mate.Data1.Component;
        BlockReference b2 = mate.Data2.Component;

        if (!MatesByComponent.ContainsKey(b1))
        {
            MatesByComponent[b1] = new LinkedList<Mate>();
        }

        // AddFirst places the newest mate at the front of each component's list.
        MatesByComponent[b1].AddFirst(mate);

        // A mate joining a component to itself is stored only once under that component.
        if (b1 != b2)
        {
            if (!MatesByComponent.ContainsKey(b2))
            {
                MatesByComponent[b2] = new LinkedList<Mate>();
            }

            MatesByComponent[b2].AddFirst(mate);
        }
    }

    internal void CollectConnectedComponents(ConstraintSystemSolver s, List<BlockReference> movingBlockRefs, List<Mate> evaluatedMates, BlockReference mbr)
    {
        if (!MatesByComponent.ContainsKey(mbr))
        {
            return;
        }

        LinkedList<Mate> blockMatesRec = MatesByComponent[mbr];
        for (int i = 0; i < blockMatesRec.Count<Mate>(); i++)
        {
            BlockReference n;

            // n is the mate's other component. For a self-mate, n is mbr itself.
            if (mbr == blockMatesRec.ElementAt(i).Data2.Component)
            {
                n = blockMatesRec.ElementAt(i).Data1.Component;
            }
            else
            {
                n = blockMatesRec.ElementAt(i).Data2.Component;
            }

            Mate m = blockMatesRec.ElementAt(i);

            // Mates present in the lookup but absent from Mates are ignored.
            if (Mates.Contains(m))
            {
                if (!evaluatedMates.Contains(m))
                {
                    evaluatedMates.Add(m);
                    s.AddMate(m);
                }

                // movingBlockRefs doubles as the visited set, which stops the recursion on cycles.
                // Fixed components are recorded but neither set up nor traversed.
                if (!movingBlockRefs.Contains(n))
                {
                    movingBlockRefs.Add(n);
                    if (!n.IsFixed)
                    {
                        n.GetOwner().SetInitialMatrixFn(s, dragType.Free);
                        CollectConnectedComponents(s, movingBlockRefs, evaluatedMates, n);
                    }
                }
            }
        }
    }
}
