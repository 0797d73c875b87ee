using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class HuffmanEncoder
    {
        public HuffmanEncoder()
        {
            return;
        }

        /// <summary>
        /// Builds one tree per table in the reader's context, assigns codes to each, and then
        /// decodes the bit stream with the trees in table order.
        /// </summary>
        public static IList<int> ComputeCodeLengths(BitStreamReader reader)
        {

            int tableCount = reader.GetContext().__n52962dbe18ffa8ed696b4ed4();

            List<BinaryNode> trees = new List<BinaryNode>();
            List<RecordSet> codeSets = new List<RecordSet>();
            BinaryNode tree;
            for (int index = 0; index < tableCount; index++)
            {
                tree = HuffmanEncoder.BuildTree(reader.GetContext().__n3f6ad16d5cce261a5946c14f(index));
                codeSets.Add(new RecordSet());
                HuffmanEncoder.AssignCodes(tree, codeSets[index]);
                // Inserting at the current index keeps trees[i] paired with table i.
                trees.Insert(index, tree);
            }

            return HuffmanEncoder.DecodeSymbols(reader, trees);
        }

        /// <summary>
        /// Builds the tree by repeatedly merging the two nodes the queue dequeues first. The new
        /// parent's weight is the sum of its children's weights. A list with one symbol returns
        /// that leaf as the root.
        /// </summary>
        private static BinaryNode BuildTree(List<agq> symbols)
        {

            BinaryNode node = null;
            PriorityQueue queue = new PriorityQueue();

            foreach (agq symbol in symbols)
            {
                node = new BinaryNode();
                node.__necd20015b650988a06c3e5c2().__nd64ef2f56a314ddb2af6abae(symbol.__nc00e999354b104a36f590a37());
                node.SetWeight(symbol.__n2a432a5f5fbd321e1d79f6f9());
                node.SetDepth(symbol.__n1b4d1feec0d2cde8fbb11dba());
                node.SetLeft(null);
                node.SetRight(null);
                queue.__neab3334a0d2a7253bd371bed(node);
            }

            BinaryNode left = null;
            BinaryNode right = null;
            while (queue.Count() > 1)
            {
                left = queue.Dequeue();
                right = queue.Dequeue();
                node = new BinaryNode();
                // Internal nodes get a fixed marker in place of a symbol value, because only
                // leaves carry real values.
                node.__necd20015b650988a06c3e5c2().__nd64ef2f56a314ddb2af6abae(-559038737);
                node.SetLeft(left);
                node.SetRight(right);
                node.SetWeight(left.GetWeight() + right.GetWeight());
                queue.__neab3334a0d2a7253bd371bed(node);
            }

            return queue.Dequeue();
        }

        /// <summary>
        /// Walks the tree depth-first. The timestamp holds the code bits built so far and the
        /// version holds the code length. Each step into a child shifts in one bit and adds one to
        /// the length, and returning undoes both, so the values are correct again for the sibling.
        /// </summary>
        private static void AssignCodes(BinaryNode node, RecordSet codes)
        {

            if (node.GetLeft() != null)
            {
                // The code is masked to 16 bits, so code lengths above 16 lose their high bits.
                codes.SetTimestamp(codes.GetTimestamp() << 1 & 65535);
                // A left branch adds a 1 bit. For example, left then right from the root gives
                // binary 10 with length 2.
                codes.SetTimestamp((codes.GetTimestamp() | 1) & 65535);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() + 1);
                HuffmanEncoder.AssignCodes(node.GetLeft(), codes);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() - 1);
                codes.SetTimestamp((long)((ulong)codes.GetTimestamp() >> 1));
            }

            if (node.GetRight() != null)
            {
                // A right branch adds a 0 bit. Only the shift is needed because the shifted-in bit
                // is already zero.
                codes.SetTimestamp(codes.GetTimestamp() << 1 & 65535);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() + 1);
                HuffmanEncoder.AssignCodes(node.GetRight(), codes);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() - 1);
                codes.SetTimestamp((long)((ulong)codes.GetTimestamp() >> 1));
            }

            // A node with a right child is treated as internal. BuildTree always sets both
            // children or neither, so only leaves get past this point.
            if (node.GetRight() != null)
            {
                return;
            }

            node.__necd20015b650988a06c3e5c2().SetStamp(codes.GetTimestamp());
            node.__necd20015b650988a06c3e5c2().SetLimit(codes.GetVersion());
            // Inserting at index 0 stores the leaves in reverse of their visit order, so the last
            // leaf reached comes first.
            codes.GetItems().Insert(0,
                new TimedCounter(node.__necd20015b650988a06c3e5c2().GetCount(),
                        node.__necd20015b650988a06c3e5c2().GetStamp(),
                        node.__necd20015b650988a06c3e5c2().GetLimit()));
            return;
        }

        /// <summary>
        /// Decodes one symbol per leaf reached. Every tree reads from the same bit reader, and each
        /// tree's loop runs until the reader's position reaches the end value, so the trees consume
        /// one continuous stream in list order.
        /// </summary>
        private static List<int> DecodeSymbols(BitStreamReader reader, List<BinaryNode> trees)
        {

            List<int> symbols = new List<int>();
            int mappingIndex = 0;
            BitReader bits = reader.GetReader();
            mappingIndex = 0;
            IList<int> mapping = reader.GetIndexList();

            foreach (BinaryNode root in trees)
            {
                BinaryNode node = root;

                while (bits.GetPosition() < reader.__n10cb3c4b7b72e556ecdd19d6())
                {
                    // A 1 bit goes left and a 0 bit goes right, which matches the bits AssignCodes
                    // gives each branch. If one side changes, the other must change too.
                    node = bits.ReadBits(1) == 1 ? node.GetLeft()
                            : node.GetRight();

                    if (!node.IsLeaf())
                    {
                        continue;
                    }

                    // A leaf count of -2 is a placeholder. It takes the next value from the
                    // reader's index list, in order, and does not emit the leaf's own value.
                    if (node.__necd20015b650988a06c3e5c2().GetCount() == -2)
                    {
                        if (mappingIndex < mapping.Count)
                        {
                            symbols.Add(mapping[mappingIndex++]);
                        }
                        else
                        {
                            // There are more placeholder leaves in the stream than entries in the
                            // index list, so the decoded sequence cannot be completed.
                            throw new ArgumentException(
                                "The provided ik mapping (presumably found inside the ik preservation block in the animation xml) cannot be reconciled with the inverse kinematic chains in the provided document model.");
                        }
                    }
                    else
                    {
                        symbols.Add(node.__n1b4d1feec0d2cde8fbb11dba());
                    }

                    // After each leaf, decoding restarts at the root for the next code.
                    node = root;
                }
            }

            return symbols;
        }
    }
