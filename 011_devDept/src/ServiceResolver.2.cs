internal sealed partial class ServiceResolver
{
    /// <summary>
    /// Returns the record kept in b.Slots for key a, creating and linking it on first request so
    /// later calls with the same key and the same b get the same instance. Keys are compared by
    /// ordinal string equality against values read from StringResources, so case and spacing must
    /// match exactly. No locking is done: two threads asking for the same new key on the same b can
    /// each create a record, and one write to the slot wins.
    /// </summary>
    public static object Resolve(string a, ChannelData b)
    {
        // A null key skips every branch and reaches the ArgumentException below, the same as an
        // unknown key. A null b is not checked; any key that matches fails on the first b.Slots
        // access with a NullReferenceException.
        if (a != null)
        {
            if (a == StringResources.GetString(922891187))
            {
                // The null test is the only marker of "not created yet". Setting a slot back to
                // null makes the next call build and link a new record; the old instance is not
                // touched.
                if (b.Slots.LabelHolder == null)
                {
                    // The new object is stored in the slot before it is linked. If the linking
                    // call throws, the slot keeps a record that was never linked, and later calls
                    // return it without retrying the link.
                    b.Slots.LabelHolder = new LabelHolder();
                    b.Slots.LabelHolder.Attach(b);
                }
                return b.Slots.LabelHolder;
            }
            if (a == StringResources.GetString(922892104))
            {
                if (b.Slots.HeaderBlock == null)
                {
                    b.Slots.HeaderBlock = new HeaderBlock();
                    b.Slots.HeaderBlock.Attach(b);
                }
                return b.Slots.HeaderBlock;
            }
            if (a == StringResources.GetString(922886608))
            {
                // This record and a few others are linked through a differently named method
                // (SetOwner, SetHandle, SetValue, SetSocket, WriteParent, SetTarget, SetLink), but
                // the order is the same: store first, then link to b.
                if (b.Slots.LayoutNode == null)
                {
                    b.Slots.LayoutNode = new LayoutNode();
                    b.Slots.LayoutNode.SetOwner(b);
                }
                return b.Slots.LayoutNode;
            }
            if (a == StringResources.GetString(922890945))
            {
                if (b.Slots.Sprite == null)
                {
                    b.Slots.Sprite = new Sprite();
                    b.Slots.Sprite.Attach(b);
                }
                return b.Slots.Sprite;
            }
            if (a == StringResources.GetString(922892129))
            {
                if (b.Slots.OrderRecord == null)
                {
                    b.Slots.OrderRecord = new OrderRecord();
                    b.Slots.OrderRecord.Attach(b);
                }
                return b.Slots.OrderRecord;
            }
            if (a == StringResources.GetString(923140784))
            {
                if (b.Slots.Light == null)
                {
                    b.Slots.Light = new Light();
                    b.Slots.Light.Attach(b);
                }
                return b.Slots.Light;
            }
            if (a == StringResources.GetString(923184255))
            {
                if (b.Slots.StateBlock == null)
                {
                    b.Slots.StateBlock = new StateBlock();
                    b.Slots.StateBlock.SetHandle(b);
                }
                return b.Slots.StateBlock;
            }
            if (a == StringResources.GetString(923153080))
            {
                if (b.Slots.SettingBlock == null)
                {
                    b.Slots.SettingBlock = new SettingBlock();
                    b.Slots.SettingBlock.SetValue(b);
                }
                return b.Slots.SettingBlock;
            }
            if (a == StringResources.GetString(922934280))
            {
                // Here Envelope is set only after Attach returns, so during Attach the Envelope is
                // still whatever the TrackSet constructor left it as.
                if (b.Slots.TrackSet == null)
                {
                    b.Slots.TrackSet = new TrackSet();
                    b.Slots.TrackSet.Attach(b);
                    b.Slots.TrackSet.Envelope = new Track();
                }
                return b.Slots.TrackSet;
            }
            if (a == StringResources.GetString(923195592))
            {
                if (b.Slots.Bone == null)
                {
                    b.Slots.Bone = new Bone();
                    b.Slots.Bone.SetSocket(b);
                }
                return b.Slots.Bone;
            }
            if (a == StringResources.GetString(922891005))
            {
                if (b.Slots.ExtensionBlock == null)
                {
                    b.Slots.ExtensionBlock = new ExtensionBlock();
                    b.Slots.ExtensionBlock.Attach(b);
                }
                return b.Slots.ExtensionBlock;
            }
            if (a == StringResources.GetString(922892117))
            {
                if (b.Slots.StrokeStyle == null)
                {
                    b.Slots.StrokeStyle = new StrokeStyle();
                    b.Slots.StrokeStyle.Attach(b);
                }
                return b.Slots.StrokeStyle;
            }
            if (a == StringResources.GetString(922891175))
            {
                if (b.Slots.OverlayCanvas == null)
                {
                    b.Slots.OverlayCanvas = new OverlayCanvas();
                    b.Slots.OverlayCanvas.Attach(b);
                }
                return b.Slots.OverlayCanvas;
            }
            if (a == StringResources.GetString(922891056))
            {
                if (b.Slots.FieldSet == null)
                {
                    b.Slots.FieldSet = new FieldSet();
                    b.Slots.FieldSet.Attach(b);
                }
                return b.Slots.FieldSet;
            }
            if (a == StringResources.GetString(922892380))
            {
                // The slot is filled with a FontFile2 instance. Callers get it back as object and
                // must cast to the type they expect, not to the slot name.
                if (b.Slots.FontFile == null)
                {
                    b.Slots.FontFile = new FontFile2();
                    b.Slots.FontFile.Attach(b);
                }
                return b.Slots.FontFile;
            }
            if (a == StringResources.GetString(922891162))
            {
                if (b.Slots.SequenceData == null)
                {
                    b.Slots.SequenceData = new SequenceData();
                    b.Slots.SequenceData.Attach(b);
                }
                return b.Slots.SequenceData;
            }
            if (a == StringResources.GetString(923171479))
            {
                if (b.Slots.Trajectory == null)
                {
                    b.Slots.Trajectory = new Trajectory();
                    b.Slots.Trajectory.Attach(b);
                }
                return b.Slots.Trajectory;
            }
            if (a == StringResources.GetString(922892367))
            {
                if (b.Slots.LayoutBlock == null)
                {
                    b.Slots.LayoutBlock = new LayoutBlock();
                    b.Slots.LayoutBlock.Attach(b);
                }
                return b.Slots.LayoutBlock;
            }
            if (a == StringResources.GetString(922891200))
            {
                if (b.Slots.ParticleEmitter == null)
                {
                    b.Slots.ParticleEmitter = new ParticleEmitter();
                    b.Slots.ParticleEmitter.Attach(b);
                }
                return b.Slots.ParticleEmitter;
            }
            if (a == StringResources.GetString(922891213))
            {
                if (b.Slots.MeasurementSet == null)
                {
                    b.Slots.MeasurementSet = new MeasurementSet2();
                    b.Slots.MeasurementSet.Attach(b);
                }
                return b.Slots.MeasurementSet;
            }
            if (a == StringResources.GetString(923171562))
            {
                if (b.Slots.Segment3 == null)
                {
                    b.Slots.Segment3 = new Segment3();
                    b.Slots.Segment3.Attach(b);
                }
                return b.Slots.Segment3;
            }
            if (a == StringResources.GetString(922886298))
            {
                if (b.Slots.MeshData == null)
                {
                    b.Slots.MeshData = new MeshData();
                    b.Slots.MeshData.Attach(b);
                }
                return b.Slots.MeshData;
            }
            if (a == StringResources.GetString(922892495))
            {
                if (b.Slots.GlyphInfo == null)
                {
                    b.Slots.GlyphInfo = new GlyphInfo();
                    b.Slots.GlyphInfo.Attach(b);
                }
                return b.Slots.GlyphInfo;
            }
            if (a == StringResources.GetString(922892484))
            {
                if (b.Slots.OffsetData == null)
                {
                    b.Slots.OffsetData = new OffsetData();
                    b.Slots.OffsetData.Attach(b);
                }
                return b.Slots.OffsetData;
            }
            if (a == StringResources.GetString(922893932))
            {
                if (b.Slots.ScoreRecord == null)
                {
                    b.Slots.ScoreRecord = new ScoreRecord();
                    b.Slots.ScoreRecord.Attach(b);
                }
                return b.Slots.ScoreRecord;
            }
            if (a == StringResources.GetString(923171466))
            {
                if (b.Slots.MotionData == null)
                {
                    b.Slots.MotionData = new MotionData();
                    b.Slots.MotionData.Attach(b);
                }
                return b.Slots.MotionData;
            }
            if (a == StringResources.GetString(922892354))
            {
                if (b.Slots.CameraRig == null)
                {
                    b.Slots.CameraRig = new CameraRig();
                    b.Slots.CameraRig.Attach(b);
                }
                return b.Slots.CameraRig;
            }
            if (a == StringResources.GetString(922934082))
            {
                if (b.Slots.Command == null)
                {
                    b.Slots.Command = new Command2();
                    b.Slots.Command.Attach(b);
                }
                return b.Slots.Command;
            }
            if (a == StringResources.GetString(922892457))
            {
                // Frame is assigned before Attach runs, so Attach already sees a non-null Frame.
                // Keep this order if Attach reads it.
                if (b.Slots.Keyframe == null)
                {
                    b.Slots.Keyframe = new Keyframe();
                    b.Slots.Keyframe.Frame = new Frame2();
                    b.Slots.Keyframe.Attach(b);
                }
                return b.Slots.Keyframe;
            }
            // CharPair is created without being linked to b, the only cached record here with no
            // link call, so it holds no reference back to the document data.
            if (a == StringResources.GetString(922892439))
            {
                if (b.Slots.CharPair == null)
                {
                    b.Slots.CharPair = new CharPair();
                }
                return b.Slots.CharPair;
            }
            if (a == StringResources.GetString(922935290))
            {
                if (b.Slots.ConfigBlock == null)
                {
                    b.Slots.ConfigBlock = new ConfigBlock3();
                    b.Slots.ConfigBlock.Attach(b);
                }
                return b.Slots.ConfigBlock;
            }
            if (a == StringResources.GetString(922930602))
            {
                if (b.Slots.ItemLink == null)
                {
                    b.Slots.ItemLink = new ItemLink();
                    b.Slots.ItemLink.Attach(b);
                }
                return b.Slots.ItemLink;
            }
            if (a == StringResources.GetString(922891117))
            {
                if (b.Slots.Link == null)
                {
                    b.Slots.Link = new Link();
                    b.Slots.Link.SetOwner(b);
                }
                return b.Slots.Link;
            }
            if (a == StringResources.GetString(922892316))
            {
                // For this record and the similar ones below, b is linked to the nested
                // MaterialDesc, not to the outer object; the outer record itself is never
                // attached. The nested object is created on first request only, so replacing it
                // later stays the caller's business.
                if (b.Slots.QuadPoints == null)
                {
                    b.Slots.QuadPoints = new QuadPoints();
                    b.Slots.QuadPoints.Origin = new MaterialDesc();
                    b.Slots.QuadPoints.Origin.Attach(b);
                }
                return b.Slots.QuadPoints;
            }
            if (a == StringResources.GetString(922892293))
            {
                if (b.Slots.SectionRecord == null)
                {
                    b.Slots.SectionRecord = new SectionRecord2();
                    b.Slots.SectionRecord.Material = new MaterialDesc();
                    b.Slots.SectionRecord.Material.Attach(b);
                }
                return b.Slots.SectionRecord;
            }
            if (a == StringResources.GetString(922892222))
            {
                if (b.Slots.Segment5 == null)
                {
                    b.Slots.Segment5 = new Segment5();
                    b.Slots.Segment5.Extent = new MaterialDesc();
                    b.Slots.Segment5.Extent.Attach(b);
                }
                return b.Slots.Segment5;
            }
            if (a == StringResources.GetString(922892245))
            {
                if (b.Slots.TransformBlock == null)
                {
                    b.Slots.TransformBlock = new TransformBlock();
                    b.Slots.TransformBlock.Transform = new MaterialDesc();
                    b.Slots.TransformBlock.Transform.Attach(b);
                }
                return b.Slots.TransformBlock;
            }
            if (a == StringResources.GetString(922891149))
            {
                if (b.Slots.Transform == null)
                {
                    b.Slots.Transform = new ChannelTransform();
                    b.Slots.Transform.WriteParent(b);
                }
                return b.Slots.Transform;
            }
            if (a == StringResources.GetString(922891133))
            {
                if (b.Slots.Cursor == null)
                {
                    b.Slots.Cursor = new Cursor2();
                    b.Slots.Cursor.SetHandle(b);
                }
                return b.Slots.Cursor;
            }
            if (a == StringResources.GetString(922892145))
            {
                if (b.Slots.NamedEntry == null)
                {
                    b.Slots.NamedEntry = new NamedEntry2();
                    b.Slots.NamedEntry.Attach(b);
                }
                return b.Slots.NamedEntry;
            }
            if (a == StringResources.GetString(922892270))
            {
                if (b.Slots.OriginBlock == null)
                {
                    b.Slots.OriginBlock = new OriginBlock();
                    b.Slots.OriginBlock.Origin = new MaterialDesc();
                    b.Slots.OriginBlock.Origin.Attach(b);
                }
                return b.Slots.OriginBlock;
            }
            if (a == StringResources.GetString(922892199))
            {
                if (b.Slots.FontCollection == null)
                {
                    b.Slots.FontCollection = new FontCollectionEntry();
                    b.Slots.FontCollection.PrimaryFont = new MaterialDesc();
                    b.Slots.FontCollection.PrimaryFont.Attach(b);
                }
                return b.Slots.FontCollection;
            }
            if (a == StringResources.GetString(922889825))
            {
                if (b.Slots.AttributeBlock == null)
                {
                    b.Slots.AttributeBlock = new AttributeBlock();
                    b.Slots.AttributeBlock.Material = new MaterialDesc();
                    b.Slots.AttributeBlock.Material.Attach(b);
                }
                return b.Slots.AttributeBlock;
            }
            if (a == StringResources.GetString(922892400))
            {
                if (b.Slots.ColorMap == null)
                {
                    b.Slots.ColorMap = new ColorMap();
                    b.Slots.ColorMap.Attach(b);
                }
                return b.Slots.ColorMap;
            }
            if (a == StringResources.GetString(922892340))
            {
                if (b.Slots.Segment4 == null)
                {
                    b.Slots.Segment4 = new Segment4();
                    b.Slots.Segment4.Source = new MaterialDesc();
                    b.Slots.Segment4.Source.Attach(b);
                }
                return b.Slots.Segment4;
            }
            if (a == StringResources.GetString(922891080))
            {
                if (b.Slots.ColorPalette == null)
                {
                    b.Slots.ColorPalette = new ColorPalette();
                    b.Slots.ColorPalette.SetOwner(b);
                }
                return b.Slots.ColorPalette;
            }
            // Unlike every other key, these two keys never cache anything: each call returns a
            // fresh ProfileBlock that is not stored in b.Slots and not linked to b. Callers that
            // change the result and ask again will not see their change.
            if (a == StringResources.GetString(922931197) || a == StringResources.GetString(922932094))
            {
                // Both keys lead to the same result, so either string may be used by callers.
                return new ProfileBlock();
            }
            if (a == StringResources.GetString(922892474))
            {
                if (b.Slots.Curve == null)
                {
                    b.Slots.Curve = new Curve2();
                    b.Slots.Curve.Attach(b);
                }
                return b.Slots.Curve;
            }
            if (a == StringResources.GetString(922892421))
            {
                if (b.Slots.PointTriple == null)
                {
                    b.Slots.PointTriple = new PointTriple();
                    b.Slots.PointTriple.Attach(b);
                }
                return b.Slots.PointTriple;
            }
            if (a == StringResources.GetString(922891099))
            {
                if (b.Slots.ReferenceHolder == null)
                {
                    b.Slots.ReferenceHolder = new ReferenceHolder();
                    b.Slots.ReferenceHolder.SetTarget(b);
                }
                return b.Slots.ReferenceHolder;
            }
            if (a == StringResources.GetString(922892160))
            {
                if (b.Slots.ShipmentRecord == null)
                {
                    b.Slots.ShipmentRecord = new ShipmentRecord();
                    b.Slots.ShipmentRecord.SetLink(b);
                }
                return b.Slots.ShipmentRecord;
            }
        }
        // Reached for a null key or any key not matched above. Both the message and the parameter
        // name come from StringResources. Adding a new key means adding a branch above this line;
        // order among branches only matters if two resource strings were equal, in which case the
        // first match wins.
        throw new System.ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922943462));
    }
}
