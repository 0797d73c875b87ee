/*
 * Holds the index tables and packed values read for one topology record and hands them to a
 * TopologyDecoder to rebuild the topology as lists of integer lists. ReadFrom reads the fields
 * from a snapshot in a fixed order: eight primary tables, three lists, eight secondary tables, two
 * lists, a long array, two lists, a 32-bit count and a material record. The constructor only
 * stores them, and BuildTopology creates a new decoder on each call.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class TopologyData {
 private IList<IList<int>> primaryTables;
 private IList<int> firstIndices;
 private IList<int> secondIndices;
 private IList<int> firstUnsigned;
 private IList<IList<int>> secondaryTables;
 private IList<int> thirdIndices;

 private IList<int> fourthIndices;
 private long[] packedValues;
 private IList<int> secondUnsigned;
 private IList<int> fifthIndices;

 private MaterialEntityRecord context;

 public TopologyData(IList<IList<int>> primaryTables, IList<int> firstIndices, IList<int> secondIndices, IList<int> firstUnsigned, IList<IList<int>> secondaryTables, IList<int> thirdIndices, IList<int> fourthIndices, long[] packedValues, IList<int> secondUnsigned, IList<int> fifthIndices, long count, MaterialEntityRecord context) {
  this.primaryTables = primaryTables;
  this.firstIndices = firstIndices;
  this.secondIndices = secondIndices;
  this.firstUnsigned = firstUnsigned;
  this.secondaryTables = secondaryTables;
  this.thirdIndices = thirdIndices;
  this.fourthIndices = fourthIndices;
  this.packedValues = packedValues;
  this.secondUnsigned = secondUnsigned;
  this.fifthIndices = fifthIndices;
  this.context = context;
 }

 public IList<IList<int>> BuildTopology() {
  TopologyDecoder decoder = new TopologyDecoder();
  // Initialize takes firstIndices before primaryTables, unlike the constructor's parameter order,
  // so the arguments must not be reordered to match it.
  decoder.Initialize(firstIndices, primaryTables, secondIndices, firstUnsigned, secondaryTables, thirdIndices, fourthIndices, packedValues, secondUnsigned, fifthIndices);
  return decoder.Decode();
 }

 public MaterialEntityRecord GetContext() {
  return context;
 }

 public static TopologyData ReadFrom(EntitySnapshot snapshot) {
  int i, j;
  ByteBuffer buffer = snapshot.GetSource();
  IList<IList<int>> primaryTables = new List<IList<int>>();
  // The fields are read strictly in sequence, so changing this loop count or the order of any read
  // below would misalign every later field.
  for(i = 0; i < 8; i++) {
   primaryTables.Add(IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int));
  }
  IList<IList<int>> secondaryTables;
  IList<int> firstIndices = IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int);
  IList<int> secondIndices = IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int);
  IList<int> firstUnsigned = IndexReader.ReadMappedIndices(snapshot, ElementKind2.UInt);
  secondaryTables = new List<IList<int>>();
  for(j = 0; j < 8; j++) {
   secondaryTables.Add(IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int));
  }
  IList<int> thirdIndices = IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int);
  IList<int> fourthIndices = IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int);
  // packedValues and count come straight from the underlying buffer, while each list goes through
  // IndexReader; Int lists and UInt lists are read with different element kinds.
  long[] packedValues = buffer.ReadLongArray();
  IList<int> secondUnsigned = IndexReader.ReadMappedIndices(snapshot, ElementKind2.UInt);
  IList<int> fifthIndices = IndexReader.ReadMappedIndices(snapshot, ElementKind2.Int);
  long count = buffer.ReadUInt32();
  MaterialEntityRecord context = MaterialEntityRecord.Read(snapshot);
  return new TopologyData(primaryTables, firstIndices, secondIndices, firstUnsigned, secondaryTables, thirdIndices, fourthIndices, packedValues, secondUnsigned, fifthIndices, count, context);
 }
}
