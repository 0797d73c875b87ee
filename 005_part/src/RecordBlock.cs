/*
 * Groups BorderStyle values in a struct with a lazily allocated slot array and a nested field
 * record.
 */
using System.Windows.Forms;

public struct BorderStyleTable {
	public BorderStyle First;
	public BorderStyle Second;
	internal BorderStyle[] Slots;
	public BorderStyle[] GetSlots() {
		// Allocates the 1025-element array on first call and stores it in Slots, so later calls on
		// the same struct instance return that array.
		return Slots ?? (Slots = new BorderStyle[1025]);
	}
	internal void ProcessFields(ref BorderStyleTable.RecordFields fields) {
		fields.Reset();
	}
	internal struct RecordFields {
		public BorderStyle Primary;
		public BorderStyle Secondary;
		public BorderStyle Tertiary;
		internal void Reset() {
		}
	}
}
