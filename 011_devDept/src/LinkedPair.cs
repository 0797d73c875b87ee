/*
 * Links two objects of different types so that each side points to the other. Link first detaches
 * this side's old partner and the other side's previous link, then connects both ways. It does
 * nothing when the current partner already holds the same reference. The public Disconnect clears
 * both sides.
 */
using System.Runtime.CompilerServices;

#pragma warning disable 1591

internal sealed class LinkedPair<T0, T1> where T0 : class where T1 : class {

	#region Fields
	private LinkedPair<T1, T0> partner;
	#endregion Fields

	#region Fields (public only)
	public T0 Value;
	#endregion Fields (public only)

	#region Constructors
	public LinkedPair(T0 value) {
		this.Value = value;
	}
	#endregion Constructors

	#region Methods

	#region Methods (public get)
	public T1 GetPartnerValue() {
		LinkedPair<T1, T0> current = this.partner;
		if (current == null) return default(T1);
		return current.Value;
	}
	#endregion

	public void Link(LinkedPair<T1, T0> other) {
		T1 current = this.partner == null ? default(T1) : this.partner.Value;
		if (current == other.Value) return;

		this.partner?.Disconnect(false);
		other.Disconnect(true);
		other.partner = this;
		this.partner = other;
	}

	private void Disconnect(bool releasePartner) {
		if (releasePartner) this.partner?.Disconnect(false);
		this.partner = null;
	}

	public void Disconnect() {
		this.Disconnect(true);
	}

	public override string ToString() {
		return this.Value + StringResources.GetString(923207706) + this.GetPartnerValue();
	}
	#endregion Methods
}
