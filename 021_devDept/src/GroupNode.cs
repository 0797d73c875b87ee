/*
 * Builds a grouping element from a config record, taking two component names from the first field
 * whose type matches a resolved string, and holds child elements added later through AddChild.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class GroupNode : Element2
{
	internal List<Element2> Children;

	private string m_ExternalComponent;

	private string m_InternalComponent;

	internal GroupNode(ConfigRecord node, Hashtable table) : base(node.Name, node.Type, string.Empty, table)
	{
		List<ConfigRecord> fields = node.Fields;
		ConfigRecord dsfField = null;
		for (int i = 0; i < fields.Count; i++)
		{
			ConfigRecord dsfField2 = fields[i];
			if (dsfField2.Type == StringResolver.Lookup(966208338))
			{
				dsfField = dsfField2;
				break;
			}
		}
		// With no matching field both component names stay null; field 1 gives the internal name
		// and field 0 the external one.
		if (dsfField != null)
		{
			this.m_InternalComponent = dsfField.GetField(1);
			this.m_ExternalComponent = dsfField.GetField(0);
		}
	}

	internal override void AddChild(Element2 node)
	{
		// The list is created on the first added child, so a node that never receives children
		// keeps Children null.
		if (this.Children == null)
		{
			this.Children = new List<Element2>();
		}
		this.Children.Add(node);
	}
}
