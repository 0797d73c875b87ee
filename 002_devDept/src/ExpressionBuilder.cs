/*
 * Recursively turns a tree of PDF dictionaries into PatternNode objects. Each dictionary is
 * classified as a leaf or a branch by its type entry, and in strict mode its parent back-reference
 * is checked. Children are followed through their references. Leaves receive consecutive numbers
 * in depth-first order through the shared ref index. A set of keys on the current path rejects
 * cycles, and the lenient flag relaxes the type, parent and children checks.
 */
using System;
using System.Collections.Generic;

static class ExpressionBuilder
{
	/// <summary>
	/// Starts the walk with an empty ancestor set. Because index is incremented before use, a
	/// caller passing 0 gets leaves numbered 1, 2, 3 in visiting order.
	/// </summary>
	private static PatternNode BuildNode(CompositeKey key, PdfDictionary block, CompositeKey parentKey, Boolean isRoot, IPersistentStore store, Boolean lenient, ref Int32 index)
	{
		return BuildNode(key, block, parentKey, isRoot, store, lenient, ref index, new HashSet<CompositeKey>());
	}

	private static PatternNode BuildNode(CompositeKey key, PdfDictionary block, CompositeKey parentKey, Boolean isRoot, IPersistentStore store, Boolean lenient, ref Int32 index, HashSet<CompositeKey> ancestors)
	{
		Boolean isLeaf = false;
		PdfReference reference;
		List<PatternNode> children;
		PdfName type;
		PdfReference parentReference;
		ExpressionList kids;
		PatternNode child;
		CompositeKey actualParent;
		PdfDictionary childBlock;
		// With no type entry, strict mode throws. Lenient mode treats the node as a leaf when it
		// has no children list, and as a branch otherwise.
		if (!ByteWriter.TryGet<PdfName>(block, PdfName.TypeKey, store, out type))
		{
			if (!lenient)
			{
				throw new ItemException(string.Format(StringTable.Get(-909068689), block));
			}

			ExpressionList probe;
			if (!ByteWriter.TryGet<ExpressionList>(block, PdfName.ChildrenKey, store, out probe))
			{
				isLeaf = true;
			}
		}
		else
		{
			isLeaf = type.Matches(PdfName.LeafName);
			// Any type other than the leaf name is handled as a branch. An unrecognised type
			// throws only in strict mode.
			if (!isLeaf && !type.Matches(PdfName.BranchName) && !lenient)
			{
				throw new ItemException(string.Format(StringTable.Get(-909068631), block));
			}
		}

		// The parent reference is checked only in strict mode and never for the root. It must
		// equal the key of the branch that is descending into this node.
		if (!lenient && !isRoot)
		{
			if (!ByteWriter.TryGet<PdfReference>(block, PdfName.ParentKey, store, out parentReference))
			{
				throw new ItemException(string.Format(StringTable.Get(-909068566), block));
			}

			actualParent = parentReference.GetItem();
			if (!actualParent.Equals(parentKey))
			{
				throw new ItemException(string.Format(StringTable.Get(-909069032), parentReference.GetItem(), parentKey));
			}
		}

		if (isLeaf)
		{
			index = index + 1;
			return new PatternNode(block, key, true, new Int32?(index), EmptyArray<PatternNode>.Get());
		}

		if (!ByteWriter.TryGet<ExpressionList>(block, PdfName.ChildrenKey, store, out kids))
		{
			if (!lenient)
			{
				throw new ItemException(string.Format(StringTable.Get(-909068980), block));
			}

			// A lenient branch with no children list becomes a branch with no children.
			kids = new ExpressionList(EmptyArray<Expression2>.Get());
		}

		children = new List<PatternNode>();
		// The key stays in the set only while its subtree is walked and is removed afterwards. So
		// the same child reached from two separate branches is accepted, and only a reference back
		// to a node on the current path is rejected.
		ancestors.Add(key);
		foreach (Expression2 item in kids.GetItem())
		{
			reference = item as PdfReference;
			if (reference == null)
			{
				// Every child must be a reference that resolves to a dictionary. These two checks
				// throw even in lenient mode.
				throw new ItemException(string.Format(StringTable.Get(-909068926), item));
			}

			if (ancestors.Contains(reference.GetItem()))
			{
				throw new ItemException(string.Format("Circular reference in node tree: {0}", reference));
			}

			if (!ObjectResolver.TryResolve<PdfDictionary>(reference, store, out childBlock))
			{
				throw new ItemException(string.Format(StringTable.Get(-909069258), reference));
			}

			child = BuildNode(reference.GetItem(), childBlock, key, false, store, lenient, ref index, ancestors);
			children.Add(child);
		}

		ancestors.Remove(key);

		// Branches carry no index. Only leaves consume numbers.
		return new PatternNode(block, key, false, default(Int32?), children);
	}
}
