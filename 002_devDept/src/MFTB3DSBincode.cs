/*
 * ScriptedAsset builds a scaled MatrixRecord reference, either directly or from a text body that
 * Resolve advances in stages: it parses a geometry id and scale, then looks the id up in the
 * shared registry. Each Resolve call moves the state forward by at most one stage, and IsActive
 * becomes true only once the geometry has been found. WriteSummary emits the geometry and writes
 * one line with its reference and the scale. OwnedTreeNode and JobQueues are plain holders of
 * arrays and lists. StoreBinding reads a store id from a call node and looks it up in the registry
 * on Resolve.
 */
using System;
using System.Collections;

internal sealed class ScriptedAsset : CachedNode
{
    internal double Scale;
    internal MatrixRecord Geometry;
    private int geometryId;

    /// <summary>
    /// Resolve runs once here, which can at most parse the body, so the registry lookup needs a
    /// later Resolve call.
    /// </summary>
    internal ScriptedAsset(int id, string name, string body, Hashtable registry) : base(id, name, body, registry)
    {
        // An id of -1 means no geometry id has been parsed.
        geometryId = -1;
        Scale = 0.0;
        Geometry = null;
        Resolve();
    }

    /// <summary>
    /// This constructor and the next one take the geometry directly and never use the parsing path.
    /// </summary>
    internal ScriptedAsset(MatrixRecord geometry, double scale)
    {
        Geometry = geometry;
        Scale = scale;
    }

    public ScriptedAsset(double[] row0, double[] row1, double[] row2, double scale)
    {
        Geometry = new MatrixRecord(row0, row1, row2);
        Scale = scale;
    }

    internal override void Resolve()
    {
        IsActive = false;

        switch (Kind)
        {
            case ParseState2.Unparsed:
                string text = Body;
                // Characters are removed from the front one at a time until the looked-up string
                // no longer appears anywhere in the text.
                int index = text.IndexOf(StringTable.Lookup(-908939393));
                while (index > -1)
                {
                    text = text.Remove(0, 1);
                    index = text.IndexOf(StringTable.Lookup(-908939393));
                }

                // Each remaining occurrence loses one character at its position until none is
                // left.
                index = text.IndexOf(StringTable.Lookup(-908939401));
                while (index > -1)
                {
                    text = text.Remove(index, 1);
                    index = text.IndexOf(StringTable.Lookup(-908939401));
                }

                string idText = string.Empty;
                // The first field is split off into idText, and its first character is dropped
                // before the integer parse. An unparsable id leaves geometryId at -1.
                ArgumentText.SplitFirstField(ref text, ref idText);
                idText = idText.Trim();
                idText = idText.Remove(0, 1);

                if (int.TryParse(idText, out int parsedId))
                {
                    geometryId = parsedId;
                }
                else
                {
                    geometryId = -1;
                }

                string scaleText = string.Empty;
                ArgumentText.SplitFirstField(ref text, ref scaleText);
                scaleText = scaleText.Trim();
                Scale = devDept.Geometry.Utility.DoubleParse(scaleText);

                IsActive = false;
                Kind = ParseState2.Parsed;
                break;

            case ParseState2.Parsed:
                // If the id is missing or the match is not a MatrixRecord, Geometry stays null and
                // the state stays Parsed, so a later call retries the lookup.
                Geometry = FindById(geometryId, Registry) as MatrixRecord;
                if (Geometry != null)
                {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                }
                break;

            case ParseState2.Resolved:
                IsActive = true;
                break;
        }
    }

    /// <summary>
    /// Geometry is used without a null check, so it must be set by a successful resolve or by a
    /// constructor. The returned id comes from WriteLabel.
    /// </summary>
    internal int WriteSummary()
    {
        int id = 0;
        if (this != null)
        {
            string line = string.Empty;
            id = GeometryExporter.WriteLabel(StringTable.Lookup(-908860546), ref line);
            int geometryRef = Geometry.Emit();
            // Invariant culture keeps the decimal separator independent of the machine locale.
            string entry = string.Format(StringTable.Lookup(-908858999), geometryRef, Scale.ToString(StringTable.Lookup(-908884892), System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
            line += entry;
            GeometryExporter.GetWriter().WriteLine(line);
        }
        return id;
    }
}

internal sealed class OwnedTreeNode
{
    public int[] Ids;
    public int Count;
    public int Depth;
    public bool IsLeaf;
    public bool IsVisited;
    public OwnedTreeNode Parent;
    public double[] Weights;
    public double Threshold;
    public OwnedTreeNode Next;
    public int Level;
    public int[] Order;
    public TreeOwner Owner;

    /// <summary>
    /// Ids, Weights and Order all get the same length. Count and Level start at zero.
    /// </summary>
    public OwnedTreeNode(int size, int depth, TreeOwner owner)
    {
        Depth = depth;
        Ids = new int[size];
        Owner = owner;
        Weights = new double[size];
        Order = new int[size];
    }
}

internal sealed class JobQueues
{
    public System.Collections.Generic.List<SixValueGeometry> Pending;
    public System.Collections.Generic.List<SixValueGeometry> Queued;
    public System.Collections.Generic.List<SixValueGeometry> Running;
    public System.Collections.Generic.List<SixValueGeometry> Completed;
    public System.Collections.Generic.List<SixValueGeometry> Failed;
    public System.Collections.Generic.List<SixValueGeometry> Cancelled;

    public JobQueues()
    {
        Pending = new System.Collections.Generic.List<SixValueGeometry>();
        Queued = new System.Collections.Generic.List<SixValueGeometry>();
        Running = new System.Collections.Generic.List<SixValueGeometry>();
        Completed = new System.Collections.Generic.List<SixValueGeometry>();
        Failed = new System.Collections.Generic.List<SixValueGeometry>();
        Cancelled = new System.Collections.Generic.List<SixValueGeometry>();
    }
}

internal sealed class StoreBinding : ResolverBase
{
    private Store store;
    private int storeId = -1;

    internal StoreBinding(CallNode call, Hashtable registry) : base(call, registry)
    {
        store = null;
        // The id taken from the call is kept until Resolve looks it up.
        storeId = call.GetInt(0, 0);
    }

    internal override void Resolve()
    {
        // If no node is found, or the node is not a Store, store stays null, and a later Resolve
        // can try again.
        CachedNode node = FindById(storeId, Registry);
        if (node != null)
        {
            store = node as Store;
        }
    }
}
