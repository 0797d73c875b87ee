/*
 * A dialog page takes license components, keeps the ones that report a trial, and gives each an
 * input box for an activation key. Its buttons validate the keys, hand the items to a
 * LicenseValidationForm, copy a key list, open a link, or cancel, and the outcome is reported
 * through RequestAction. The constructor fills items and creates the controls, PopulateView builds
 * the rows and buttons from items, and FillEmptyFields prefills empty boxes when the page is shown
 * or its layout is refreshed. Alongside the page are a reader that builds SeriesData from a binary
 * source in a fixed field order, an integer-array element that writes and parses delimited
 * parameters, a collector that pairs positions with names, and a small labeled row.
 */
#pragma warning disable 1591
sealed class ItemSelectionPage : PageBase
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly bool hideCancelButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private SkinnedPanel contentPanel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ShadowLabel instructionsLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ShadowLabel productLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd itemsPanel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ImageLabel titleLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ImageLabel ownerLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ActionButton linkButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ShadowLabel headerLabel;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ActionButton copyButton;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private LicenseComponent[] items;
	/// <summary>
	/// InitializeComponent has to run before DockPadding is set, because contentPanel is created
	/// inside it.
	/// </summary>
	public ItemSelectionPage(bool hideCancelButton, params LicenseComponent[] components) : base((LicenseComponent)null)
	{
		this.hideCancelButton = hideCancelButton;
		InitializeComponent();
		this.contentPanel.DockPadding.All = 15;
		System.Collections.ArrayList selected = new System.Collections.ArrayList();
		// The foreach casts each component to ILicenseInfo, so a component that does not implement
		// it throws InvalidCastException here.
		foreach (ILicenseInfo info in components)
		{
			if (info.IsTrial())
			{
				selected.Add(info);
			}
		}
		// ToArray with an element type returns a LicenseComponent[], so the cast succeeds and
		// gives an empty array when no item is a trial.
		items = selected.ToArray(typeof(LicenseComponent)) as LicenseComponent[];
	}
	/// <summary>
	/// Layout is suspended on yxl, yxm, contentPanel and the page while controls are placed, and
	/// resumed at the end. The copy button writes one formatted line per ImageLabel in itemsPanel
	/// whose Tag is an ILicenseInfo (the per-item key labels), combining ownerLabel.Text with that
	/// label's text, then shows a message.
	/// </summary>
	private void InitializeComponent()
	{
		contentPanel = new SkinnedPanel();
		titleLabel = new ImageLabel();
		ownerLabel = new ImageLabel();
		itemsPanel = new dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd();
		instructionsLabel = new ShadowLabel();
		headerLabel = new ShadowLabel();
		productLabel = new ShadowLabel();
		copyButton = new ActionButton();
		linkButton = new ActionButton();
		this.yxl.SuspendLayout();
		this.yxm.SuspendLayout();
		contentPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// yxl
		// 
		this.yxl.Controls.Add(copyButton);
		this.yxl.Controls.Add(linkButton);
		this.yxl.Location = new System.Drawing.Point(0, 0);
		this.yxl.Size = new System.Drawing.Size(170, 421);
		this.yxl.TabIndex = 0;
		this.yxl.Controls.SetChildIndex(linkButton, 0);
		this.yxl.Controls.SetChildIndex(copyButton, 0);
		// 
		// yxm
		// 
		this.yxm.Controls.Add(productLabel);
		this.yxm.Controls.Add(instructionsLabel);
		this.yxm.Controls.Add(headerLabel);
		this.yxm.Controls.Add(contentPanel);
		this.yxm.Location = new System.Drawing.Point(170, 0);
		this.yxm.Size = new System.Drawing.Size(514, 421);
		// 
		// contentPanel
		// 
		contentPanel.BackColor = System.Drawing.Color.Transparent;
		contentPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		contentPanel.Controls.Add(titleLabel);
		contentPanel.Controls.Add(ownerLabel);
		contentPanel.Controls.Add(itemsPanel);
		contentPanel.Location = new System.Drawing.Point(13, 176);
		contentPanel.Name = StringTable.plg(-908926550);
		contentPanel.PaintParentBackground = true;
		contentPanel.Size = new System.Drawing.Size(488, 226);
		contentPanel.TabIndex = 1;
		// 
		// titleLabel
		// 
		titleLabel.Location = new System.Drawing.Point(13, 13);
		titleLabel.Name = StringTable.plg(-908936581);
		titleLabel.Size = new System.Drawing.Size(300, 20);
		titleLabel.TabIndex = 3;
		titleLabel.Text = StringTable.plg(-908936612);
		titleLabel.Alignment = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Left;
		// 
		// ownerLabel
		// 
		ownerLabel.Location = new System.Drawing.Point(28, 34);
		ownerLabel.Name = StringTable.plg(-908936629);
		ownerLabel.Size = new System.Drawing.Size(445, 33);
		ownerLabel.TabIndex = 2;
		ownerLabel.Aliases = new string[] { StringTable.plg(-908936304), StringTable.plg(-908936202) };
		// 
		// itemsPanel
		// 
		itemsPanel.AutoScroll = true;
		itemsPanel.BackColor = System.Drawing.Color.Transparent;
		itemsPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		itemsPanel.Location = new System.Drawing.Point(15, 74);
		itemsPanel.Name = StringTable.plg(-908926575);
		itemsPanel.Size = new System.Drawing.Size(458, 136);
		itemsPanel.TabIndex = 0;
		// 
		// instructionsLabel
		// 
		instructionsLabel.Location = new System.Drawing.Point(16, 111);
		instructionsLabel.Name = StringTable.plg(-908926465);
		instructionsLabel.Size = new System.Drawing.Size(482, 58);
		instructionsLabel.TabIndex = 15;
		instructionsLabel.Alignment = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Center;
		// 
		// headerLabel
		// 
		headerLabel.Location = new System.Drawing.Point(14, 16);
		headerLabel.Name = StringTable.plg(-908926490);
		headerLabel.Size = new System.Drawing.Size(482, 34);
		headerLabel.TabIndex = 14;
		headerLabel.Aliases = new string[] { StringTable.plg(-908942190), StringTable.plg(-908942081) };
		// 
		// productLabel
		// 
		productLabel.Location = new System.Drawing.Point(16, 50);
		productLabel.Name = StringTable.plg(-908926516);
		productLabel.Size = new System.Drawing.Size(482, 61);
		productLabel.TabIndex = 15;
		productLabel.Alignment = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Center;
		// 
		// copyButton
		// 
		copyButton.Location = new System.Drawing.Point(20, 179);
		copyButton.Name = StringTable.plg(-908936459);
		copyButton.IsPrimary = false;
		copyButton.Size = new System.Drawing.Size(130, 25);
		copyButton.TabIndex = 3;
		copyButton.Text = StringTable.plg(-908936484);
		copyButton.UseVisualStyleBackColor = true;
		copyButton.Click += (sender, args) => {
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (object control in itemsPanel.Controls)
			{
				ImageLabel label = control as ImageLabel;
				if (label != null && label.Tag is ILicenseInfo)
				{
					builder.AppendLine(TextFormatter.FormatTemplate(StringTable.plg(-908925299), FeatureBase.mxm, new string[] { ownerLabel.Text, label.Text }));
				}
			}

			ClipboardHelper.vzy(System.Windows.Forms.DataFormats.Text, builder.ToString());
			ShowMessage(StringTable.plg(-908936709), StringTable.plg(-908936734), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
		};
		// 
		// linkButton
		// 
		linkButton.Location = new System.Drawing.Point(20, 148);
		linkButton.Name = StringTable.plg(-908926919);
		linkButton.IsPrimary = false;
		linkButton.Size = new System.Drawing.Size(130, 25);
		linkButton.TabIndex = 4;
		linkButton.UseVisualStyleBackColor = true;
		linkButton.Click += OnLinkClick;
		// 
		// ItemSelectionPage
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		SetIsBusy(true);
		this.Name = StringTable.plg(-908926935);
		this.yxl.ResumeLayout(false);
		this.yxm.ResumeLayout(false);
		contentPanel.ResumeLayout(false);
		this.ResumeLayout(false);
	}
	/// <summary>
	/// Returns the internal array itself, so a caller that changes its elements changes what
	/// PopulateView and SubmitItems see.
	/// </summary>
	public LicenseComponent[] GetItems()
	{
		return items;
	}
	protected override void OpenDetails()
	{
		// linkButton.Tag holds the link string set by PopulateView; when no item produced one, the
		// button is hidden, so this is reached only with a link.
		ClipboardHelper.vzx(linkButton.Tag as string, true);
	}
	protected void SubmitItems()
	{
		// Only Success and Failure from the next form are passed on to RequestAction; any other
		// result leaves the page open.
		NavigateNext(new LicenseValidationForm(items), (result)=>{switch (result) {case ResultCode.Success:RequestAction(ResultCode.Success);break;case ResultCode.Failure:RequestAction(ResultCode.Failure);break;}});
	}
	/// <summary>
	/// Checks every box of this type in itemsPanel and succeeds only if at least one key was typed
	/// and every typed key passes CheckActivation.
	/// </summary>
	protected void ValidateAnswers()
	{
		dje_z88G37AQUMT77W56YQ9M8JENG2HULNSH4HS_ejd box;
		string message;
		bool allValid=true;
		bool anyEntered=false;
		foreach (object control in itemsPanel.Controls)
		{
			box = control as dje_z88G37AQUMT77W56YQ9M8JENG2HULNSH4HS_ejd;
			if (box != null)
			{
				try
				{
					ILicenseInfo info = box.Tag as ILicenseInfo;
					// A box counts as untouched when it is empty or still holds the item's default
					// text, so it is skipped and affects neither flag.
					if (box.Text.Length == 0 || box.Text == info.__nd45f736fabbba7db4fae70d3().alsq().alpk())
					{
						continue;
					}

					anyEntered = true;
					if (!info.CheckActivation(Context.zhq(), box.Text))
					{
						allValid = false;
					}
				}
				catch
				{
					// Any exception, including one from a box whose Tag is not an ILicenseInfo,
					// marks the whole set as invalid.
					allValid = false;
				}
			}
		}

		if (allValid & anyEntered)
		{
			RequestAction(ResultCode.Success);
		}
		else
		{
			// If keys were typed but one failed, the message gets extra detail when ohc() is
			// present; if nothing was typed, a different message asks for input.
			if (anyEntered)
			{
				message = ResourceFormatter.vmg(StringTable.plg(-908926954));
				if (GetContext().zhq().ohc() != null)
				{
					message = message + StringTable.plg(-908926859) + GetContext().zhq().ohc().amdz();
				}
			}
			else
			{
				message = StringTable.plg(-908926879);
			}

			ShowMessage(message, StringTable.plg(-908926912), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
		}
	}

	/// <summary>
	/// Loops over items once to gather flags that choose the texts, buttons and layout, then adds
	/// one labeled input row per item to itemsPanel.
	/// </summary>
	protected internal override void PopulateView()
	{
		int top;
		System.Windows.Forms.Button button;
		ILicenseInfo entry;
		ILicenseInfo info;
		ImageLabel keyLabel;
		bool allActivated=true;
		bool anyRevisions=false;
		ImageLabel newLabel;
		bool anyActivated=false;
		string link=null;
		ImageLabel fromLabel;
		bool showProduct=false;
		// Flags across items: showProduct if any item passes ojr, allActivated unless an item
		// fails the __n530b check, anyRevisions if any item has revisions, anyActivated if any
		// item IsActivated, and link taken from the first item with a non-null GetValue().
		foreach (LicenseComponent component in items)
		{
			info = (ILicenseInfo)component;
			if (info.IsTrial())
			{
				if (GetContext().zhq().ojr(info))
				{
					showProduct = true;
				}

				if (!info.__n530b4dece885e2753a6eed7c())
				{
					allActivated = false;
				}

				if (info.GetRevision().Count > 0 && info.IsTrial())
				{
					anyRevisions = true;
				}

				if (info.IsActivated())
				{
					anyActivated = true;
				}

				if (link == null && info.GetValue() != null)
				{
					link = SupportUtilities.BuildResourceUri(info.GetValue(), Context.zhq()).ToString();
				}
			}
		}

		productLabel.Visible = showProduct;
		// With the product label hidden, the instructions move up into its place and contentPanel
		// moves up while keeping its bottom edge. Example: instructions go from 111 to 50, so
		// their bottom is 108 and the panel top becomes 118; the bottom was 176+226=402, so the
		// height grows by 58 to 284.
		if (!productLabel.Visible)
		{
			instructionsLabel.Top = productLabel.Top;
			int bottom = contentPanel.Bottom;
			contentPanel.Top = instructionsLabel.Bottom + 10;
			contentPanel.Height += bottom - contentPanel.Bottom;
		}

		// allActivated picks one of two sets of header and product texts, and within each set the
		// instructions text depends on whether revisions exist and whether any item is activated.
		if (allActivated)
		{
			headerLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908926813));
			productLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908926842), Context.zhq().ogz().xnb());
			if (anyRevisions & anyActivated)
			{
				instructionsLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908926741));
			}
			else if (anyRevisions)
			{
				instructionsLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908926769));
			}
			else
			{
				instructionsLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908925147));
			}
		}
		else
		{
			headerLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908925183));
			productLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908925074), Context.zhq().ogz().xnb());
			if (anyRevisions & anyActivated)
			{
				instructionsLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908925104));
			}
			else if (anyRevisions)
			{
				instructionsLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908924999));
			}
			else
			{
				instructionsLabel.Text = ResourceFormatter.vmg(StringTable.plg(-908925036));
			}
		}

		// Only the first item is read for the owner text; it falls back to a resource string when
		// the constructor kept no trial items or alsr() is null.
		ownerLabel.Text = items.Length == 0 || items[0].__nd45f736fabbba7db4fae70d3().alsr() == null ? ResourceFormatter.vmg(StringTable.plg(-908924939)) : items[0].__nd45f736fabbba7db4fae70d3().alsr();
		// The link button text also depends on allActivated; without a link the button is hidden.
		if (link != null)
		{
			linkButton.Tag = link;
			linkButton.Text = allActivated ? ResourceFormatter.vmg(StringTable.plg(-908924968)) : ResourceFormatter.vmg(StringTable.plg(-908924952));
		}
		else
		{
			linkButton.Visible = false;
		}

		{
			if (anyActivated)
			{
				// The validate button is created only when some item is activated, and it becomes
				// the form's accept button.
				button = CreateButton(allActivated ? StringTable.plg(-908925393) : StringTable.plg(-908925378));
				button.Click += OnValidateClick;
				Context.AcceptButton = button;
			}

			if (anyRevisions)
			{
				button = CreateButton(allActivated ? StringTable.plg(-908925434) : StringTable.plg(-908925409), 30);
				button.Click += OnSubmitClick;
			}

			// The cancel button reports Incomplete and becomes the form's cancel button.
			if (!hideCancelButton)
			{
				button = CreateButton(StringTable.plg(-908925332));
				button.Image = ImageResources.GetImage01();
				button.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
				button.Click += OnCancelClick;
				Context.CancelButton = button;
			}

			// Each row places a key label against the right edge, a label 8 px to its left, and a
			// name label at x 0, then a full-width input box below. Example with 20 px labels and
			// boxes at scale 1: top grows by 20+3 and then by (20+16)*1, so 59 per row and 118
			// after two rows.
			top = 0;
			foreach (LicenseComponent component in items)
			{
				entry = (ILicenseInfo)component;
				if (entry.IsTrial())
				{
					newLabel = new ImageLabel();
					newLabel.Aliases = new string[] { StringTable.plg(-908936304), StringTable.plg(-908936202), StringTable.plg(-908942081) };
					newLabel.AutoSize = true;
					newLabel.Font = GetContext().zhv();
					newLabel.Text = Context.zhq().ojq(entry);
					newLabel.Tag = entry;
					keyLabel = newLabel;
					itemsPanel.Controls.Add(keyLabel);
					// The key label is added first so that its AutoSize width is known before it
					// is right-aligned to itemsPanel's width.
					keyLabel.Location = new System.Drawing.Point(itemsPanel.Width - keyLabel.Width, top);
					keyLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
					fromLabel = new ImageLabel()
					{
						Text = ResourceFormatter.vmg(StringTable.plg(-908925347)),
						AutoSize = true,
						Alignment = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Left
					};
					itemsPanel.Controls.Add(fromLabel);
					// The second label is likewise placed after it is added, using its own
					// measured width.
					fromLabel.Location = new System.Drawing.Point(keyLabel.Left - fromLabel.Width - 8, top + 3);
					keyLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
					ImageLabel nameLabel = new ImageLabel()
					{
						Text = string.Format(StringTable.plg(-908925368), allActivated ? ResourceFormatter.vmg(StringTable.plg(-908925279)) : ResourceFormatter.vmg(StringTable.plg(-908925260)), ((LicenseComponent)entry).Title() ?? ((LicenseComponent)entry).GetName2(), entry.GetProductCode(Context.zhq())),
						Alignment = dje_z3JWTDAS5KKAG9ZSGFV4PD7TVSU9Q_ejd.Left,
						Location = new System.Drawing.Point(0, top + 3),
						AutoSize = true
					};
					itemsPanel.Controls.Add(nameLabel);
					top += keyLabel.Height + 3;
					dje_z2G7SS42WJ3GT4X9XWV2UTR3NERRMTH4QFZ_ejd keyBox = new dje_z2G7SS42WJ3GT4X9XWV2UTR3NERRMTH4QFZ_ejd();
					keyBox.Font = GetContext().zhv();
					// The box takes the item's key and the item as its Tag; ValidateAnswers and
					// FillEmptyFields read that Tag back as ILicenseInfo.
					keyBox.amto = entry.GetKey();
					keyBox.amtr = true;
					keyBox.Tag = entry;
					keyBox.BackColor = System.Drawing.Color.Transparent;
					keyBox.Mask(entry.__nd45f736fabbba7db4fae70d3().alsq().alpz());
					keyBox.SetBounds(0, top, itemsPanel.Width, keyBox.Height);
					keyBox.BackColor = System.Drawing.SystemColors.Window;
					keyBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
					itemsPanel.Controls.Add(keyBox);
					top += (int)((keyBox.Height + 16) * ScalingHolder.scalingSize.Height);
				}
			}

			// Shrinks the panels when the rows fit with room to spare. Example: top 118 and panel
			// height 226 give 206 < 226, so itemsPanel becomes 102 high at y 70*scale and
			// contentPanel becomes 190; otherwise itemsPanel keeps its fixed height and scrolls.
			if (top + 88 < contentPanel.Height)
			{
				itemsPanel.SetBounds(15, (int)(70f * ScalingHolder.scalingSize.Height), itemsPanel.Width, top - 16);
				contentPanel.Height = top + 72;
			}

			// Selects the second control in contentPanel's collection to set the initial
			// selection.
			if (contentPanel.Controls.Count > 1)
			{
				contentPanel.Controls[1].Select();
			}
		}
	}
	private void OnValidateClick(object sender, System.EventArgs e)
	{
		ValidateAnswers();
	}

	private void OnLinkClick(object sender, System.EventArgs e)
	{
		OpenDetails();
	}

	private void OnSubmitClick(object sender, System.EventArgs e)
	{
		SubmitItems();
	}

	private void OnCancelClick(object sender, System.EventArgs e)
	{
		RequestAction(ResultCode.Incomplete);
	}

	protected internal override void ApplyHeaderFont()
	{
		base.ApplyHeaderFont();
		headerLabel.Font = GetContext().zhx();
	}
	/// <summary>
	/// On show, empty boxes are filled first and then focus goes to the first box of this type; on
	/// hide only the base runs.
	/// </summary>
	protected internal override void OnShownChanged(bool shown)
	{
		base.OnShownChanged(shown);
		if (!shown)
		{
			return;
		}

		FillEmptyFields();
		foreach (object control in itemsPanel.Controls)
		{
			dje_z88G37AQUMT77W56YQ9M8JENG2HULNSH4HS_ejd box = control as dje_z88G37AQUMT77W56YQ9M8JENG2HULNSH4HS_ejd;
			if (box != null)
			{
				box.Focus();
				return;
			}
		}
	}
	/// <summary>
	/// The null check covers calls made before InitializeComponent has created itemsPanel.
	/// </summary>
	private void FillEmptyFields()
	{
		if (itemsPanel == null)
		{
			return;
		}

		foreach (object control in itemsPanel.Controls)
		{
			dje_z88G37AQUMT77W56YQ9M8JENG2HULNSH4HS_ejd box = control as dje_z88G37AQUMT77W56YQ9M8JENG2HULNSH4HS_ejd;
			if (box != null && box.Text.Length <= 0)
			{
				ILicenseInfo info = box.Tag as ILicenseInfo;
				try
				{
					// Only empty boxes are filled from okb; an ArgumentOutOfRangeException leaves
					// the box empty.
					box.Text = GetContext().zhq().okb(info);
				}
				catch (System.ArgumentOutOfRangeException)
				{
				}
			}
		}
	}

	protected internal override void OnLayoutRefresh()
	{
		base.OnLayoutRefresh();
		FillEmptyFields();
	}
}
/// <summary>
/// Wraps either a VertexData or a VertexSubset along with an index list; the three getters read
/// from vertexData when it is set and from vertexSubset otherwise.
/// </summary>
sealed class SeriesData
{
	private System.Collections.Generic.IList<int> indices;
	private VertexData vertexData;
	private VertexSubset vertexSubset;
	public SeriesData(int id, int first, int second, int third, SeriesKind kind, System.Collections.Generic.IList<int> indices, VertexData vertexData, VertexSubset vertexSubset)
	{
		this.indices = indices;
		this.vertexData = vertexData;
		this.vertexSubset = vertexSubset;
	}
	public System.Collections.Generic.IList<int> GetIndices()
	{
		return indices;
	}
	public System.Collections.Generic.IList<double> GetXValues()
	{
		if (vertexData != null)
		{
			return vertexData.GetPreciseNormals();
		}

		return vertexSubset.GetPositions();
	}
	public System.Collections.Generic.IList<double> GetYValues()
	{
		if (vertexData != null)
		{
			return vertexData.GetPrecisePositions();
		}

		return vertexSubset.GetNormals();
	}
	public System.Collections.Generic.IList<float> GetWeights()
	{
		if (vertexData != null)
		{
			return vertexData.GetNormals();
		}

		return vertexSubset.GetTexCoords();
	}
	/// <summary>
	/// The fields are read in order from a single reader: id, three values each limited to 0–3,
	/// then the kind, packed indices and vertex content, so this order must match the source
	/// format.
	/// </summary>
	public static SeriesData FromSource(DataSource source)
	{
		BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
		int first, second, third;
		SeriesKind kind;
		VertexData data;
		VertexSubset subset;
		int id = reader.wxm();
		first = reader.wxq();
		// A value outside 0–3 throws ArgumentException with the value appended, before anything
		// else is read.
		if (first < 0 || first > 3)
		{
			throw new System.ArgumentException(StringTable.plg(-908865988) + first.ToString());
		}

		second = reader.wxq();
		if (second < 0 || second > 3)
		{
			throw new System.ArgumentException(StringTable.plg(-908866023) + second.ToString());
		}

		third = reader.wxq();
		if (third < 0 || third > 3)
		{
			throw new System.ArgumentException(StringTable.plg(-908865942) + third.ToString());
		}

		kind = SeriesKind.vzf(source);
		System.Collections.Generic.IList<int> indices = ArrayReader.yqx(source, ReadMode.Packed);
		data = null;
		subset = null;
		// A kind value of 0 selects VertexData, and any other value selects VertexSubset; only one
		// of the two is non-null. Both receive the values in the order second, third, first.
		if (kind.__n98940659d59ee3895ea03300() == 0)
		{
			data = VertexData.ReadFrom(source, second, third, first);
		}
		else
		{
			subset = VertexSubset.Create(source, second, third, first);
		}

		return new SeriesData(id, first, second, third, kind, indices, data, subset);
	}
}
/// <summary>
/// Holds a width and an integer list, serialized as delimited fields after the base fields.
/// </summary>
sealed class IntArrayNode : ElementBase2
{
	public int width;
	public int[] values;
	private int reserved;
	public IntArrayNode(int width, int[] values, bool flag, string text, System.Drawing.Color color) : base(StringTable.plg(-908933875), flag, text, color)
	{
		this.width = width;
		this.values = values;
		EntityType = 143;
		EntityLabel = StringTable.plg(-908592888);
	}
	public IntArrayNode(int first, int second, int third, int fourth, bool firstFlag, bool secondFlag, int last) : base(first, second, third, fourth, firstFlag, secondFlag, last)
	{
	}
	/// <summary>
	/// Writes 0, the width, the count and then each value; the last value takes ';' and the others
	/// ','. Example: width 5 with {7, 9} writes 0, 5, 2, 7 with ',' and 9 with ';'. With an empty
	/// array nothing follows the count.
	/// </summary>
	public override void WriteParameters(System.Collections.Generic.Dictionary<string, int> table)
	{
		base.WriteParameters(table);
		WriteValue(0, ',');
		WriteValue(width, ',');
		int count = values.Length;
		WriteValue(count, ',');
		for (int i = 0; i < count; i++)
		{
			if (i == count - 1)
			{
				WriteValue(values[i], ';');
			}
			else
			{
				WriteValue(values[i], ',');
			}
		}
	}
	/// <summary>
	/// Reads from parts[1] onward: reserved, width, count, then count values starting at parts[4].
	/// Fewer parts than 4 plus the count throws IndexOutOfRangeException. Link is called on the
	/// width and on each value.
	/// </summary>
	public override void ReadParameters(string text, System.Collections.Generic.List<ElementBase2> elements)
	{
		string[] parts = ElementBase2.SplitFields(text);
		reserved = SerialHelper.ParseLeadingInt(parts[1]);
		width = SerialHelper.ParseLeadingInt(parts[2]);
		Link(width, elements);
		values = new int[SerialHelper.ParseLeadingInt(parts[3])];
		if (values.Length != 0)
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = SerialHelper.ParseLeadingInt(parts[4 + i]);
				Link(values[i], elements);
			}
		}
	}
}
sealed class PairCollector : IEntityTransformer
{
	private readonly IPersistentStore store;
	public PairCollector(IPersistentStore persistentStore)
	{
		store = persistentStore;
	}
	/// <summary>
	/// Each ArgumentNode sets the running position, and each PdfName after it takes that position,
	/// which then increments. Example: [10, A, B, 20, C] gives (10,A), (11,B), (20,C). Names before
	/// any number start at -1, and any other element throws DecodeException.
	/// </summary>
	private static System.Collections.Generic.IReadOnlyList<System.ValueTuple<int, string>> CollectPairs(ExpressionList list)
	{
		System.Collections.Generic.List<System.ValueTuple<int, string>> pairs = new System.Collections.Generic.List<System.ValueTuple<int, string>>();
		if (list.Count() == 0)
		{
			return pairs;
		}

		int position = -1;
		foreach (Expression2 element in list.GetItem())
		{
			ArgumentNode argument = element as ArgumentNode;
			if (argument != null)
			{
				position = argument.GetInt();
			}
			else
			{
				PdfName name = element as PdfName;
				// Casting to object forces a reference null check, bypassing any overloaded
				// operator on PdfName.
				if ((object)name != null)
				{
					pairs.Add(new System.ValueTuple<int, string>(position, name.GetItem()));
					position++;
				}
				else
				{
					throw new DecodeException(string.Format(StringTable.plg(-909077601), list));
				}
			}
		}

		return pairs;
	}
	private static bool TryResolve(Descriptor descriptor, PdfName name, out NameTableBase result)
	{
		result = null;
		if (descriptor != null && (descriptor.lgb() & FlagBits.NotPrintable) == FlagBits.NotPrintable)
		{
			result = Factory.aajv();
		}

		// The return value and the final result both come from NameTableBase.TryCreate.
		if (!NameTableBase.TryCreate(name, out result))
		{
			return false;
		}

		return true;
	}
}
sealed class SettingRow : CachedNode
{
	public string label;
	/// <summary>
	/// The base gets the node's index and name with an empty string, and label takes the node's
	/// first string argument.
	/// </summary>
	internal SettingRow(CallNode node, System.Collections.Hashtable table) : base(node.index, node.name, string.Empty, table)
	{
		label = node.GetStringArg(0);
	}
}
