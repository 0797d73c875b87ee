/*
 * Event data for a collection change: a mutable action and the element it concerns, both readable
 * and replaceable through get/set pairs.
 */
using System;
using System.ComponentModel;

sealed class CollectionChangedArgs : EventArgs
{
	/// <summary>
	/// Leaves the element null and the action at the enum's default zero value until the setters
	/// are called.
	/// </summary>
	public CollectionChangedArgs()
	{
	}

	public CollectionChangedArgs(CollectionChangeAction action, Object element)
	{
		this.element = element;
		this.action = action;
	}

	private Object element;
	public System.Object GetValue() {
		return this.element;
	}

	public void SetValue(Object value) {
		this.element = value;
	}
	
	private CollectionChangeAction action;
	public System.ComponentModel.CollectionChangeAction GetAction() {
		return this.action;
	}

	public void SetAction(System.ComponentModel.CollectionChangeAction value) {
		this.action = value;
	}
}
