/*
 * Writes three kinds of object record to a WriteContext through the static Emitter, and all three
 * methods use the same frame. Each builds a child scope from the context and opens the record with
 * BeginRecord. It then takes one typed payload from source.Entries.Key.Slots, writes a subclass
 * marker and the payload fields in a fixed order, and closes with EndRecord. Which fields appear
 * depends on ServiceResolver version checks against the context and on FeatureFlags switches, so
 * the layout changes with the target format. Counted collections are written as a count, followed
 * by a BeginList/BeginItem/EndItem/EndList block only when the count is nonzero.
 */
#pragma warning disable CS8618, CS0108, CS0162, CS0649, CS1591, CS1587
internal sealed partial class RecordEncoder {
/// <summary>
/// Writes the OrderRecord held in the Slopes slot, adding fields in version tiers. result stays 0,
/// so the return value is whatever EndRecord gives for 0. The font parameter is not read in this
/// method.
/// </summary>
public static int WriteBaseRecords(string tag, ObjectRecord source, WriteContext context, FontFile font, ObjectType type) {
int result = 0;
// BeginRecord receives both a fresh WriteContext built from the incoming one and the incoming
// context itself. Later writes all target the original context.
WriteContext scope = new WriteContext(context);
WriteContext parent = context;
Emitter.BeginRecord(context, source, tag, type, scope, parent);
// Every field below is read from this one payload. The tier block further down also assigns to it.
OrderRecord order = source.Entries.Key.Slots.Slopes;
Emitter.WriteSubclass(StringResources.GetString(922926586), context);
Emitter.WritePoint(context, order.Placed, StringResources.GetString(922926886), 10);
Emitter.WritePoint(context, order.Shipped, StringResources.GetString(922939241), 210);
Emitter.WritePoint(context, order.Delivered, StringResources.GetString(922926357), 11);
// Tax and Freight are written only when suppression is off. Discount also needs a Release2007 or
// later target, so on older targets Tax is followed directly by Freight.
if (!FeatureFlags.IsSuppressed()) {
Emitter.WriteDouble(context, StringResources.GetString(922926340), order.Tax, 41);
if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
Emitter.WriteDouble(context, StringResources.GetString(922926323), order.Discount, 46);
}
Emitter.WriteDouble(context, StringResources.GetString(922935845), order.Freight, 40);
}
Emitter.WriteShort(StringResources.GetString(922938836), order.LineCount, context, 71);
Emitter.WriteShort(StringResources.GetString(922926305), order.PackCount, context, 72);
Emitter.WriteDouble(context, StringResources.GetString(922926290), order.Subtotal, 0);
Emitter.WriteDouble(context, StringResources.GetString(922926269), order.Total, 0);
Emitter.WriteText(StringResources.GetString(922926249), order.Memo, context, 1);
Emitter.WriteReference(context, order.Courier, StringResources.GetString(922938051), 5, 7);
// Each version tier is checked on its own, so a newer target gets every earlier tier as well, in
// this order.
if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
Emitter.WriteShort(StringResources.GetString(922926238), order.Sequence, context, 73);
Emitter.WriteDouble(context, StringResources.GetString(922926216), order.Margin, 44);
Emitter.WriteByte(StringResources.GetString(922926193), order.Grade, context, 0);
}
if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
// Batch is written unconditionally within this tier, and its bits then decide whether the next
// three fields follow.
Emitter.WriteUInt(StringResources.GetString(922926176), order.Batch, context, 90);
ulong batch = order.Batch;
int mask;
// The tested bit depends on the numeric TargetVersion. Above 29 it is bit 4 (mask 16), otherwise
// bit 0 (mask 1). For example, Batch = 16 passes on a target above 29 but fails on one at or below
// 29, since 16 & 1 = 0. Batch = 17 passes on both.
if ((int)context.TargetVersion > 29) {
mask = 16;
}
 else {
mask = 1;
}
if (((long)batch & mask) != 0L) {
Emitter.WriteUInt(StringResources.GetString(922926157), order.Lot, context, 45);
Emitter.WriteFlag(context, StringResources.GetString(922926137), order.History, 63);
Emitter.WriteUInt(StringResources.GetString(922926117), order.Serial, context, 441);
}
}
// Tier acts as a presence switch. At 0 only the Tier byte is written, and everything in the block
// below is skipped.
if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, context)) {
Emitter.WriteByte(StringResources.GetString(922926097), order.Tier, context, 0);
if (order.Tier != 0) {
FeatureFlags.IsSuppressed();
Emitter.WriteShort(StringResources.GetString(922891860), order.Version, context, 0);
Emitter.WriteByte(StringResources.GetString(922926073), order.Status, context, 70);
Emitter.WriteReference(context, order.Sender, StringResources.GetString(922926054), 5, 0);
Emitter.WriteUInt(StringResources.GetString(922926042), order.Pallets, context, 0);
if (!FeatureFlags.IsSuppressed()) {
// Delivered and Placed are written a second time here, in reverse order from the opening fields,
// and again only when suppression is off.
Emitter.WritePoint(context, order.Delivered, StringResources.GetString(922926357), 11);
Emitter.WritePoint(context, order.Placed, StringResources.GetString(922926886), 10);
}
// Tax and Discount are written again here with different trailing arguments than at the top, and
// without the suppression check that guards them there.
Emitter.WriteDouble(context, StringResources.GetString(922926340), order.Tax, 40);
Emitter.WriteDouble(context, StringResources.GetString(922926323), order.Discount, 41);
if (!FeatureFlags.IsSuppressed()) {
Emitter.WriteDouble(context, StringResources.GetString(922926290), order.Subtotal, 43);
Emitter.WriteDouble(context, StringResources.GetString(922926269), order.Total, 42);
}
// Cartons chooses the shape of what follows. 0 writes nothing more, 1 writes Items, and any other
// value writes ReadingCount. The dimension and category fields follow in every nonzero case.
Emitter.WriteShort(StringResources.GetString(922926018), order.Cartons, context, 71);
if (order.Cartons != 0) {
if (order.Cartons == 1) {
// With one carton, ReadingCount is reset to 0 before Items is written, so ReadingCount reads 0 on
// the record afterwards.
order.ReadingCount = 0u;
Emitter.WriteUInt(StringResources.GetString(922926000), order.Items, context, 72);
}
 else {
Emitter.WriteUInt(StringResources.GetString(922925981), order.ReadingCount, context, 72);
}
Emitter.WriteDouble(context, StringResources.GetString(922925956), order.Length, 44);
Emitter.WriteDouble(context, StringResources.GetString(922925937), order.Width, 45);
Emitter.WriteByte(StringResources.GetString(922925924), order.Category, context, 73);
Emitter.WriteByte(StringResources.GetString(922925906), order.Class, context, 74);
// The Readings array is emitted only for Category 0 with exactly two cartons. ReadingCount,
// written just above, supplies its element count. For example, Cartons = 2 with ReadingCount = 3
// writes three readings.
if (order.Category == 0 && order.Cartons == 2) {
Emitter.WriteArray(context, order.Readings, StringResources.GetString(922925886), (int)order.ReadingCount, 46);
}
}
}
}
return Emitter.EndRecord(result);
}
/// <summary>
/// Writes the StrokeStyle held in the Curves slot. Several fields are written only inside specific
/// version ranges rather than from a minimum version up. Like the other writers, it returns
/// EndRecord applied to 0.
/// </summary>
public static int WriteSummaryRecords(string tag, ObjectRecord source, WriteContext context, FontFile font, ObjectType type) {
int result = 0;
WriteContext scope = new WriteContext(context);
WriteContext parent = context;
Emitter.BeginRecord(context, source, tag, type, scope, parent);
StrokeStyle style = source.Entries.Key.Slots.Curves;
Emitter.WriteSubclass(StringResources.GetString(922925865), context);
FeatureFlags.IsSuppressed();
Emitter.WriteByte(StringResources.GetString(922925848), style.Glyph, context, 0);
FeatureFlags.IsSuppressed();
Emitter.WriteShort(StringResources.GetString(922925828), style.Rows, context, 73);
Emitter.WriteShort(StringResources.GetString(922925811), style.Columns, context, 72);
FeatureFlags.IsSuppressed();
// Flags is written first and the same value is then passed to WritePoints as its count argument,
// so the emitted number and the emitted points come from one field.
Emitter.WriteUInt(StringResources.GetString(922913273), style.Flags, context, 76);
Emitter.WritePoints(StringResources.GetString(923208383), style.Points, style.Flags, context, 10);
Emitter.WriteVector(context, style.Start, StringResources.GetString(922910548), 0);
Emitter.WriteVector(context, style.Control, StringResources.GetString(922939241), 210);
Emitter.WriteVector(context, style.End, StringResources.GetString(922925795), 211);
Emitter.WriteVector(context, style.Pivot, StringResources.GetString(922925777), 212);
// IsBetween limits Apex to targets from Release14 to Release2007, so targets on either side of
// that range omit it.
if (ServiceResolver.IsBetween(FormatVersion.Release14, FormatVersion.Release2007, context)) {
Emitter.WriteVector(context, style.Apex, StringResources.GetString(922925758), 0);
}
// Radius, and the Limit through Shade group further down, are written only in the Release13 to
// Release14 range.
if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
Emitter.WriteDouble(context, StringResources.GetString(922925742), style.Radius, 0);
}
Emitter.WriteDouble(context, StringResources.GetString(922925729), style.Angle, 0);
Emitter.WriteDouble(context, StringResources.GetString(922925712), style.Scale, 0);
Emitter.WriteByte(StringResources.GetString(922925696), style.Cap, context, 0);
Emitter.WriteByte(StringResources.GetString(922925677), style.Join, context, 0);
Emitter.WriteShort(StringResources.GetString(922925658), style.Miter, context, 0);
if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
Emitter.WriteDouble(context, StringResources.GetString(922925637), style.Limit, 0);
Emitter.WriteByte(StringResources.GetString(922925624), style.Dash, context, 0);
Emitter.WriteByte(StringResources.GetString(922925604), style.Gap, context, 0);
Emitter.WriteShort(StringResources.GetString(922925584), style.Phase, context, 0);
Emitter.WriteShort(StringResources.GetString(922925562), style.Cycle, context, 77);
Emitter.WriteByte(StringResources.GetString(922925542), style.Hue, context, 0);
Emitter.WriteByte(StringResources.GetString(922925522), style.Shade, context, 0);
}
// Tint depends on a global switch rather than on the target version.
if (FeatureFlags.TintEnabled) {
Emitter.WriteByte(StringResources.GetString(922925502), style.Tint, context, 75);
}
// Hue and Shade are written again for Release2000 and later, after Tint. How this overlaps with
// the range block above depends on the bounds ServiceResolver uses.
if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
Emitter.WriteByte(StringResources.GetString(922925542), style.Hue, context, 0);
Emitter.WriteByte(StringResources.GetString(922925522), style.Shade, context, 0);
}
// The Primary reference needs Release13 or later, while Secondary below is written for every
// target.
if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
Emitter.WriteReference(context, style.Primary, StringResources.GetString(922925484), 2, 340);
}
Emitter.WriteReference(context, style.Secondary, StringResources.GetString(922910998), 5, 0);
return Emitter.EndRecord(result);
}
/// <summary>
/// Writes the ConfigBlock3 held in the Vectors slot. This is a nested structure of groups, each
/// with vertex pairs and segments, and segments carry their own points and vertex pairs. A fixed
/// run of scalar fields and version-gated lists follows. This method can return 64 before the
/// record is closed.
/// </summary>
public static int WriteTableRecords(string tag, ObjectRecord source, WriteContext context, FontFile font, ObjectType type) {
ConfigBlock3 config;
int groupIndex, segmentIndex, totalIndex, vertexIndex, segmentVertexIndex, handlerIndex;
int result = 0;
WriteContext scope = new WriteContext(context);
WriteContext parent = context;
Emitter.BeginRecord(context, source, tag, type, scope, parent);
config = source.Entries.Key.Slots.Vectors;
// FeatureFlags.Prepare receives the context and the source record before any field of this record
// is written.
FeatureFlags.Prepare(context, source);
Emitter.WriteSubclass(StringResources.GetString(922925456), context);
if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
Emitter.WriteShort(StringResources.GetString(922891860), config.Index, context, 270);
}
_ = FlagSwitches.OptionOne;
// GroupCount is always written, even when zero. The group list follows only for a positive count.
Emitter.WriteUInt(StringResources.GetString(922925438), config.Options.GroupCount, context, 0);
_ = FeatureFlags.Marker;
if (config.Options.GroupCount > 0u) {
Emitter.BeginList(StringResources.GetString(922925416), (object)config.Options.GroupCount, context);
// The index is cast up to long and compared against the unsigned count, so Groups must hold at
// least GroupCount entries, as must every nested array below for its own count.
for (groupIndex = 0; groupIndex < (long)(ulong)config.Options.GroupCount; groupIndex++) {
Emitter.BeginItem(context);
Emitter.WriteIndicator(StringResources.GetString(922925398), config.Options.Groups[groupIndex].StartKind, context, 290);
Emitter.WriteIndicator(StringResources.GetString(922918309), config.Options.Groups[groupIndex].EndKind, context, 291);
// A start or end location is written only when its kind is nonzero. A group whose StartKind and
// EndKind are both 0 therefore carries only the two indicators.
if (config.Options.Groups[groupIndex].StartKind != 0) {
Emitter.WriteLocation(StringResources.GetString(922925368), config.Options.Groups[groupIndex].StartPoint, context, 10);
}
if (config.Options.Groups[groupIndex].EndKind != 0) {
Emitter.WriteLocation(StringResources.GetString(922925342), config.Options.Groups[groupIndex].EndPoint, context, 11);
}
Emitter.WriteUInt32(StringResources.GetString(922925322), config.Options.Groups[groupIndex].VertexCount, context, 0);
if (config.Options.Groups[groupIndex].VertexCount > 0u) {
Emitter.BeginList(StringResources.GetString(922925305), (object)config.Options.Groups[groupIndex].VertexCount, context);
// Each vertex entry is an item holding its First and Second locations, in that order.
for (vertexIndex = 0; vertexIndex < (long)(ulong)config.Options.Groups[groupIndex].VertexCount; vertexIndex++) {
Emitter.BeginItem(context);
Emitter.WriteLocation(StringResources.GetString(922913400), config.Options.Groups[groupIndex].Vertices[vertexIndex].First, context, 11);
Emitter.WriteLocation(StringResources.GetString(922913388), config.Options.Groups[groupIndex].Vertices[vertexIndex].Second, context, 12);
Emitter.EndItem(context);
}
Emitter.EndList(StringResources.GetString(922925305), context);
}
Emitter.WriteUInt32(StringResources.GetString(922925292), config.Options.Groups[groupIndex].Flags, context, 90);
Emitter.WriteReal(StringResources.GetString(922925273), config.Options.Groups[groupIndex].Weight, context, 40);
_ = FeatureFlags.Marker;
Emitter.WriteUInt32(StringResources.GetString(922937874), config.Options.Groups[groupIndex].SegmentCount, context, 0);
if (config.Options.Groups[groupIndex].SegmentCount > 0u) {
Emitter.BeginList(StringResources.GetString(922943073), (object)config.Options.Groups[groupIndex].SegmentCount, context);
// Each segment writes its point count, its points, and its own vertex-pair list in the same
// pattern as the group's list. Its flags come next, then the Release2010 fields below.
for (segmentIndex = 0; segmentIndex < (long)(ulong)config.Options.Groups[groupIndex].SegmentCount; segmentIndex++) {
Emitter.BeginItem(context);
Emitter.WriteUInt32(StringResources.GetString(922913273), config.Options.Groups[groupIndex].Segments[segmentIndex].PointCount, context, 0);
Emitter.WritePoints(StringResources.GetString(923208383), config.Options.Groups[groupIndex].Segments[segmentIndex].Points, config.Options.Groups[groupIndex].Segments[segmentIndex].PointCount, context, 10);
Emitter.WriteUInt32(StringResources.GetString(922925322), config.Options.Groups[groupIndex].Segments[segmentIndex].VertexCount, context, 0);
if (config.Options.Groups[groupIndex].Segments[segmentIndex].VertexCount > 0u) {
Emitter.BeginList(StringResources.GetString(922925305), (object)config.Options.Groups[groupIndex].Segments[segmentIndex].VertexCount, context);
for (segmentVertexIndex = 0; segmentVertexIndex < (long)(ulong)config.Options.Groups[groupIndex].Segments[segmentIndex].VertexCount; segmentVertexIndex++) {
Emitter.BeginItem(context);
Emitter.WriteLocation(StringResources.GetString(922913400), config.Options.Groups[groupIndex].Segments[segmentIndex].Vertices[segmentVertexIndex].First, context, 11);
Emitter.WriteLocation(StringResources.GetString(922913388), config.Options.Groups[groupIndex].Segments[segmentIndex].Vertices[segmentVertexIndex].Second, context, 12);
Emitter.EndItem(context);
}
Emitter.EndList(StringResources.GetString(922925305), context);
}
Emitter.WriteUInt32(StringResources.GetString(922925253), config.Options.Groups[groupIndex].Segments[segmentIndex].Flags, context, 91);
// Kind, Color, Owner, Style, Scale, Target and Mode are written per segment only for Release2010
// and later targets.
if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
Emitter.WriteValue(StringResources.GetString(922896368), config.Options.Groups[groupIndex].Segments[segmentIndex].Kind, context, 170);
Emitter.WriteWord(context, StringResources.GetString(922883704), config.Options.Groups[groupIndex].Segments[segmentIndex].Color, 92);
Emitter.WriteHandleRef(context, StringResources.GetString(922928072), config.Options.Groups[groupIndex].Segments[segmentIndex].Owner, 5, 340);
Emitter.WriteShortValue(StringResources.GetString(922928151), config.Options.Groups[groupIndex].Segments[segmentIndex].Style, context, 171);
Emitter.WriteReal(StringResources.GetString(922925236), config.Options.Groups[groupIndex].Segments[segmentIndex].Scale, context, 40);
Emitter.WriteHandleRef(context, StringResources.GetString(922925219), config.Options.Groups[groupIndex].Segments[segmentIndex].Target, 5, 341);
Emitter.WriteUInt32(StringResources.GetString(922892940), config.Options.Groups[groupIndex].Segments[segmentIndex].Mode, context, 93);
}
Emitter.EndItem(context);
}
Emitter.EndList(StringResources.GetString(922943073), context);
}
if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
// The group's Tag comes after its segment list, so on Release2010 targets it is the last field of
// each group item.
Emitter.WriteValue(StringResources.GetString(922917879), config.Options.Groups[groupIndex].Tag, context, 271);
}
_ = FeatureFlags.Marker;
Emitter.EndItem(context);
}
Emitter.EndList(StringResources.GetString(922925416), context);
}
// When OptionOne is off, the whole Options block is also passed to Serialize after the group list.
if (!FlagSwitches.OptionOne) {
Serialize(context, config.Options);
}
_ = FeatureFlags.Marker;
if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
Emitter.WriteShort(StringResources.GetString(922925200), config.Options.LeadSpacing, context, 273);
Emitter.WriteShort(StringResources.GetString(922925181), config.Options.TrailSpacing, context, 272);
}
_ = FeatureFlags.Marker;
Emitter.WriteReference(context, config.Head, StringResources.GetString(922925159), 5, 340);
Emitter.WriteMode(StringResources.GetString(922892940), config.Mode, context, 90);
Emitter.WriteShort(StringResources.GetString(922896368), config.Rate, context, 170);
Emitter.WriteFlag(context, StringResources.GetString(922918378), config.Primary, 91);
Emitter.WriteReference(context, config.Tail, StringResources.GetString(922925140), 5, 341);
FeatureFlags.WriteExtended(StringResources.GetString(922925123), config.Priority, context, 171);
Emitter.WriteByte(StringResources.GetString(922918345), config.Prefix, context, 290);
Emitter.WriteByte(StringResources.GetString(922918309), config.Postfix, context, 291);
Emitter.WriteDouble(context, StringResources.GetString(922918292), config.Angle, 41);
// If angle checking is on and the Angle just written is rejected by PrimitiveReader.IsInvalid,
// Angle is set to 0 and the method returns 64 at once. No later fields are written, and EndRecord
// is not reached on this path.
if (FeatureFlags.CheckAngles && PrimitiveReader.IsInvalid(config.Angle)) {
config.Angle = 0d;
return 64;
}
// Pivot and Radius go through FeatureFlags helpers rather than Emitter, unlike the neighbouring
// fields.
FeatureFlags.WriteLink(context, StringResources.GetString(922925219), config.Pivot, 5, 342);
FeatureFlags.WriteMeasure(StringResources.GetString(922925236), config.Radius, context, 42);
Emitter.WriteShort(StringResources.GetString(922925105), config.Order, context, 172);
Emitter.WriteReference(context, config.Base, StringResources.GetString(922935862), 5, 343);
Emitter.WriteShort(StringResources.GetString(922925085), config.Slot, context, 173);
Emitter.WriteShort(StringResources.GetString(922925069), config.Lane, context, 95);
Emitter.WriteShort(StringResources.GetString(922925052), config.Track, context, 174);
Emitter.WriteShort(StringResources.GetString(922935827), config.Channel, context, 175);
Emitter.WriteFlag(context, StringResources.GetString(922935806), config.Secondary, 92);
Emitter.WriteByte(StringResources.GetString(922918134), config.Style, context, 292);
FeatureFlags.WriteLink(context, StringResources.GetString(922925031), config.Parent, 5, 344);
Emitter.WriteFlag(context, StringResources.GetString(922918060), config.Tertiary, 93);
Emitter.WritePoint(context, config.Measure, StringResources.GetString(922918042), 10);
Emitter.WriteDouble(context, StringResources.GetString(922918002), config.Threshold, 43);
Emitter.WriteShort(StringResources.GetString(922925013), config.Stride, context, 176);
Emitter.WriteByte(StringResources.GetString(922917916), config.Kind, context, 293);
// The handler list and the total entries list exist only for targets from Release2000 to
// Release2007. Each is preceded by its count.
if (ServiceResolver.IsBetween(FormatVersion.Release2000, FormatVersion.Release2007, context)) {
Emitter.WriteUInt(StringResources.GetString(922924990), config.Depth, context, 0);
if (config.Depth > 0u) {
Emitter.BeginList(StringResources.GetString(922924969), (object)config.Depth, context);
for (handlerIndex = 0; handlerIndex < (long)(ulong)config.Depth; handlerIndex++) {
Emitter.BeginItem(context);
// Each handler item is a code indicator followed by a handle reference to its target.
Emitter.WriteIndicator(StringResources.GetString(922924952), config.Handlers[handlerIndex].Code, context, 94);
Emitter.WriteHandleRef(context, StringResources.GetString(922924935), config.Handlers[handlerIndex].Target, 5, 0);
Emitter.EndItem(context);
}
Emitter.EndList(StringResources.GetString(922924990), context);
}
Emitter.WriteUInt(StringResources.GetString(922924919), config.Total, context, 0);
if (config.Total > 0u) {
Emitter.BeginList(StringResources.GetString(922924897), (object)config.Total, context);
for (totalIndex = 0; totalIndex < (long)(ulong)config.Total; totalIndex++) {
Emitter.BeginItem(context);
// Each total entry writes owner, name, kind and value, in that order.
Emitter.WriteHandleRef(context, StringResources.GetString(922924879), config.TotalEntries[totalIndex].Owner, 4, 0);
Emitter.WriteName(context, StringResources.GetString(922924866), config.TotalEntries[totalIndex].Name);
Emitter.WriteValue(StringResources.GetString(922924849), config.TotalEntries[totalIndex].Kind, context, 177);
Emitter.WriteReal(StringResources.GetString(923149032), config.TotalEntries[totalIndex].Value, context, 44);
Emitter.EndItem(context);
}
Emitter.EndList(StringResources.GetString(922924897), context);
}
Emitter.WriteByte(StringResources.GetString(922924834), config.Glyph, context, 294);
Emitter.WriteShort(StringResources.GetString(922924813), config.Span, context, 178);
Emitter.WriteShort(StringResources.GetString(922912860), config.Step, context, 179);
Emitter.WriteDouble(context, StringResources.GetString(922924793), config.Weight, 45);
}
// Offset, Margin and Pad are written for Release2010 and later, after the Release2000 to
// Release2007 block. A target in both ranges therefore gets them after Weight.
if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
Emitter.WriteShort(StringResources.GetString(922917879), config.Offset, context, 271);
Emitter.WriteShort(StringResources.GetString(922917862), config.Margin, context, 273);
Emitter.WriteShort(StringResources.GetString(922917845), config.Pad, context, 272);
}
if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context)) {
Emitter.WriteByte(StringResources.GetString(922924774), config.Hint, context, 295);
}
return Emitter.EndRecord(result);
}
}
