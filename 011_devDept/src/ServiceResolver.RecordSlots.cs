internal sealed partial class ServiceResolver
{
    /// <summary>
    /// Maps the key a to one member of b.Slots and returns it typed as object, so callers must cast
    /// the result. The key is compared against the resource strings one branch at a time, top to
    /// bottom, and the first match wins. Most branches create the slot object only when the slot is
    /// still null, wire it to b, store it and return it. Later calls with the same key return the
    /// stored instance unchanged. A null key, or a key that matches no branch, ends at the throw at
    /// the bottom.
    /// </summary>
    public static object Resolve(string a, ChannelData b)
    {
        // A null key skips every comparison and goes straight to the ArgumentException, so b is
        // never read in that case. A non-null key that matches nothing also leaves b untouched.
        if (a != null)
        {
            // String == compares values ordinally, so a must equal the resource text exactly,
            // including case. StringResources.GetString is called again for each comparison on
            // every call, so a key matched near the bottom costs every earlier lookup first.
            if (a == StringResources.GetString(922891187))
            {
                // Example of the lazy pattern: on the first call Epsilon is null, so a LabelHolder
                // is created, attached to b and returned. On a second call the null test fails and
                // the same object comes back without another Attach. A slot that was already
                // filled elsewhere is returned as is and is not re-attached here.
                if (b.Slots.Epsilon == null)
                {
                    // The new object is stored in the slot before it is wired to b. Any code
                    // reached from Attach that reads b.Slots.Epsilon therefore already sees this
                    // instance.
                    b.Slots.Epsilon = new LabelHolder();
                    b.Slots.Epsilon.Attach(b);
                }
                return b.Slots.Epsilon;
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
                if (b.Slots.Profiles == null)
                {
                    b.Slots.Profiles = new LayoutNode();
                    // This type is wired with SetOwner rather than Attach. The wiring call differs
                    // per slot type, so copy the matching one when adding or changing a branch.
                    b.Slots.Profiles.SetOwner(b);
                }
                return b.Slots.Profiles;
            }
            if (a == StringResources.GetString(922890945))
            {
                if (b.Slots.Trims == null)
                {
                    b.Slots.Trims = new Sprite();
                    b.Slots.Trims.Attach(b);
                }
                return b.Slots.Trims;
            }
            if (a == StringResources.GetString(922892129))
            {
                if (b.Slots.Slopes == null)
                {
                    b.Slots.Slopes = new OrderRecord();
                    b.Slots.Slopes.Attach(b);
                }
                return b.Slots.Slopes;
            }
            if (a == StringResources.GetString(923140784))
            {
                if (b.Slots.Gains == null)
                {
                    b.Slots.Gains = new Light();
                    b.Slots.Gains.Attach(b);
                }
                return b.Slots.Gains;
            }
            if (a == StringResources.GetString(923184255))
            {
                if (b.Slots.StateBlock == null)
                {
                    b.Slots.StateBlock = new StateBlock();
                    // StateBlock is wired through SetHandle, not Attach.
                    b.Slots.StateBlock.SetHandle(b);
                }
                return b.Slots.StateBlock;
            }
            if (a == StringResources.GetString(923153080))
            {
                if (b.Slots.SettingBlock == null)
                {
                    b.Slots.SettingBlock = new SettingBlock();
                    // The channel is handed over through SetValue, which here serves as the wiring
                    // step for SettingBlock.
                    b.Slots.SettingBlock.SetValue(b);
                }
                return b.Slots.SettingBlock;
            }
            if (a == StringResources.GetString(922934280))
            {
                if (b.Slots.TrackSet == null)
                {
                    b.Slots.TrackSet = new TrackSet();
                    b.Slots.TrackSet.Attach(b);
                    // Envelope is filled only when the TrackSet is first created, and after the
                    // set has been attached to b. The Track itself is given no link to b in this
                    // method. If the slot was filled elsewhere, Envelope is left as that code set
                    // it.
                    b.Slots.TrackSet.Envelope = new Track();
                }
                return b.Slots.TrackSet;
            }
            if (a == StringResources.GetString(923195592))
            {
                if (b.Slots.Steps == null)
                {
                    b.Slots.Steps = new Bone();
                    // Bone is linked to b through SetSocket.
                    b.Slots.Steps.SetSocket(b);
                }
                return b.Slots.Steps;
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
                if (b.Slots.Curves == null)
                {
                    b.Slots.Curves = new StrokeStyle();
                    b.Slots.Curves.Attach(b);
                }
                return b.Slots.Curves;
            }
            if (a == StringResources.GetString(922891175))
            {
                if (b.Slots.Zeta == null)
                {
                    b.Slots.Zeta = new OverlayCanvas();
                    b.Slots.Zeta.Attach(b);
                }
                return b.Slots.Zeta;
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
                if (b.Slots.FontFile == null)
                {
                    // The slot's declared type accepts a FontFile2 here. Other branches also store
                    // a different or numbered type in their slot, so the branch decides the
                    // concrete type.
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
                if (b.Slots.Tau == null)
                {
                    b.Slots.Tau = new Trajectory();
                    b.Slots.Tau.Attach(b);
                }
                return b.Slots.Tau;
            }
            if (a == StringResources.GetString(922892367))
            {
                if (b.Slots.Theta == null)
                {
                    b.Slots.Theta = new LayoutBlock();
                    b.Slots.Theta.Attach(b);
                }
                return b.Slots.Theta;
            }
            if (a == StringResources.GetString(922891200))
            {
                if (b.Slots.Delta == null)
                {
                    b.Slots.Delta = new ParticleEmitter();
                    b.Slots.Delta.Attach(b);
                }
                return b.Slots.Delta;
            }
            if (a == StringResources.GetString(922891213))
            {
                if (b.Slots.MeasurementSet == null)
                {
                    // As with the other numbered types, MeasurementSet2 is the concrete object
                    // placed in the MeasurementSet slot.
                    b.Slots.MeasurementSet = new MeasurementSet2();
                    b.Slots.MeasurementSet.Attach(b);
                }
                return b.Slots.MeasurementSet;
            }
            if (a == StringResources.GetString(923171562))
            {
                if (b.Slots.Upsilon == null)
                {
                    b.Slots.Upsilon = new Segment3();
                    b.Slots.Upsilon.Attach(b);
                }
                return b.Slots.Upsilon;
            }
            if (a == StringResources.GetString(922886298))
            {
                if (b.Slots.Paths == null)
                {
                    b.Slots.Paths = new MeshData();
                    b.Slots.Paths.Attach(b);
                }
                return b.Slots.Paths;
            }
            if (a == StringResources.GetString(922892495))
            {
                if (b.Slots.Beta == null)
                {
                    b.Slots.Beta = new GlyphInfo();
                    b.Slots.Beta.Attach(b);
                }
                return b.Slots.Beta;
            }
            if (a == StringResources.GetString(922892484))
            {
                if (b.Slots.Rho == null)
                {
                    b.Slots.Rho = new OffsetData();
                    b.Slots.Rho.Attach(b);
                }
                return b.Slots.Rho;
            }
            if (a == StringResources.GetString(922893932))
            {
                if (b.Slots.Marks == null)
                {
                    b.Slots.Marks = new ScoreRecord();
                    b.Slots.Marks.Attach(b);
                }
                return b.Slots.Marks;
            }
            if (a == StringResources.GetString(923171466))
            {
                if (b.Slots.Holds == null)
                {
                    b.Slots.Holds = new MotionData();
                    b.Slots.Holds.Attach(b);
                }
                return b.Slots.Holds;
            }
            if (a == StringResources.GetString(922892354))
            {
                if (b.Slots.Iota == null)
                {
                    b.Slots.Iota = new CameraRig();
                    b.Slots.Iota.Attach(b);
                }
                return b.Slots.Iota;
            }
            if (a == StringResources.GetString(922934082))
            {
                if (b.Slots.Command == null)
                {
                    // Command2 is the concrete type created for the Command slot and attached to b
                    // like most others.
                    b.Slots.Command = new Command2();
                    b.Slots.Command.Attach(b);
                }
                return b.Slots.Command;
            }
            if (a == StringResources.GetString(922892457))
            {
                if (b.Slots.Omicron == null)
                {
                    b.Slots.Omicron = new Keyframe();
                    // Here the child Frame is assigned before Attach, which is the reverse of the
                    // TrackSet branch. Attach therefore already sees a non-null Frame.
                    b.Slots.Omicron.Frame = new Frame2();
                    b.Slots.Omicron.Attach(b);
                }
                return b.Slots.Omicron;
            }
            if (a == StringResources.GetString(922892439))
            {
                if (b.Slots.Pi == null)
                {
                    // CharPair is created and cached, but no call links it to b. The returned
                    // object holds no reference to the channel from this method.
                    b.Slots.Pi = new CharPair();
                }
                return b.Slots.Pi;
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
                if (b.Slots.Routes == null)
                {
                    b.Slots.Routes = new ItemLink();
                    b.Slots.Routes.Attach(b);
                }
                return b.Slots.Routes;
            }
            if (a == StringResources.GetString(922891117))
            {
                if (b.Slots.Mu == null)
                {
                    b.Slots.Mu = new Link();
                    // Link is wired with SetOwner, like LayoutNode and ColorPalette.
                    b.Slots.Mu.SetOwner(b);
                }
                return b.Slots.Mu;
            }
            if (a == StringResources.GetString(922892316))
            {
                if (b.Slots.Sample == null)
                {
                    b.Slots.Sample = new QuadPoints();
                    // Only the nested MaterialDesc is attached to b; the QuadPoints container gets
                    // no wiring call. This container-plus-attached-MaterialDesc shape repeats for
                    // SectionRecord2, Segment5, TransformBlock, OriginBlock, FontCollectionEntry,
                    // AttributeBlock and Segment4.
                    b.Slots.Sample.Origin = new MaterialDesc();
                    b.Slots.Sample.Origin.Attach(b);
                }
                return b.Slots.Sample;
            }
            if (a == StringResources.GetString(922892293))
            {
                if (b.Slots.SectionRecord == null)
                {
                    b.Slots.SectionRecord = new SectionRecord2();
                    // The nested MaterialDesc goes into Material, and that child is attached to b
                    // rather than the SectionRecord2 itself.
                    b.Slots.SectionRecord.Material = new MaterialDesc();
                    b.Slots.SectionRecord.Material.Attach(b);
                }
                return b.Slots.SectionRecord;
            }
            if (a == StringResources.GetString(922892222))
            {
                if (b.Slots.Chi == null)
                {
                    b.Slots.Chi = new Segment5();
                    // The MaterialDesc is placed in Extent and attached to b; the Segment5 holder
                    // gets no wiring call of its own.
                    b.Slots.Chi.Extent = new MaterialDesc();
                    b.Slots.Chi.Extent.Attach(b);
                }
                return b.Slots.Chi;
            }
            if (a == StringResources.GetString(922892245))
            {
                if (b.Slots.TransformBlock == null)
                {
                    b.Slots.TransformBlock = new TransformBlock();
                    // The child stored in Transform is a MaterialDesc, and only that child is
                    // attached to the channel.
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
                    // ChannelTransform receives b through WriteParent.
                    b.Slots.Transform.WriteParent(b);
                }
                return b.Slots.Transform;
            }
            if (a == StringResources.GetString(922891133))
            {
                if (b.Slots.Cursor == null)
                {
                    b.Slots.Cursor = new Cursor2();
                    // Cursor2 uses SetHandle, the same wiring call as StateBlock.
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
                    // OriginBlock follows the nested pattern, with its Origin child being the
                    // object attached to b.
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
                    // PrimaryFont holds the MaterialDesc that is wired to b; the
                    // FontCollectionEntry itself is not.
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
                    // AttributeBlock keeps its attached MaterialDesc in Material, like
                    // SectionRecord2.
                    b.Slots.AttributeBlock.Material = new MaterialDesc();
                    b.Slots.AttributeBlock.Material.Attach(b);
                }
                return b.Slots.AttributeBlock;
            }
            if (a == StringResources.GetString(922892400))
            {
                if (b.Slots.Colors == null)
                {
                    b.Slots.Colors = new ColorMap();
                    b.Slots.Colors.Attach(b);
                }
                return b.Slots.Colors;
            }
            if (a == StringResources.GetString(922892340))
            {
                if (b.Slots.Psi == null)
                {
                    b.Slots.Psi = new Segment4();
                    // The Segment4 child stored in Source is attached to b; Segment4 gets no
                    // wiring call.
                    b.Slots.Psi.Source = new MaterialDesc();
                    b.Slots.Psi.Source.Attach(b);
                }
                return b.Slots.Psi;
            }
            if (a == StringResources.GetString(922891080))
            {
                if (b.Slots.Xi == null)
                {
                    b.Slots.Xi = new ColorPalette();
                    // ColorPalette is wired with SetOwner.
                    b.Slots.Xi.SetOwner(b);
                }
                return b.Slots.Xi;
            }
            // Two different keys lead to this branch, and either one gives the same behaviour.
            if (a == StringResources.GetString(922931197) || a == StringResources.GetString(922932094))
            {
                // This branch neither reads nor writes b.Slots and never uses b. Every call builds
                // and returns a new ProfileBlock, so two calls yield two distinct objects.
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
                if (b.Slots.Filters == null)
                {
                    b.Slots.Filters = new PointTriple();
                    b.Slots.Filters.Attach(b);
                }
                return b.Slots.Filters;
            }
            if (a == StringResources.GetString(922891099))
            {
                if (b.Slots.Nu == null)
                {
                    b.Slots.Nu = new ReferenceHolder();
                    // ReferenceHolder takes the channel through SetTarget.
                    b.Slots.Nu.SetTarget(b);
                }
                return b.Slots.Nu;
            }
            if (a == StringResources.GetString(922892160))
            {
                if (b.Slots.Spans == null)
                {
                    b.Slots.Spans = new ShipmentRecord();
                    // ShipmentRecord is linked through SetLink, and it is the last key tested
                    // before the throw.
                    b.Slots.Spans.SetLink(b);
                }
                return b.Slots.Spans;
            }
        }
        // This point is reached when a is null or matches none of the keys above. The two-argument
        // ArgumentException constructor takes the message first and the parameter name second, and
        // both come from StringResources.
        throw new System.ArgumentException(StringResources.GetString(922927108), StringResources.GetString(922943462));
    }
}
