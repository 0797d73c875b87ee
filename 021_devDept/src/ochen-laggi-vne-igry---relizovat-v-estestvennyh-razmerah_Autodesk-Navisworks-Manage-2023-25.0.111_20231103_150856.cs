using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

    internal sealed class CountdownPanel : ThemedUserControl
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Windows.Forms.Timer countdownTimer;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int secondsRemaining;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Windows.Forms.Button closeButton;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.ComponentModel.IContainer components;

        public CountdownPanel(LicenseSettings settings) :
                base(settings)
        {

            this.InitializeComponent();
            return;
        }

        protected override void Dispose(bool disposing)
        {

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            return;
        }

        private void InitializeComponent()
        {

            this.SuspendLayout();
            this.Name = "fbbd14a1-5b05-49ab-bedf-d162049ae779";
            this.DockPadding.All = 0;
            this.ResumeLayout(false);
            return;
        }

        /// <summary>
        /// Shows the edition image if one can be loaded. Otherwise it shows a centred translated
        /// message that includes the edition.
        /// </summary>
        protected internal override void OnLoadRequested(LicenseValidator2 validator)
        {
            base.OnLoadRequested(validator);
            LicenseSettings settings = (LicenseSettings)this.GetModel();
            System.Drawing.Image image = CompatibilityHelper.LoadImage(settings.GetEdition(), validator);
            if (image != null)
            {
                IconBox iconBox = new IconBox();
                // The image box fills the panel at its size when this runs. It is not docked, so
                // it does not follow later resizes.
                iconBox.SetBounds(0, 0, this.Width, this.Height);
                iconBox.Image = image;
                iconBox.BackColor = System.Drawing.Color.Transparent;
                iconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.Controls.Add(iconBox);
            }
            else
            {
                DropShadowLabel label = new DropShadowLabel();
                label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                label.Text = Translator.Translate("8c630cc1-e7e4-45f3-b679-771a46fd71d6", new object[] { settings.GetEdition() });
                label.Dock = System.Windows.Forms.DockStyle.Fill;
                label.BackColor = System.Drawing.Color.Transparent;
                this.Controls.Add(label);
            }

            return;
        }

        /// <summary>
        /// Sets up the close button. The countdown runs only when the quantity is positive; with
        /// zero or a negative quantity, the button works at once and the header stays as it is.
        /// </summary>
        protected internal override void OnNotSupported()
        {
            this.closeButton = this.CreateButton("e57c3df5-7340-4cae-8c83-d5c274117acb");
            this.closeButton.Click += new System.EventHandler(
                    delegate(object sender, System.EventArgs e)
                    {
                        this.SetAction(ResultCode.Success);
                    });
            // Enter and Escape both map to the same button, so neither key can get around the
            // countdown while the button is disabled.
            this.Session.AcceptButton = this.closeButton;
            this.Session.CancelButton = this.closeButton;
            LicenseSettings settings = (LicenseSettings)this.GetModel();
            if (settings.GetQuantity() > 0)
            {
                // The timer is created once and reused. Creating it again on a repeat call would
                // attach a second Tick handler and make the countdown go twice as fast.
                if (this.countdownTimer == null)
                {
                    this.countdownTimer = new System.Windows.Forms.Timer();
                    this.countdownTimer.Tick += new System.EventHandler(this.OnCountdownTick);
                }

                this.countdownTimer.Interval = 1000;
                this.secondsRemaining = settings.GetQuantity();
                this.countdownTimer.Start();
                // The button stays disabled and the header stays hidden until OnCountdownTick
                // reaches zero.
                this.closeButton.Enabled = false;
                this.SetHeaderShown(false);
            }

            return;
        }

        /// <summary>
        /// The count drops before the check, so a quantity of N shows N-1 on the first tick. The
        /// button becomes usable after N ticks, which is about N seconds at the 1000 ms interval.
        /// </summary>
        private void OnCountdownTick(object sender, System.EventArgs e)
        {

            this.secondsRemaining = this.secondsRemaining - 1;
            if (this.secondsRemaining > 0)
            {
                // In the format string, {1} is the seconds left and {0} is the translated caption.
                // For example, 3 seconds gives "(3) " followed by the caption.
                this.closeButton.Text = string.Format("({1}) {0}", Translator.Translate("640aa0f9-3c73-4fc7-8fff-66663dc71a2d", new object[0]),
                        this.secondsRemaining);
            }
            else
            {
                // The timer stops once it reaches zero, so this branch runs only once per
                // countdown.
                this.countdownTimer.Stop();
                this.closeButton.Enabled = true;
                this.closeButton.Text = Translator.Translate("640aa0f9-3c73-4fc7-8fff-66663dc71a2d", new object[0]);
                this.SetHeaderShown(true);
            }

            return;
        }
    }

    [Serializable]
    internal sealed class ProductActivationRule : LicenseItem
    {
        private static readonly List<string> labels;

        [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string statusText;

        static ProductActivationRule()
        {

            labels = new List<string>
            {
                "Allow a 2-week trial",
                "Entitlement not found",
                "License expired"
            };
            return;
            
        }

        public ProductActivationRule()
        {
            return;
        }

        public override string GetDisplayName()
        {
            return Translator.Translate("4cb3d0bf-a196-45eb-9c3d-4e0a0c5eecbd", new object[0]);
        }

        public override string GetDescription()
        {
            return "284e19bb-b686-429f-ab19-7228de2c908c";
        }

        public override string GetStatusText()
        {
            // Before the first Validate call, the status falls back to the trial text.
            return this.statusText ?? "Allow a 2-week trial";
        }

        public override IList<string> GetLabels()
        {
            return ProductActivationRule.labels;
        }

        /// <summary>
        /// Returns null when the status is None or Error. Otherwise it returns true when the status
        /// is later than GracePeriod in the enum's order.
        /// </summary>
        protected bool? EvaluateStatus(LicenseValidator2 validator)
        {
            SharedVersionInfo status = EnvironmentProvider.hex();
            if (status == SharedVersionInfo.None || status == SharedVersionInfo.Error)
            {
                return null;
            }

            return status > SharedVersionInfo.GracePeriod;
        }

        public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 validator)
        {
            // Null gives the trial text, true gives "License expired", and false gives
            // "Entitlement not found". All three texts must stay in the labels list.
            bool? expired = this.EvaluateStatus(validator);
            if (!expired.HasValue)
            {
                this.statusText = "Allow a 2-week trial";
            }
            else
            {
                this.statusText = expired.Value ? "License expired" : "Entitlement not found";
            }

            return base.Validate(validator);
        }

        protected override bool WriteContent(XmlWriter writer, SerializationContext context)
        {
            // Content is written only while signing. Any other context writes nothing but still
            // reports success.
            if (context == SerializationContext.Signing)
            {
                this.vsi(DocumentItem.wfx);
            }

            return true;
        }

        protected override bool ReadContent(XmlReader reader)
        {
            return this.vrz(reader);
        }

        public sealed class NoOpState
        {
            public NoOpState()
            {
                return;
            }
        }
    }

    internal sealed class PlaneAngleEntity : EntityBase
    {
        private int originRef;

        private int axisRef;

        private int directionRef;

        private double size;

        private double angle;

        private devDept.Geometry.Plane plane;

        public PlaneAngleEntity(devDept.Geometry.Plane plane, double size, double angle, string layer)
                : base(StringResolver.Lookup(966157161), false, layer, System.Drawing.Color.Black)
        {
            this.plane = plane;
            this.size = size;
            // The angle is given in radians and stored in degrees, which is the unit it is written
            // in. ParseFields converts it back to radians, so the stored unit depends on which
            // path filled the object.
            this.angle = devDept.Geometry.Utility.RadToDeg(angle);
            this.fdd = 194;
            this.fde = "67c2b152-c5c7-4ec7-80ea-b074d1917d5a";
            this.fdj = 1;
            return;
        }

        public PlaneAngleEntity(int id, int kind)
                : base(id, 0, 0, 0, true, false, kind)
        {
            return;
        }

        public override void __n0cafad94c324dcc8ae5fb022(ref int nextId, string layer)
        {

            PointLabel origin = new PointLabel(this.plane.Origin, layer);
            // Each reference is captured before fel advances nextId, so it holds the id given to
            // that child.
            this.originRef = nextId;
            origin.fel(ref nextId);
            this.fdh.Add(origin);
            VectorEntity axis = new VectorEntity(this.plane.AxisZ, layer);
            this.axisRef = nextId;
            axis.fel(ref nextId);
            this.fdh.Add(axis);
            VectorEntity direction = new VectorEntity(this.plane.AxisX, layer);
            this.directionRef = nextId;
            direction.fel(ref nextId);
            this.fdh.Add(direction);
            return;
            
        }

        public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lookup)
        {

            base.__naa05eddb6fd2209db336fa15(lookup);
            // Fields are written in the order origin, axis, size, angle, direction, and the last
            // one ends with ';'. ParseFields reads fields 1 to 5 in the same order.
            this.fer(this.originRef, ',');
            this.fer(this.axisRef, ',');
            this.fet(this.size, ',');
            this.fet(this.angle, ',');
            this.fer(this.directionRef, ';');
            return;
        }

        public override void ParseFields(string line, List<EntityBase> entities)
        {

            string[] fields = EntityBase.few(line);
            this.originRef = StringUtility.ParseCount(fields[1]);
            this.fdv(this.originRef, entities);
            this.axisRef = StringUtility.ParseCount(fields[2]);
            this.size = devDept.Geometry.Utility.DoubleParse(fields[3]);
            this.angle = devDept.Geometry.Utility.DegToRad(devDept.Geometry.Utility.DoubleParse(fields[4]));
            // The direction field is read only when fdj is 1. The building constructor sets fdj to
            // 1.
            if (this.fdj == 1)
            {
                this.directionRef = StringUtility.ParseCount(fields[5]);
            }

            return;
        }

        public void GetParameters(List<EntityBase> entities, out devDept.Geometry.Point3D origin, out devDept.Geometry.Vector3D axis,
                out devDept.Geometry.Vector3D direction, out double size, out double angle)
        {
            // An id maps to list index id / 2. For example, reference 10 reads entities[5].
            origin = ((PointLabel)entities[this.originRef / 2]).GetPosition();
            axis = ((VectorEntity)entities[this.axisRef / 2]).Vector;
            direction = ((VectorEntity)entities[this.directionRef / 2]).Vector;
            size = this.size;
            angle = this.angle;
            return;
        }
    }

    internal sealed class MultiSegmentEntity : EntityBase
    {
        public asi[] Segments;

        private EntityBase[] parts;

        public MultiSegmentEntity(asi[] segments, EntityBase[] parts, string layer)
                : base(StringResolver.Lookup(966157161), false, layer, System.Drawing.Color.Black)
        {
            this.Segments = segments;
            this.parts = parts;
            this.fdd = 504;
            this.fde = "238e3c3a-4c0a-4b7b-a7d7-fe07e25c86f1";
            return;
        }

        public MultiSegmentEntity(int id, int kind)
                : base(id, 0, 0, 0, false, true, kind)
        {
            return;
        }

        /// <summary>
        /// Sets mnj and mnl of every segment to the same value.
        /// </summary>
        public void SetSegmentValue(int value)
        {

            for (int index = 0; index < this.Segments.Length; index++)
            {
                this.Segments[index].mnj = value;
                this.Segments[index].mnl = value;
            }

            return;
        }

        public override void __n0cafad94c324dcc8ae5fb022(ref int nextId, string layer)
        {

            for (int index = 0; index < this.parts.Length; index++)
            {
                EntityBase part = this.parts[index];
                part.__n0cafad94c324dcc8ae5fb022(ref nextId, layer);
                // Each segment's mni is set after the part's own children are numbered and before
                // the part itself gets its id, so it equals the id the part is given.
                this.Segments[index].mni = nextId;
                part.fel(ref nextId);
                part.fdt("fbabbfb3-e3d1-4920-8d2d-e3340949fd20");
                this.fdh.Add(part);
            }

            return;
        }

        /// <summary>
        /// Writes the count and then five fields per segment, ending the last with ';'. At least
        /// one segment is required.
        /// </summary>
        public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lookup)
        {

            base.__naa05eddb6fd2209db336fa15(lookup);
            int count = this.Segments.Length;
            this.fer(count, ',');
            for (int index = 0; index < count - 1; index++)
            {
                asi segment = this.Segments[index];
                this.fer(segment.mni, ',');
                this.fer(segment.mnj, ',');
                this.fer(segment.mnk, ',');
                this.fer(segment.mnl, ',');
                this.fer(segment.mnm, ',');
            }

            asi last = this.Segments[count - 1];
            this.fer(last.mni, ',');
            this.fer(last.mnj, ',');
            this.fer(last.mnk, ',');
            this.fer(last.mnl, ',');
            this.fer(last.mnm, ';');
            return;
            
        }

        public override void ParseFields(string line, List<EntityBase> entities)
        {

            string[] fields = EntityBase.few(line);
            int count = StringUtility.ParseCount(fields[1]);
            this.Segments = new asi[count];

            for (int index = 0; index < count; index++)
            {
                // Segment i starts at field 2 + i*5. For example, a count of 2 uses fields 2 to
                // 11.
                this.Segments[index].mni = StringUtility.ParseCount(fields[2 + index * 5]);
                this.fdv(this.Segments[index].mni, entities);
                this.Segments[index].mnj = StringUtility.ParseCount(fields[index * 5 + 3]);
                this.Segments[index].mnk = StringUtility.ParseCount(fields[index * 5 + 4]);
                this.Segments[index].mnl = StringUtility.ParseCount(fields[index * 5 + 5]);
                this.Segments[index].mnm = StringUtility.ParseCount(fields[index * 5 + 6]);
            }

            return;
        }
    }

    internal sealed class CurveBoundaryEntity : EntityBase
    {
        public int PatternIndex;

        private int firstHeader;

        private int secondHeader;

        private EntityBase[] endEntities;

        private EntityBase[] startEntities;

        private int[] innerIndices;

        private int[] lengths;

        private int[] pointIndices;

        public CurveBoundaryEntity(int patternIndex, EntityBase[] endEntities, EntityBase[] startEntities, string layer)
                : base("fbabbfb3-e3d1-4920-8d2d-e3340949fd20", false, layer, System.Drawing.Color.Black)
        {
            this.PatternIndex = patternIndex;
            this.endEntities = endEntities;
            this.startEntities = startEntities;
            this.fdd = 141;
            this.fde = "a41060db-eee6-4d09-8295-ea09a0c8b1bd";
            return;
        }

        public CurveBoundaryEntity(int id, int first, int second, int third, bool firstOption, bool secondOption, int kind)
                : base(id, first, second, third, firstOption, secondOption, kind)
        {
            return;
        }

        public int[] GetInnerIndices()
        {
            return this.innerIndices;
        }

        public int[] GetPointIndices()
        {
            return this.pointIndices;
        }

        public int[] GetLengths()
        {
            return this.lengths;
        }

        public override void __n0cafad94c324dcc8ae5fb022(ref int nextId, string layer)
        {

            base.__n0cafad94c324dcc8ae5fb022(ref nextId, layer);
            // Start and end entities are added in turn, so fdh holds pairs (start, end). The write
            // step reads them back at indices 2i and 2i+1. The two arrays must have the same
            // length.
            for (int index = 0; index < this.startEntities.Length; index++)
            {
                EntityBase start = this.startEntities[index];
                start.fel(ref nextId);
                this.fdh.Add(start);
                EntityBase end = this.endEntities[index];
                end.fel(ref nextId);
                this.fdh.Add(end);
            }

            return;

        }

        public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> lookup)
        {

            base.__naa05eddb6fd2209db336fa15(lookup);
            int count = this.endEntities.Length;
            // Each entry is written as the start id, 1, 1, and the end id. The last entry ends
            // with ';'.
            this.fer(1, ',');
            this.fer(2, ',');
            this.fer(this.PatternIndex, ',');
            this.fer(count, ',');

            for (int index = 0; index < count; index++)
            {
                EntityBase start = this.fdh[index * 2];
                this.fer(start.fdx(), ',');
                this.fer(1, ',');
                this.fer(1, ',');
                EntityBase end = this.fdh[index * 2 + 1];
                if (index == count - 1)
                {
                    this.fer(end.fdx(), ';');
                }
                else
                {
                    this.fer(end.fdx(), ',');
                }
            }

            return;
        }

        public override void ParseFields(string line, List<EntityBase> entities)
        {

            string[] fields = EntityBase.few(line);
            this.firstHeader = StringUtility.ParseCount(fields[1]);
            this.secondHeader = StringUtility.ParseCount(fields[2]);
            this.PatternIndex = StringUtility.ParseCount(fields[3]);
            this.fdv(this.PatternIndex, entities);
            int count = StringUtility.ParseCount(fields[4]);
            this.pointIndices = new int[count];
            this.lengths = new int[count];
            List<int> inner = new List<int>();

            // After four header fields, each entry is a point, a length, an inner count, and that
            // many references. For example, "p,l,2,a,b" moves the position on by 5.
            int position = 5;
            for (int index = 0; index < count; index++)
            {
                this.pointIndices[index] = StringUtility.ParseCount(fields[position]);
                this.fdv(this.pointIndices[index], entities);
                this.lengths[index] = StringUtility.ParseCount(fields[position + 1]);
                int innerCount = StringUtility.ParseCount(fields[position + 2]);
                position = position + 3;
                for (int innerIndex = 0; innerIndex < innerCount; innerIndex++)
                {
                    int reference = StringUtility.ParseCount(fields[position + innerIndex]);
                    inner.Add(reference);
                    this.fdv(reference, entities);
                    position = position + 1;
                }

                this.fdv(this.pointIndices[index], entities);
            }

            this.innerIndices = inner.ToArray();
            return;
            
        }
    }

    internal sealed class TableEntry : Element2
    {
        private List<List<int>> pointIds;

        private string formText;

        private bool firstFlag;

        private bool secondFlag;

        private bool thirdFlag;

        private List<int> spareIndicesA;

        private List<int> spareIndicesB;

        private List<List<ControlPoint>> groups;

        private int indexX = -1;

        private int indexY = -1;

        internal TableEntry()
        {
            return;
        }

        internal TableEntry(int id, string name, string text, Hashtable table)
                : base(id, name, text, table)
        {
            this.ResolveState();
            return;
        }

        public TableEntry(int indexX, int indexY, List<List<ControlPoint>> groups)
        {
            this.SetIndexX(indexX);
            this.SetIndexY(indexY);
            this.SetGroups(groups);
            return;
        }

        internal int GetIndexX()
        {
            return this.indexX;
        }

        internal void SetIndexX(int value)
        {
            this.indexX = value;
            return;
        }

        internal int GetIndexY()
        {
            return this.indexY;
        }

        internal void SetIndexY(int value)
        {
            this.indexY = value;
            return;
        }

        internal List<List<ControlPoint>> GetGroups()
        {
            return this.groups;
        }

        internal void SetGroups(List<List<ControlPoint>> value)
        {
            this.groups = value;
            return;
        }

        /// <summary>
        /// Moves through three stages. Unparsed reads the text into ids, Parsed resolves the ids to
        /// points, and Resolved only marks the entry as ready. A Parsed entry with no groups stays
        /// in Parsed.
        /// </summary>
        internal override void ResolveState()
        {

            this.lpw = false;
            switch (this.lpr)
            {
                case ParseState.Unparsed:
                {
                    string remaining = this.lpv;
                    string token = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    int parsed;
                    if (int.TryParse(token, out parsed))
                    {
                        this.indexX = parsed;
                    }

                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    if (int.TryParse(token, out parsed))
                    {
                        this.indexY = parsed;
                    }

                    int listStart = remaining.IndexOf("(");
                    // The list ends at "))", or at ");" if "))" is absent. Removing listEnd + 3
                    // characters also drops the closing characters and the comma that follows.
                    int listEnd = remaining.IndexOf("))");
                    if (listEnd < 0)
                    {
                        listEnd = remaining.IndexOf(");");
                    }

                    this.pointIds = new List<List<int>>();
                    string groupsText = remaining.Substring(listStart + 1, listEnd - listStart);
                    string item = string.Empty;
                    while (groupsText.Length > 0)
                    {
                        int open = groupsText.IndexOf("(");
                        int close = groupsText.IndexOf(")");
                        List<int> group = new List<int>();
                        string groupText = groupsText.Substring(open + 1, close - open - 1);
                        while (groupText.Length > 0)
                        {
                            int id;
                            int parsedId;
                            
                            ValueTextHelper.SplitTopLevelComma(ref groupText, ref item);
                            item = item.Trim();
                            // Removes the first character of each trimmed item before parsing. A
                            // value that cannot be parsed is stored as -1.
                            item = item.Remove(0, 1);
                            if (int.TryParse(item, out parsedId))
                            {
                                id = parsedId;
                            }
                            else
                            {
                                id = -1;
                            }

                            group.Add(id);
                        }

                        this.pointIds.Add(group);
                        int groupEnd = groupsText.IndexOf(")");
                        // Drops the group just read, through its ')', before the next one is
                        // searched for.
                        groupsText = groupsText.Remove(0, groupEnd + 1);
                    }

                    remaining = remaining.Remove(0, listEnd + 3);
                    
                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    this.formText = token;
                    
                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    // Only the exact token "T" sets a flag. Any other token clears it.
                    if (token == "T")
                    {
                        this.firstFlag = true;
                    }
                    else
                    {
                        this.firstFlag = false;
                    }

                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    if (token == "T")
                    {
                        this.secondFlag = true;
                    }
                    else
                    {
                        this.secondFlag = false;
                    }

                    ValueTextHelper.SplitTopLevelComma(ref remaining, ref token);
                    if (token == "T")
                    {
                        this.thirdFlag = true;
                    }
                    else
                    {
                        this.thirdFlag = false;
                    }

                    this.lpw = false;
                    this.lpr = ParseState.Parsed;
                    break;
                }

                case ParseState.Parsed:
                {
                    this.groups = new List<List<ControlPoint>>();
                    int groupIndex = 0;
                    while (groupIndex < this.pointIds.Count)
                    {
                        List<int> ids = this.pointIds[groupIndex];
                        List<ControlPoint> points = new List<ControlPoint>();
                        int pointIndex = 0;
                        while (pointIndex < ids.Count)
                        {
                            int id = ids[pointIndex];
                            ControlPoint point = this.lqf(id, this.lpx) as ControlPoint;
                            points.Add(point);
                            pointIndex++;
                        }

                        this.groups.Add(points);
                        groupIndex++;
                    }

                    if (this.groups.Count > 0)
                    {
                        this.lpw = true;
                        this.lpr = ParseState.Resolved;
                    }

                    break;
                }

                case ParseState.Resolved:
                {
                    this.lpw = true;
                    break;
                }
            }

            return;
        }

        /// <summary>
        /// Every group is written with as many points as the first group, so the groups must be
        /// non-empty and all the same length.
        /// </summary>
        internal int WriteRecord()
        {

            string indices = Convert.ToString(this.indexX) + "," + Convert.ToString(this.indexY) + ",";
            string pointsText = string.Empty;
            List<List<int>> idGroups = new List<List<int>>();
            int groupCount = this.groups.Count;
            int pointCount = this.groups[0].Count;
            int groupIndex = 0;
            while (groupIndex < groupCount)
            {
                List<int> ids = new List<int>();
                int pointIndex = 0;
                while (pointIndex < pointCount)
                {
                    int id = ControlPoint.jou(this.groups[groupIndex][pointIndex].jos());
                    ids.Add(id);
                    pointIndex++;
                }

                idGroups.Add(ids);
                groupIndex++;
            }

            string nestedText = string.Empty;
            
            ValueTextHelper.AppendNestedIntList(idGroups, ref nestedText);
            pointsText = pointsText + nestedText;
            string tail = "(,,,)," + "(,,,)," + "(,,,);";
            string first = "(";
            string second = string.Empty;
            second = "(";
            string third = string.Empty;
            third = "(";
            string fourth = string.Empty;
            fourth = "(";
            string record = string.Empty;
            int recordId = ModelExporter.BeginRecord("\'\' IFCCARTESIANPOINT", ref record);
            record = record + indices;
            record = record + pointsText;
            record = record + tail;
            record = record + first;
            record = record + second;
            record = record + third;
            record = record + fourth;
            record = record + ValueTextHelper.DefaultText;
            ModelExporter.GetOutput().WriteLine(record);
            return recordId;
            
        }
    }

    [Serializable]
    internal sealed class LicenseRestrictions : LicenseItem
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TypedItemCollection included;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TypedItemCollection excluded;

        public LicenseRestrictions()
        {

            this.included = new TypedItemCollection();
            this.included.wsp(new ChangeHandler(this.OnIncludedChanged));
            this.excluded = new TypedItemCollection();
            this.excluded.wsp(new ChangeHandler(this.OnExcludedChanged));
            return;
            
        }

        private void OnExcludedChanged(object sender, CollectionChangeEventArgs e)
        {
            this.vrb(sender, "didEntitlementIds", e);
            return;
        }

        private void OnIncludedChanged(object sender, CollectionChangeEventArgs e)
        {
            this.vrb(sender, "obtainedEntitlementIds", e);
            return;
        }

        public override string Title()
        {
            return Translator.Translate("6d95fac6-f380-4256-9143-6dcea3dda8e3", new object[0]);
        }

        public override string Identifier()
        {
            return "3d7963bf-25f1-4040-8a88-ccb26cee09d3";
        }

        public TypedItemCollection GetIncluded()
        {
            return this.included;
        }

        public TypedItemCollection GetExcluded()
        {
            return this.excluded;
        }

        public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator2 validator)
        {

            // GetStatus uses the same check, so the status and validation results agree.
            if (!this.IsAllowed(validator))
            {
                return validator.ReportError("478b010b-8c8d-4b51-8e34-22a19f399018", this, new object[0]);
            }

            return base.Validate(validator);
        }

        /// <summary>
        /// Exclusions are checked first and take priority over inclusions. An empty include list
        /// allows every system that is not excluded.
        /// </summary>
        protected bool IsAllowed(LicenseValidator2 validator)
        {

            OperatingSystemInfo current = OperatingSystemInfo.GetCurrent();

            foreach (OperatingSystemInfo system in this.excluded)
            {
                if (current.IsCompatibleWith(system))
                {
                    return false;
                }
            }

            if (this.included.Count == 0)
            {
                return true;
            }

            foreach (OperatingSystemInfo system in this.included)
            {
                if (current.IsCompatibleWith(system))
                {
                    return true;
                }
            }

            return false;
        }

        public override ValidationStatus GetStatus(LicenseValidator2 validator)
        {
            if (!this.IsAllowed(validator))
            {
                return ValidationStatus.Failure;
            }

            return base.GetStatus(validator);
        }

        protected override bool ReadXml(XmlReader reader)
        {

            // Both lists are cleared first, so reading replaces the contents and does not merge
            // them.
            this.excluded.Clear();
            this.included.Clear();
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }

            reader.Read();
            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    string name = reader.Name;
                    // The element names are read into the same collections that WriteXml writes
                    // them from: didEntitlementIds holds the included systems and
                    // obtainedEntitlementIds holds the excluded ones.
                    if (name == "didEntitlementIds")
                    {
                        if (!LicenseRestrictions.ReadSystems(this.included, reader))
                        {
                            return false;
                        }

                        continue;
                    }

                    if (name == "obtainedEntitlementIds")
                    {
                        if (!LicenseRestrictions.ReadSystems(this.excluded, reader))
                        {
                            return false;
                        }

                        continue;
                    }

                    if (name == "libraryIdentifier")
                    {
                        if (!this.vry(reader))
                        {
                            return false;
                        }

                        continue;
                    }

                    // Unknown child elements are skipped, so newer content still loads.
                    reader.Skip();
                }
                else
                {
                    // The first non-start node is taken to be this element's end tag. It is
                    // consumed and reading stops.
                    reader.Read();
                    break;
                }
            }

            return true;
        }

        private static bool ReadSystems(TypedItemCollection target, XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }

            reader.Read();
            while (!reader.EOF)
            {
                if (reader.IsStartElement())
                {
                    if (reader.Name == "entitlementId")
                    {
                        OperatingSystemInfo system = new OperatingSystemInfo();
                        if (!system.ReadXml(reader))
                        {
                            return false;
                        }

                        target.AddItem(system);
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Read();
                    break;
                }
            }

            return true;
        }

        protected override bool WriteXml(XmlWriter writer, SerializationContext context)
        {

            // An empty list writes no element. Reading that back gives an empty list again, and an
            // empty include list means every system is allowed.
            if (this.included.Count > 0)
            {
                writer.WriteStartElement("didEntitlementIds");

                foreach (OperatingSystemInfo system in this.included)
                {
                    if (!system.WriteXml(writer))
                    {
                        return false;
                    }
                }

                writer.WriteEndElement();
            }

            if (this.excluded.Count > 0)
            {
                writer.WriteStartElement("obtainedEntitlementIds");

                foreach (OperatingSystemInfo system in this.excluded)
                {
                    if (!system.WriteXml(writer))
                    {
                        return false;
                    }
                }

                writer.WriteEndElement();
            }

            return true;
        }

        protected internal override void Refresh()
        {

            base.Refresh();
            // Both collections are locked after the refresh so they cannot be changed afterwards.
            this.included.Lock();
            this.excluded.Lock();
            return;
        }
    }

    internal sealed class HuffmanEncoder
    {
        public HuffmanEncoder()
        {
            return;
        }

        /// <summary>
        /// Builds one tree per table in the reader's context, assigns codes to each, and then
        /// decodes the bit stream with the trees in table order.
        /// </summary>
        public static IList<int> ComputeCodeLengths(BitStreamReader reader)
        {

            int tableCount = reader.GetContext().__n52962dbe18ffa8ed696b4ed4();

            List<BinaryNode> trees = new List<BinaryNode>();
            List<RecordSet> codeSets = new List<RecordSet>();
            BinaryNode tree;
            for (int index = 0; index < tableCount; index++)
            {
                tree = HuffmanEncoder.BuildTree(reader.GetContext().__n3f6ad16d5cce261a5946c14f(index));
                codeSets.Add(new RecordSet());
                HuffmanEncoder.AssignCodes(tree, codeSets[index]);
                // Inserting at the current index keeps trees[i] paired with table i.
                trees.Insert(index, tree);
            }

            return HuffmanEncoder.DecodeSymbols(reader, trees);
        }

        /// <summary>
        /// Builds the tree by repeatedly merging the two nodes the queue dequeues first. The new
        /// parent's weight is the sum of its children's weights. A list with one symbol returns
        /// that leaf as the root.
        /// </summary>
        private static BinaryNode BuildTree(List<agq> symbols)
        {

            BinaryNode node = null;
            PriorityQueue queue = new PriorityQueue();

            foreach (agq symbol in symbols)
            {
                node = new BinaryNode();
                node.__necd20015b650988a06c3e5c2().__nd64ef2f56a314ddb2af6abae(symbol.__nc00e999354b104a36f590a37());
                node.SetWeight(symbol.__n2a432a5f5fbd321e1d79f6f9());
                node.SetDepth(symbol.__n1b4d1feec0d2cde8fbb11dba());
                node.SetLeft(null);
                node.SetRight(null);
                queue.__neab3334a0d2a7253bd371bed(node);
            }

            BinaryNode left = null;
            BinaryNode right = null;
            while (queue.Count() > 1)
            {
                left = queue.Dequeue();
                right = queue.Dequeue();
                node = new BinaryNode();
                // Internal nodes get a fixed marker in place of a symbol value, because only
                // leaves carry real values.
                node.__necd20015b650988a06c3e5c2().__nd64ef2f56a314ddb2af6abae(-559038737);
                node.SetLeft(left);
                node.SetRight(right);
                node.SetWeight(left.GetWeight() + right.GetWeight());
                queue.__neab3334a0d2a7253bd371bed(node);
            }

            return queue.Dequeue();
        }

        /// <summary>
        /// Walks the tree depth-first. The timestamp holds the code bits built so far and the
        /// version holds the code length. Each step into a child shifts in one bit and adds one to
        /// the length, and returning undoes both, so the values are correct again for the sibling.
        /// </summary>
        private static void AssignCodes(BinaryNode node, RecordSet codes)
        {

            if (node.GetLeft() != null)
            {
                // The code is masked to 16 bits, so code lengths above 16 lose their high bits.
                codes.SetTimestamp(codes.GetTimestamp() << 1 & 65535);
                // A left branch adds a 1 bit. For example, left then right from the root gives
                // binary 10 with length 2.
                codes.SetTimestamp((codes.GetTimestamp() | 1) & 65535);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() + 1);
                HuffmanEncoder.AssignCodes(node.GetLeft(), codes);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() - 1);
                codes.SetTimestamp((long)((ulong)codes.GetTimestamp() >> 1));
            }

            if (node.GetRight() != null)
            {
                // A right branch adds a 0 bit. Only the shift is needed because the shifted-in bit
                // is already zero.
                codes.SetTimestamp(codes.GetTimestamp() << 1 & 65535);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() + 1);
                HuffmanEncoder.AssignCodes(node.GetRight(), codes);
                codes.__n4d1b983d96168d5d8bdde434(codes.GetVersion() - 1);
                codes.SetTimestamp((long)((ulong)codes.GetTimestamp() >> 1));
            }

            // A node with a right child is treated as internal. BuildTree always sets both
            // children or neither, so only leaves get past this point.
            if (node.GetRight() != null)
            {
                return;
            }

            node.__necd20015b650988a06c3e5c2().SetStamp(codes.GetTimestamp());
            node.__necd20015b650988a06c3e5c2().SetLimit(codes.GetVersion());
            // Inserting at index 0 stores the leaves in reverse of their visit order, so the last
            // leaf reached comes first.
            codes.GetItems().Insert(0,
                new TimedCounter(node.__necd20015b650988a06c3e5c2().GetCount(),
                        node.__necd20015b650988a06c3e5c2().GetStamp(),
                        node.__necd20015b650988a06c3e5c2().GetLimit()));
            return;
        }

        /// <summary>
        /// Decodes one symbol per leaf reached. Every tree reads from the same bit reader, and each
        /// tree's loop runs until the reader's position reaches the end value, so the trees consume
        /// one continuous stream in list order.
        /// </summary>
        private static List<int> DecodeSymbols(BitStreamReader reader, List<BinaryNode> trees)
        {

            List<int> symbols = new List<int>();
            int mappingIndex = 0;
            BitReader bits = reader.GetReader();
            mappingIndex = 0;
            IList<int> mapping = reader.GetIndexList();

            foreach (BinaryNode root in trees)
            {
                BinaryNode node = root;

                while (bits.GetPosition() < reader.__n10cb3c4b7b72e556ecdd19d6())
                {
                    // A 1 bit goes left and a 0 bit goes right, which matches the bits AssignCodes
                    // gives each branch. If one side changes, the other must change too.
                    node = bits.ReadBits(1) == 1 ? node.GetLeft()
                            : node.GetRight();

                    if (!node.IsLeaf())
                    {
                        continue;
                    }

                    // A leaf count of -2 is a placeholder. It takes the next value from the
                    // reader's index list, in order, and does not emit the leaf's own value.
                    if (node.__necd20015b650988a06c3e5c2().GetCount() == -2)
                    {
                        if (mappingIndex < mapping.Count)
                        {
                            symbols.Add(mapping[mappingIndex++]);
                        }
                        else
                        {
                            // There are more placeholder leaves in the stream than entries in the
                            // index list, so the decoded sequence cannot be completed.
                            throw new ArgumentException(
                                "The provided ik mapping (presumably found inside the ik preservation block in the animation xml) cannot be reconciled with the inverse kinematic chains in the provided document model.");
                        }
                    }
                    else
                    {
                        symbols.Add(node.__n1b4d1feec0d2cde8fbb11dba());
                    }

                    // After each leaf, decoding restarts at the root for the next code.
                    node = root;
                }
            }

            return symbols;
        }
    }
