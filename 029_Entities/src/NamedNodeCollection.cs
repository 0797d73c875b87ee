using System;
using System.Collections.Generic;

#region NamedNodeCollection class

public sealed class NamedNodeCollection : NodeStore<GraphNode>
{

	#region Constructors

	internal NamedNodeCollection(NodeContext layout)
		: this(layout, null)
	{
	}

	internal NamedNodeCollection(NodeContext layout, string name)
		: base(layout, "ModelSpace", name)
	{
	}
	#endregion

	#region Methods
	internal override GraphNode GetOrAddNode(GraphNode blockReference, bool getName)
	{
		if (blockReference == null)
			throw new ArgumentNullException(nameof(blockReference));

		GraphNode block;
		// A stored ID returns the stored node, so repeated calls skip the handle and event wiring
		// below.
		if (Entities.TryGetValue(blockReference.ID, out block))
			return block;

		if (getName || string.IsNullOrEmpty(blockReference.Name))
		{
			// When a name is requested or missing, the node draws a handle seed from the owner's
			// counter, and the returned value becomes the new counter.
			Owner.NumHandles = blockReference.GenerateHandleSeed(Owner.NumHandles);
		}

		Entities.Add(blockReference.ID, blockReference);
		References.Add(blockReference.ID, new List<Entity>());

		blockReference.Owner = this;

		// Subscribing lets renames re-key the node's entry and reference list in this store.
		blockReference.NameChanged += new NamedItem2.RenameHandler(RenameBlockReferenceWithId);

		Owner.BlockReferences.Add(blockReference.Name, blockReference);

		return blockReference;
	}

	public override bool RemoveNode(string blockReferenceName)
	{
		return RemoveNode(this[blockReferenceName]);
	}

	public override bool RemoveNode(GraphNode blockReference)
	{
		if (blockReference == null)
			return false;

		if (!Contains(blockReference))
			return false;

		if (blockReference.IsReferencedByBlocks)
			return false;

		// Removal needs an empty reference list, so a node that any entity still references stays.
		if (References[blockReference.ID].Count != 0)
			return false;

		Owner.BlockReferences.Remove(blockReference.Name);

		References.Remove(blockReference.ID);
		Entities.Remove(blockReference.ID);

		// The handler is detached before the name is cleared, so clearing it does not run the
		// re-keying handler.
		blockReference.NameChanged -= new NamedItem2.RenameHandler(RenameBlockReferenceWithId);

		blockReference.Name = null;
		blockReference.Owner = null;

		return true;
	}

	private void RenameBlockReferenceWithId(NamedItem2 sender, RenameEventArgs<string> bag)
	{
		// Rejects a new name already held here, before anything is moved.
		if (Contains(bag.Item))
		{
			throw new ArgumentException(
				"There is already a block reference in the model space with that name.");
		}

		Entities.Remove(sender.ID);
		Entities.Add(bag.Item, (GraphNode)(object)sender);

		// The existing reference list is carried over to the new key rather than rebuilt.
		List<Entity> e = References[sender.ID];
		References.Remove(sender.ID);
		References.Add(bag.Item, e);
	}

	#endregion
}
#endregion
