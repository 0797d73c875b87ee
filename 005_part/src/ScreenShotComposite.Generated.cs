/*
 * Copies an item source into a fixed read-only list of ListItem wrappers, and defines a
 * numerator/denominator pair that can report its ratio and format its fields.
 */
using devDept.Geometry;

[System.Reflection.DefaultMember("Item")]
sealed class ReadOnlyListItems : System.Collections.ObjectModel.ReadOnlyCollection<ListItem> {
	internal ReadOnlyListItems(ItemSource source) : base(new System.Collections.Generic.List<ListItem>()) {
		// Adds one ListItem per index, from 0 up to GetCount() - 1, and calls GetCount() again on
		// each pass.
		for(int i = 0; i < source.GetCount(); i++) {
			this.Items.Add(new ListItem(source, i));
		}
	}
}
struct Fraction {
	public int Numerator;
	public int Denominator;
	public int Ordinal;
	public PixelFormat Tag;
	public float Ratio() {
		// Both values are cast to float before dividing, so 1/2 gives 0.5 rather than integer 0,
		// and a zero Denominator gives infinity or NaN instead of throwing.
		return (float) this.Numerator / (float) this.Denominator;
	}
	public override string ToString() {
		return string.Format(Resources.GetString(1490711639), this.Numerator, this.Denominator, this.Ordinal, this.Tag);
	}
}
