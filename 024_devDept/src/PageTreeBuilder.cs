/*
 * Builds the node tree for a page from its properties, then gathers the geometry-bearing nodes
 * into a dictionary keyed by geometry ID and returns both inside a resolver. The root is built
 * with an expected parent key of PageKey(1L, 0) and one Counter that is shared through the whole
 * build. ValidateGeometry applies strict checks and throws ParseException, unless lenient is set,
 * in which case it mostly just reports whether an element is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class PageTreeBuilder
{
    public static IDestinationResolver Build(PageKey pageKey, PropertyMap properties, IBlobCompiler compiler, IBuilder builder, ILogWriter logWriter, bool lenient)
    {
        var counter = new Counter();

        var root = aaaq(pageKey, properties, new PageKey(1L, 0), true, compiler, lenient, counter);
        // If wkg is false, the root has a parent, and the build stops here.
        if (!root.wkg())
        {
            throw new ArgumentException("Incorrect tessellation data - root element has parent", nameof(pageKey));
        }

        var geometries = new Dictionary<int, NodeGraph>();
        // A repeated geometry ID overwrites the earlier node, so the count below is the number of
        // distinct IDs.
        CollectGeometries(root, geometries);

        var geometryCount = ItemLookupExtensions.GetIntOrDefault(properties, InternedString.Key104, 0);
        // A mismatch is only logged. For example, Key104 = 5 with 4 distinct IDs logs a message
        // and building continues. A missing Key104 reads as 0, so any tree that has geometries
        // logs.
        if (geometryCount != geometries.Count)
        {
            logWriter.LogDebug($"Incorrect tessellation geometry IDs (value = {geometryCount}, but calculated count is {geometries.Count}), geometry may be completely unavailable. Expected geometry ID range: 1-{geometries.Count}");
        }

        return new IDestinationResolver(builder, compiler, root, geometries);
    }

    private static bool ValidateGeometry(PropertyMap properties, PageKey expectedParent, bool isRoot, IBlobCompiler compiler, bool lenient)
    {
        var isEmpty = false;
        // Without Key495, strict mode throws. Lenient mode marks the element empty only when
        // Key275 is also absent.
        if (!ByteSequenceMerger.irt(properties, InternedString.Key495, compiler, out InternedString kind))
        {
            if (!lenient)
            {
                throw new ParseException($"Geometry element ({properties}) is missing its data");
            }

            if (!ByteSequenceMerger.irt(properties, InternedString.Key275, compiler, out ReadOnlyCommandList _))
            {
                isEmpty = true;
            }
        }
        else
        {
            // Key366 means empty and Key370 means non-empty data. Any other kind throws in strict
            // mode and counts as non-empty in lenient mode.
            isEmpty = kind.EqualsKey(InternedString.Key366);
            if (!isEmpty &&
                !kind.EqualsKey(InternedString.Key370))
            {
                if (!lenient)
                {
                    throw new ParseException($"Geometry element ({properties}) has unrecognized geometry data");
                }
            }
        }

        // The parent check runs only for non-root elements in strict mode, and it compares keys
        // with PageKey.Equals.
        if (!lenient &&
            !isRoot)
        {
            if (!ByteSequenceMerger.irt(properties, InternedString.Key374, compiler, out KeyWrapper parent))
            {
                throw new ParseException($"Geometry element ({properties}) has a missing parent transformation");
            }

            var parentKey = parent.GetValue();
            if (!parentKey.Equals(expectedParent))
            {
                throw new ParseException($"Geometry element ({properties}) has incorrect parent transformation ({parent.GetValue()}, but should be {expectedParent})");
            }
        }

        return isEmpty;
    }

    private static void CollectGeometries(NodeGraph node, Dictionary<int, NodeGraph> geometries)
    {
        // Nodes where wka is true are registered and not descended into, so their children are
        // never collected.
        if (node.wka())
        {
            if (!node.wkb().HasValue)
            {
                throw new InvalidOperationException($"The element ({node}) has neither its ID, nor its geometry ID set");
            }

            geometries[node.wkb().Value] = node;
        }
        else
        {
            foreach (NodeGraph child in node.ajhc)
            {
                CollectGeometries(child, geometries);
            }
        }
    }

    /// <summary>
    /// Mutable count starting at 0; being a reference type, one instance can be shared across
    /// recursive calls.
    /// </summary>
    private sealed class Counter
    {
        private int count;

        public int GetCounter() => count;

        private void SetCounter(int value)
        {
            count = value;
        }

        public void Increment()
        {
            var current = GetCounter();
            SetCounter(current + 1);
        }
    }
}
