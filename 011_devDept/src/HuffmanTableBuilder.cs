/// <summary>
/// Decodes a bit stream using one prefix-code tree per layer of the block's coding table.
/// DecodeSymbols builds each tree by repeatedly merging two queued nodes into a parent that carries
/// their summed weight. It then walks the tree depth-first to give each leaf its code bits and
/// depth. Decode follows one bit per step from the root to a leaf. At the leaf it emits the leaf's
/// value or, for key -2, the next entry of the block's literal list, and then restarts at the root.
/// </summary>
internal sealed class HuffmanTableBuilder
{
    public HuffmanTableBuilder()
    {
    }
    public static System.Collections.Generic.IList<int> DecodeSymbols(BitBlock block)
    {
        int layer;
        int layerCount;
        System.Collections.Generic.List<PriorityItem> trees = new System.Collections.Generic.List<PriorityItem>();
        System.Collections.Generic.List<Batch> codes;
        PriorityItem tree;
        {
            layerCount = block.__nbdfce33affa5e94ccda4fa7a().GetLayerCount();
            codes = new System.Collections.Generic.List<Batch>();
            for (layer = 0; layer < layerCount; layer++)
            {
                tree = BuildTree(block.__nbdfce33affa5e94ccda4fa7a().GetLayer(layer));
                codes.Add(new Batch());
                // AssignCodes stores each leaf's code in the tree nodes themselves, so Decode
                // needs only the trees.
                AssignCodes(tree, codes[layer]);
                trees.Insert(layer, tree);
            }
        }
        return Decode(block, trees);
    }
    private static PriorityItem BuildTree(System.Collections.Generic.List<ChunkEntry> entries)
    {
        int index;
        ChunkEntry entry;
        PriorityItem node = null;
        PriorityItem left;
        PriorityQueue queue = new PriorityQueue();
        node = null;
        {
            int entryCount = entries.Count;
            index = 0;
            for (; index < entryCount; index++)
            {
                entry = entries[index];
                node = new PriorityItem();
                node.__n66906bc49c6414a02cd032d5().__n9353bd78d566a26ca0161e4d(entry.__nb636708df81474a0db37313a());
                node.__nbaf69a35ecb4b670449be8be(entry.__n79cc2031e41907a065922e79());
                node.__n0bda89fbaad5861160814f4f(entry.__nee8ae2157c1304870e147ec2());
                node.__nd4f450cae0797e29c7df3626(null);
                node.__n53a7e552b24d944ce920f5af(null);
                queue.Enqueue(node);
            }
        }
        left = null;
        PriorityItem right = null;
        // Each pass replaces the first two dequeued nodes with one parent, so n leaves take n-1
        // merges and the single node left is the root.
        while (queue.Count() > 1)
        {
            left = queue.Dequeue();
            right = queue.Dequeue();
            node = new PriorityItem();
            node.__n66906bc49c6414a02cd032d5().__n9353bd78d566a26ca0161e4d(-559038737);
            node.__nd4f450cae0797e29c7df3626(left);
            node.__n53a7e552b24d944ce920f5af(right);
            node.__nbaf69a35ecb4b670449be8be(left.__nb0000cc66d93720e80a002ab() + right.__nb0000cc66d93720e80a002ab());
            queue.Enqueue(node);
        }
        return queue.Dequeue();
    }
    private static void AssignCodes(PriorityItem node, Batch code)
    {
        if (node.__n6eec9ede4041607635bc4c79() != null)
        {
            // The step toward the child read on a 1 bit shifts the code left, sets the low bit and
            // raises the depth, so code 2 at depth 2 becomes 5 at depth 3. The 65535 mask keeps
            // codes to 16 bits, and deeper paths lose their oldest bits.
            code.SetTotal(code.__n987750b551e3fe812930bbee() << 1 & 65535L);
            code.SetTotal((code.__n987750b551e3fe812930bbee() | 1L) & 65535L);
            code.SetCount(code.GetCount() + 1);
            AssignCodes(node.__n6eec9ede4041607635bc4c79(), code);
            // Lowering the depth and shifting right on return restores the caller's prefix (5 goes
            // back to 2), so the sibling subtree starts from the same code.
            code.SetCount(code.GetCount() - 1);
            code.SetTotal(code.__n987750b551e3fe812930bbee() >>> 1);
        }
        if (node.__n630b088f2783c069bc48fa20() != null)
        {
            code.SetTotal(code.__n987750b551e3fe812930bbee() << 1 & 65535L);
            code.SetCount(code.GetCount() + 1);
            AssignCodes(node.__n630b088f2783c069bc48fa20(), code);
            code.SetCount(code.GetCount() - 1);
            code.SetTotal(code.__n987750b551e3fe812930bbee() >>> 1);
        }
        // Only nodes without a 0-bit child count as leaves; every parent made in BuildTree has
        // both children.
        if (node.__n630b088f2783c069bc48fa20() != null)
        {
            return;
        }

        node.__n66906bc49c6414a02cd032d5().__n8e2aa6c8598acabea303b169(code.__n987750b551e3fe812930bbee());
        node.__n66906bc49c6414a02cd032d5().__nbf09eb51bed0612714e7fafe(code.GetCount());
        // Each leaf's entry is inserted at the front, so the list ends up in reverse order of the
        // depth-first visit.
        code.GetItems().Insert(0, new axq(node.__n66906bc49c6414a02cd032d5().__nb636708df81474a0db37313a(), node.__n66906bc49c6414a02cd032d5().__n7c2e87720020ea18d20edf13(), node.__n66906bc49c6414a02cd032d5().__n963335dd77d5c669c730be57()));
    }
    private static System.Collections.Generic.List<int> Decode(BitBlock block, System.Collections.Generic.List<PriorityItem> trees)
    {
        System.Collections.Generic.IList<int> literals;
        System.Collections.Generic.List<int> symbols = new System.Collections.Generic.List<int>();
        PriorityItem current;
        int literalIndex = 0;
        BitReader reader;
        {
            reader = block.__n5406de4603e0dba10cc13c01();
        }
        literals = block.__nd8058f1fe975487dd7d72d97();
        foreach (PriorityItem root in trees)
        {
            current = root;
            // The loop reads until the reader's position reaches the block's bit limit, returning
            // to the root after every emitted symbol.
            while (reader.__n052d96fe9e91c28139c4c127() < block.__n9d966e002affeb04bd8b33b9())
            {
                // A 1 bit takes the same child that AssignCodes coded with a set bit, so encoding
                // and decoding agree.
                current = (reader.__nbcd2dba6b9fdbd07e669d4b8(1) == 1 ? current.__n6eec9ede4041607635bc4c79() : current.__n630b088f2783c069bc48fa20());
                if (current.__n70dce2c6ae2df7dabd407f9d())
                {
                    // Key -2 takes its symbol from the literal list, in order, instead of from the
                    // tree; running out of literals raises ArgumentException.
                    if (current.__n66906bc49c6414a02cd032d5().__nb636708df81474a0db37313a() == -2)
                    {
                        if (literalIndex < literals.Count)
                        {
                            symbols.Add(literals[literalIndex++]);
                        }
                        else
                        {
                            throw new System.ArgumentException(StringResources.GetString(923153663));
                        }
                    }
                    else
                    {
                        symbols.Add(current.__nee8ae2157c1304870e147ec2());
                    }
                    current = root;
                }
            }
        }
        return symbols;
    }
}
