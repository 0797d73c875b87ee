/*
 * Keeps the id from the first integer of its record. On resolution it looks that element up,
 * stores it as a ComponentResolver and resolves it. A missing element leaves Content null.
 */
using System.Collections;

internal sealed class ReferenceEntity : Element2 {
 internal ComponentResolver Content;
 private int targetId = -1;

 internal ReferenceEntity(ConfigRecord record, Hashtable table) : base(record.Number, record.Name, string.Empty, table) {
  targetId = record.GetInteger(0, 0);
 }

 internal override void ResolveState() {
  Element2 target = FindElement(targetId, elements);
  if(target != null) {
   Content = target as ComponentResolver;
   Content.ResolveState();
  }
 }
}
