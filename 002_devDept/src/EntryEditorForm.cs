/*
 * Builds a licensing page that stacks registration fields and a masked license key box in a
 * scrolling panel, offers buttons that depend on the feature's lock, activation and trial state,
 * and submits what was entered. OnWorkspaceAttached sets the messages and creates the fields
 * through AddField and AddFieldFor, which place controls one under another using the running
 * m_fieldsTop offset. OnUnsupported creates the buttons, whose handlers lead to Submit,
 * ApplyFirstCheck, ApplySecondCheck or RequestAction. Submit runs ValidateInputs, CollectValues, a
 * provider lookup and TryResolveExistingRecord. It then either starts an asynchronous validation
 * that ends in OnValidationCompleted, or opens an ActivationDialog that ends in
 * OnActivationCompleted. The fields must exist before ValidateInputs or CollectValues read
 * stuff_txt, stuff_txt1 and the key box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ds = ZaltaVex.Licensing.v5;

/// <summary>
/// Represents the page used to enter a license key and the registration fields.
/// </summary>
internal sealed class EntryEditorForm : PageBase	{
	/// <summary>
	/// Vertical gap in pixels added under each field label, before the control that follows it.
	/// </summary>
	private const int FIELD_BOTTOM_MARGIN = 3;
	/// <summary>
	/// This margin and the cap below are multiplied by ScalingHolder.scalingSize.Height in AddField
	/// before they size the panel that hosts grdFields.
	/// </summary>
	private const float REGISTRATION_FORM_BOTTOM_MARGIN = 32f;
	private const float REGISTRATION_FORM_MAX_HEIGHT = 235f;

	private System.Windows.Forms.TextBox stuff_txt;
	private System.Windows.Forms.TextBox stuff_txt1;
	private LicenseKeyTextBox m_requestedProductVersionText;
	private System.Windows.Forms.Button btnSubmit;
	private ShadowLabel lblErrorMessage1;
	private SkinnedPanel lblErrorMessage2;
	private ShadowLabel lblMessage;
	private LicensingPanel grdFields;
	private ShadowLabel lblEULA;
	private System.Windows.Forms.CheckBox chkRequestToken;
	/// <summary>
	/// Holds the key format read from the options in OnWorkspaceAttached. ValidateInputs passes it
	/// to ValidateKey as the second argument.
	/// </summary>
	private string m_sLastEmail;
	/// <summary>
	/// Set by Submit when it starts an asynchronous validation, and read by OnValidationCompleted
	/// for the result.
	/// </summary>
	private ValidationWorker m_validationWorker;
	/// <summary>
	/// Y offset inside grdFields where the next field goes. AddField only ever increases it, so
	/// fields can only be appended below the earlier ones.
	/// </summary>
	private int m_fieldsTop;

	/// <summary/>
	public EntryEditorForm(LicenseFeature2 feature) : base(feature) {
		ArgumentGuard.NotNull(feature, StringTable.Get(-908921789));

		InitializeComponent();

		// Invalidates the panel, without its child controls, on every scroll so the panel is
		// repainted at the new offset.
		grdFields.Scroll += delegate (object s, ScrollEventArgs e) { grdFields.Invalidate(false); };
	}

	#region Dispose

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing) {
		base.Dispose(disposing);
	}

	#endregion

	#region InitializeComponent

	/// <summary>
	/// Lays out the fixed controls only; the registration fields are added later, in
	/// OnWorkspaceAttached. The SuspendLayout and ResumeLayout pairs keep layout from running while
	/// children are added.
	/// </summary>
	private void InitializeComponent() {
		this.lblErrorMessage1 = new ShadowLabel();
		this.lblErrorMessage2 = new SkinnedPanel();
		this.grdFields = new LicensingPanel();
		this.lblMessage = new ShadowLabel();
		this.lblEULA = new ShadowLabel();
		this.chkRequestToken = new System.Windows.Forms.CheckBox();

		base.leftBar.SuspendLayout();
		base.topBar.SuspendLayout();
		this.lblErrorMessage2.SuspendLayout();
		this.SuspendLayout();

		//
		// leftBar
		//
		base.leftBar.Controls.Add(this.lblEULA);
		base.leftBar.Location = new System.Drawing.Point(0, 0);
		base.leftBar.Size = new System.Drawing.Size(170, 421);
		base.leftBar.TabIndex = 0;
		base.leftBar.Controls.SetChildIndex(this.lblEULA, 0);

		//
		// topBar
		//
		base.topBar.Controls.Add(this.chkRequestToken);
		base.topBar.Controls.Add(this.lblMessage);
		base.topBar.Controls.Add(this.lblErrorMessage2);
		base.topBar.Controls.Add(this.lblErrorMessage1);
		base.topBar.Location = new System.Drawing.Point(170, 0);
		base.topBar.Size = new System.Drawing.Size(514, 421);
		//
		// lblErrorMessage1
		//
		this.lblErrorMessage1.Location = new Point(14, 16);
		this.lblErrorMessage1.Name = StringTable.Get(-908928831);
		this.lblErrorMessage1.Size = new Size(482, 34);
		this.lblErrorMessage1.TabIndex = 0;
		this.lblErrorMessage1.Text = StringTable.Get(-908927186);
		this.lblErrorMessage1.Aliases = new string[] {
			StringTable.Get(-908942190),
			StringTable.Get(-908942081)
		};
		
		//
		// lblErrorMessage2
		//
		this.lblErrorMessage2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.lblErrorMessage2.BackColor = Color.Transparent;
		this.lblErrorMessage2.BackgroundImageLayout = ImageLayout.None;
		this.lblErrorMessage2.Controls.Add(this.grdFields);
		this.lblErrorMessage2.Location = new Point(13, 122);
		this.lblErrorMessage2.Name = StringTable.Get(-908949794);
		this.lblErrorMessage2.PaintParentBackground = true;
		this.lblErrorMessage2.Size = new Size(488, 30);
		this.lblErrorMessage2.TabIndex = 0;
		//
		// grdFields
		//
		this.grdFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.grdFields.AutoScroll = true;
		this.grdFields.AutoScrollMargin = new Size(0, 4);
		this.grdFields.BackgroundImageLayout = ImageLayout.None;
		this.grdFields.Location = new Point(13, 13);
		this.grdFields.Name = StringTable.Get(-908927215);
		this.grdFields.Size = new Size(462, 0);
		this.grdFields.TabIndex = 2;
		//
		// lblMessage
		//
		this.lblMessage.Location = new Point(16, 50);
		this.lblMessage.Name = StringTable.Get(-908927111);
		this.lblMessage.Size = new Size(482, 64);
		this.lblMessage.TabIndex = 13;
		this.lblMessage.Text = StringTable.Get(-908927133);
		this.lblMessage.Alignment = LabelAlignment.Center;
		//
		// lblEULA
		//
		this.lblEULA.Location = new Point(20, 146);
		this.lblEULA.Name = StringTable.Get(-908927161);
		this.lblEULA.Size = new Size(130, 18);
		this.lblEULA.TabIndex = 5;
		this.lblEULA.Text = StringTable.Get(-908927064);
		this.lblEULA.LinkClicked += new EventHandler(lblEULA_LinkClicked);
		//
		// chkRequestToken
		//
		this.chkRequestToken.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.chkRequestToken.BackColor = Color.Transparent;
		this.chkRequestToken.Location = new Point(24, 158);
		this.chkRequestToken.Name = StringTable.Get(-908927088);
		this.chkRequestToken.Size = new Size(430, 17);
		this.chkRequestToken.TabIndex = 14;
		this.chkRequestToken.Text = StringTable.Get(-908926978);
		this.chkRequestToken.UseVisualStyleBackColor = false;

		//
		// EntryEditorForm
		//
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.Name = StringTable.Get(-908927005);
		
		base.leftBar.ResumeLayout(false);
		base.topBar.ResumeLayout(false);
		this.lblErrorMessage2.ResumeLayout(false);
		this.ResumeLayout(false);
	}

	#endregion

	#region InitializeForm

	/// <summary>
	/// Runs once the page has a validator. It fills the labels, shows or hides the EULA link and
	/// the trial check box, and then appends the three fixed fields followed by any
	/// descriptor-driven fields.
	/// </summary>
	protected internal override void OnWorkspaceAttached(LicenseValidator validator) {
		base.OnWorkspaceAttached(validator);

		// Expects the host to be a LicenseFeature2; the as-cast gives null for any other host, and
		// the next call then fails.
		LicenseFeature2 feature = GetHost() as LicenseFeature2;
		if (feature.GetComment() != null) {
			PageImage = SupportUtilities.LoadImage(feature.GetComment(), validator);
		}
		
		// The label's current text serves as the format template, and the validator's product name
		// is inserted into it.
		lblErrorMessage1.Text = ResourceFormatter.Format(lblErrorMessage1.Text, Context.GetValidator().GetProperties().GetName());

		// Four outcomes: a locked feature and an activation component that is present but inactive
		// share one text, an active component gets a second text, and a license with no activation
		// component gets a third.
		if (feature.IsLocked()) {
			lblMessage.Text = ResourceFormatter.Format(StringTable.Get(-908927029), Context.GetValidator().GetProperties().GetName());
		}
		else {
			ActivationComponent activation = feature.GetLicense().GetComponents().FindComponent(typeof(ActivationComponent), true) as ActivationComponent;
			if (activation != null) {
				if (activation.IsActive(Context.GetValidator())) {
					lblMessage.Text = ResourceFormatter.Format(StringTable.Get(-908927456), Context.GetValidator().GetProperties().GetName());
				}
				else {
					lblMessage.Text = ResourceFormatter.Format(StringTable.Get(-908927029), Context.GetValidator().GetProperties().GetName());
				}
			}
			else {
				lblMessage.Text = ResourceFormatter.Format(StringTable.Get(-908927133), Context.GetValidator().GetProperties().GetName());
			}
		}
		
		grdFields.AutoScroll = true;

		// The EULA link is shown only when the feature has an access key, and its URL is built
		// from that key. Otherwise the link is hidden.
		if (feature.GetAccessKey() != null) {
			lblEULA.Url = SupportUtilities.BuildResourceUri(feature.GetAccessKey(), Context.GetValidator()).ToString();
			lblEULA.Image = ImageResources.GetImage18();
		}
		else {
			lblEULA.Visible = false;
		}

		chkRequestToken.Visible = feature.IsTrial();
		
		// When the options carry overrides, the override values replace the normal values as the
		// source for prefilling the fields.
		PropertyBag jpd = Context.GetValidator().GetOptions().GetValues();
		if (Context.GetValidator().GetOptions().HasOverrides) {
			jpd = Context.GetValidator().GetOptions().GetOverrideValues();
		}
		m_sLastEmail = Context.GetValidator().GetOptions().GetKeyFormat();

		stuff_txt = new System.Windows.Forms.TextBox();
		stuff_txt.Text = jpd[StringTable.Get(-908944913)];
		AddField(stuff_txt, StringTable.Get(-908944913), StringTable.Get(-908927485), feature.GetChildren().IsRequired(StringTable.Get(-908950352)));

		stuff_txt1 = new System.Windows.Forms.TextBox();
		stuff_txt1.Text = jpd[StringTable.Get(-908927375)];
		AddField(stuff_txt1, StringTable.Get(-908927375), StringTable.Get(-908927396), feature.GetChildren().IsRequired(StringTable.Get(-908927414)));

		m_requestedProductVersionText = new LicenseKeyTextBox();
		m_requestedProductVersionText.KeyOwner = feature.GetOwner();
		m_requestedProductVersionText.Mask(feature.GetLicense().GetKeyInfo().GetMask());
		m_requestedProductVersionText.Font = GetContext().GetMonospaceFont();
		// The license's stored key value wins. The option bag entry is used only when that stored
		// value is null.
		m_requestedProductVersionText.Text = feature.GetLicense().GetKeyValue();
		if (feature.GetLicense().GetKeyValue() == null) {
			m_requestedProductVersionText.Text = jpd[StringTable.Get(-908927307)];
		}
		m_requestedProductVersionText.AutoFormat = true;
		AddField(m_requestedProductVersionText, StringTable.Get(-908923691), StringTable.Get(-908935742), feature.GetChildren().IsRequired(StringTable.Get(-908937176)));

		// Descriptor-driven fields follow the three fixed fields, in the order that GetEntries
		// returns them.
		foreach (FieldDescriptor f in feature.GetEntries()) {
			AddFieldFor(f);
		}
	}

	/// <summary>
	/// Picks the button set. A locked feature gets cancel and submit. An activation component with
	/// no entry in the validator state gets the second-check button and submit. Otherwise submit is
	/// always created, plus cancel when another license is activated, or the second-check and
	/// first-check buttons when none is. A diagnostics button is added when GetValue is non-null,
	/// and a help link is always added.
	/// </summary>
	protected internal override void OnUnsupported() {
		LicenseFeature2 feature = GetHost() as LicenseFeature2;
		Button button;

		if (feature.IsLocked()) {
			button = CreateButton(StringTable.Get(-908935233), 30);
			button.Click += new EventHandler(btnCancel_Click);
			Context.CancelButton = button;
			btnSubmit = CreateButton(StringTable.Get(-908927328));
			btnSubmit.Click += new EventHandler(btnSubmit_Click);
			Context.AcceptButton = btnSubmit;
		}
		else if (feature.GetLicense().HasActivationComponent() && Context.GetValidator().GetState()[StringTable.Get(-908927342)] == null) {
			button = CreateButton(StringTable.Get(-908927237), 30);
			button.Click += new EventHandler(btnSecondCheck_Click);
			Context.CancelButton = button;
			btnSubmit = CreateButton(StringTable.Get(-908927328));
			btnSubmit.Click += new EventHandler(btnSubmit_Click);
			Context.AcceptButton = btnSubmit;
		}
		else {
			// Scans the other licenses in the same license file. Encrypted ones, and the feature's
			// own license (compared by reference), do not count.
			bool hasOtherActivated = false;
			foreach (ProductLicense license in feature.GetLicense().GetLicenseFile().GetLicenses()) {
				if (!license.GetIsEncrypted() && license.GetIsActivated() && !object.ReferenceEquals(license, feature.GetLicense())) {
					hasOtherActivated = true;
				}
			}

			if (hasOtherActivated) {
				button = CreateButton(StringTable.Get(-908935233), 30);
				button.Click += new EventHandler(btnCancel_Click);
				Context.CancelButton = button;
			}

			// Without a cancel button, submit is the first button created, so it receives the 30
			// argument instead of 0.
			btnSubmit = CreateButton(StringTable.Get(-908927328), hasOtherActivated ? 0 : 30);
			btnSubmit.Click += new EventHandler(btnSubmit_Click);
			Context.AcceptButton = btnSubmit;

			if (!hasOtherActivated) {
				button = CreateButton(StringTable.Get(-908927256));
				button.Click += new EventHandler(btnSecondCheck_Click);
				// In this branch the second-check button becomes the form's CancelButton.
				Context.CancelButton = button;
				button = CreateButton(StringTable.Get(-908927273));
				button.Click += new EventHandler(btnFirstCheck_Click);
			}
		}

		if (feature.GetValue() != null) {
			button = CreateButton(StringTable.Get(-908924952));
			button.Click += new EventHandler(btnDiagnostics_Click);
		}

		AddHelpLink();
	}
	
	protected internal override void ApplyTheme() {
		base.ApplyTheme();
		lblErrorMessage1.Font = GetContext().GetTitleFont();
	}
	#endregion

	#region Actions

	/// <summary>
	/// Navigates by page name and passes no result callback.
	/// </summary>
	protected void OnResetRequested() {
		Navigate(StringTable.Get(-908928791), null);
	}

	/// <summary>
	/// On success the page reports Incomplete to its host. On failure nothing happens and the page
	/// stays open.
	/// </summary>
	protected void ApplyFirstCheck() {
		if (((LicenseFeature2)GetHost()).TryConsume(Context.GetValidator())) {
			RequestAction(ResultCode.Incomplete);
		}
	}

	protected void ApplySecondCheck() {
		if (((LicenseFeature2)GetHost()).TryExtendTrial(Context.GetValidator())) {
			RequestAction(ResultCode.Incomplete);
		}
	}

	/// <summary>
	/// Steps in order: input checks, value collection, provider lookup by key text, existing-record
	/// resolution, then submission. Each of the first four can stop the submit. The lookup shows an
	/// error when no provider matches the key.
	/// </summary>
	protected void Submit() {
		if (!ValidateInputs()) {
			return;
		}

		PropertyBag inputFieldVals = CollectValues();
		LicenseFeature2 feature = GetHost() as LicenseFeature2;

		if (feature.FindProvider(GetContext().GetValidator(), m_requestedProductVersionText.Text) == null) {
			ShowMessage(StringTable.Get(-908927683), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}

		if (TryResolveExistingRecord(inputFieldVals)) {
			return;
		}

		// With an empty revision list the key is validated asynchronously. btnSubmit stays
		// disabled, with a wait cursor, until OnValidationCompleted re-enables it or the page
		// moves on.
		if (((LicenseFeature2)GetHost()).GetRevision().Count == 0) {
			m_validationWorker = feature.BeginValidate(Context.GetValidator(), true, inputFieldVals, new EventHandler(OnValidationCompleted));
			btnSubmit.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			return;
		}

		NavigateNext(new ActivationDialog(feature, inputFieldVals), new ResultCallback(OnActivationCompleted));
	}

	/// <summary>
	/// Success, Failure and Retry are passed straight to the host. Incomplete shows an error and
	/// keeps the page open. In every case the submit button is restored.
	/// </summary>
	private void OnActivationCompleted(ResultCode result) {
		switch (result) {
			case ResultCode.Success:
			case ResultCode.Failure:
			case ResultCode.Retry:
				RequestAction(result);
				break;
			case ResultCode.Incomplete:
				ShowMessage(StringTable.Get(-908927683), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				break;
		}
		// Invoke runs RestoreSubmit on the thread that owns the form.
		this.Invoke(new MethodInvoker(RestoreSubmit));
	}

	/// <summary>
	/// Retry and Valid end the page through RequestAction. Canceled re-enables submit and shows an
	/// error. Any other result raises a status event with the validator's last error. If no handler
	/// marks that event handled, an error dialog is shown; otherwise submit is re-enabled.
	/// </summary>
	private void OnValidationCompleted(object sender, EventArgs e) {
		switch (m_validationWorker.GetResult()) {
			case ds.ValidationResult.Retry:
				RequestAction(ResultCode.Retry);
				return;
			case ds.ValidationResult.Valid:
				RequestAction(ResultCode.Success);
				return;
			case ds.ValidationResult.Canceled:
				this.Invoke(new MethodInvoker(RestoreSubmit), null);
				ShowMessage(StringTable.Get(-908927683), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			default:
				PayloadEventArgs args = new PayloadEventArgs(GetHost().GetLicense(), Context.GetValidator(), Context.GetValidator().GetLastError());
				CachingLicenseProvider.RaiseStatus(args);
				if (!args.IsHandled()) {
					// The page navigates to the error dialog here without restoring the submit
					// button.
					NavigateNext(new DialogForm((string)null, (string)null, ResourceFormatter.Format(StringTable.Get(-908928998)), new ErrorList(new LicenseError[] { Context.GetValidator().GetLastError() })), null);
					return;
				}
				this.Invoke(new MethodInvoker(RestoreSubmit));
				return;
		}
	}

	private void RestoreSubmit() {
		this.btnSubmit.Enabled = true;
		this.Cursor = Cursors.Default;
	}
	#endregion

	#region UI_Validation
	
	/// <summary>
	/// Writes into the bag returned by the options: the trimmed text of the three fixed fields and
	/// of every tagged control in grdFields. Check boxes store Checked.ToString(), custom controls
	/// write their own entries through Activate, and untagged controls are skipped.
	/// </summary>
	protected PropertyBag CollectValues() {
		PropertyBag fieldValues = Context.GetValidator().GetOptions().GetValues();

		fieldValues[StringTable.Get(-908944913)] = PrepTextForSubmission(stuff_txt.Text);

		fieldValues[StringTable.Get(-908927375)] = PrepTextForSubmission(stuff_txt1.Text);

		fieldValues[StringTable.Get(-908923691)] = PrepTextForSubmission(m_requestedProductVersionText.Text);

		foreach (Control ctrl in grdFields.Controls) {
			FieldDescriptor c = ctrl.Tag as FieldDescriptor;
			if (c != null) {
				switch (c.GetKind()) {
					case EntryKind.TextControl:
					case EntryKind.MultilineTextControl:
					case EntryKind.PasswordTextControl:
						fieldValues[c.GetName()] = PrepTextForSubmission(((System.Windows.Forms.TextBox)ctrl).Text);
						break;

					case EntryKind.CheckBoxControl:
						fieldValues[c.GetName()] = ((System.Windows.Forms.CheckBox)ctrl).Checked.ToString();
						break;

					case EntryKind.CustomControl:
						((ILicenseStore)ctrl).Activate(c.GetName(), fieldValues);
						break;
				}
			}
		}

		// The extra entry is added only when the feature is a trial and the check box is ticked.
		if ((GetHost() as LicenseFeature2).IsTrial() && chkRequestToken.Checked) {
			fieldValues[StringTable.Get(-908947508)] = StringTable.Get(-908947495);
		}

		return fieldValues;
	}

	/// <summary>
	/// Normalizes text: "  ab  " becomes "ab", while "   " and null both become null, so blank
	/// input is sent as null.
	/// </summary>
	private string PrepTextForSubmission(string text) {
		if (text == null)
			return null;
		text = text.Trim();
		if (text.Length == 0)
			return null;
		return text;
	}

	/// <summary>
	/// When the license found by key text has ProductLicense2 components, this makes sure the bag
	/// has a key. It uses the bag's value, or else the first non-empty FindValidKey result. If no
	/// key is found, it navigates away and returns true so Submit stops. Otherwise it writes the
	/// key and returns false so Submit continues.
	/// </summary>
	protected bool TryResolveExistingRecord(PropertyBag fieldValues) {
		string key;
		ProductLicense license = ((LicenseFeature2)GetHost()).FindProvider(Context.GetValidator(), m_requestedProductVersionText.Text);
		if (license != null) {
			LicenseComponent[] components = license.GetComponents().FindComponents(typeof(ProductLicense2), true);
			if (components != null && components.Length != 0) {
				key = fieldValues[StringTable.Get(-908928925)];
				if (key == null) {
					foreach (LicenseComponent component in components) {
						key = ((ProductLicense2)component).FindValidKey(Context.GetValidator());
						if (key != null && key.Length > 0) {
							break;
						}
					}
				}

				// Records the matched license in the validator state before either branch below.
				Context.GetValidator().GetState()[StringTable.Get(-908928811)] = license;

				if (key == null || key.Length == 0) {
					// The callback reruns the whole Submit on Success, passes Retry on to the
					// host, and ignores any other result.
					Navigate(StringTable.Get(-908928773), new ResultCallback(result => {
						if (result != ResultCode.Success) {
							if (result == ResultCode.Retry) {
								RequestAction(ResultCode.Retry);
							}
						}
						else {
							Submit();
						}
					}));
					return true;
				}

				fieldValues[StringTable.Get(-908928925)] = key;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks run in order and stop at the first failure, which shows a message and focuses the
	/// offending control. Blank means empty after Trim.
	/// </summary>
	protected bool ValidateInputs() {
		LicenseFeature2 feature = GetHost() as LicenseFeature2;
		
		if (feature.GetChildren().IsRequired(StringTable.Get(-908944913)) && stuff_txt.Text.Trim().Length == 0) {
			ShowMessage(ResourceFormatter.Format(StringTable.Get(-908927618), ResourceFormatter.Format(StringTable.Get(-908927485))), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			stuff_txt.Select();
			return false;
		}
		
		if (feature.GetChildren().IsRequired(StringTable.Get(-908927375)) && stuff_txt1.Text.Trim().Length == 0) {
			ShowMessage(ResourceFormatter.Format(StringTable.Get(-908927618), ResourceFormatter.Format(StringTable.Get(-908927396))), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			stuff_txt1.Select();
			return false;
		}

		if (feature.GetChildren().IsRequired(StringTable.Get(-908923691))) {
			if (m_requestedProductVersionText.Text.Trim().Length == 0) {
				ShowMessage(ResourceFormatter.Format(StringTable.Get(-908927618), ResourceFormatter.Format(StringTable.Get(-908935742))), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				m_requestedProductVersionText.Select();
				return false;
			}

			// The key's format is checked only when the key field is required.
			if (!feature.ValidateKey(m_requestedProductVersionText.Text, m_sLastEmail)) {
				ShowMessage(ResourceFormatter.Format(StringTable.Get(-908927645), ResourceFormatter.Format(StringTable.Get(-908935742))), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				m_requestedProductVersionText.Select();
				return false;
			}
		}
					
		//Check additional Registration Fields
		foreach (Control ctrl in grdFields.Controls) {
			FieldDescriptor c = ctrl.Tag as FieldDescriptor;
			// Only required, descriptor-tagged controls are checked. Country and label kinds keep
			// valid set to true and always pass.
			if (c != null && feature.GetChildren().IsRequired(c.GetName())) {
				bool valid = true;
				switch (c.GetKind()) {
					case EntryKind.TextControl:
					case EntryKind.MultilineTextControl:
					case EntryKind.PasswordTextControl:
						valid = ((System.Windows.Forms.TextBox)ctrl).Text.Trim().Length > 0;
						break;
					case EntryKind.CheckBoxControl:
						valid = ((System.Windows.Forms.CheckBox)ctrl).Checked;
						break;

					case EntryKind.CustomControl:
						valid = (ctrl as ILicenseStore).IsLicensed(c.GetName());
						break;

					//no validation for labels
					case EntryKind.CountryControl:
					case EntryKind.LabelControl:
						break;
				}

				if (!valid) {
					ShowMessage(ResourceFormatter.Format(StringTable.Get(-908927618), ResourceFormatter.Format(c.GetDisplayName())), null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					ctrl.Select();
					return false;
				}
			}
		}
		return true;
	}
	#endregion

	private void btnCancel_Click(object sender, EventArgs e) {
		RequestAction(ResultCode.Failure);
	}

	private void btnDiagnostics_Click(object sender, EventArgs e) {
		SendDiagnostics();
	}

	private void lblEULA_LinkClicked(object sender, EventArgs e) {
		OnResetRequested();
	}

	private void btnFirstCheck_Click(object sender, EventArgs e) {
		ApplyFirstCheck();
	}

	private void btnSecondCheck_Click(object sender, EventArgs e) {
		ApplySecondCheck();
	}

	/// <summary>
	/// Gives other code the same path as clicking the submit button.
	/// </summary>
	public void SubmitFromExternal() {
		Submit();
	}

	private void btnSubmit_Click(object sender, EventArgs e) {
		Submit();
	}
			
	protected internal override void OnActivated(bool firstTime) {
		base.OnActivated(firstTime);
		// Moves focus to the control that follows grdFields in tab order, wrapping around if
		// needed.
		this.SelectNextControl(grdFields, true, true, true, true);
		if (firstTime) {
			AutoFillRegistrationEntry();
		}
	}

	/// <summary>Fills in a known license key when the key field is empty.</summary>
	private void AutoFillRegistrationEntry() {
		// Never overwrites a key that is already entered. It also returns early when the key box
		// has not been created yet.
		if (m_requestedProductVersionText == null || m_requestedProductVersionText.Text.Length != 0) {
			return;
		}

		string licenseKey = GetContext().GetValidator().FindValidLicenseKey();
		if (licenseKey != null) {
			try {
				m_requestedProductVersionText.Text = licenseKey;
			}
			catch (ArgumentOutOfRangeException) { }
		}
	}

	protected internal override void OnInitialized() {
		base.OnInitialized();
		// OnActivated also autofills on first activation; once the box holds text, the second call
		// returns at once.
		AutoFillRegistrationEntry();
	}
	
	/// <summary>
	/// Appends an optional label, which advances m_fieldsTop by its height plus 3, and an 8x8
	/// required marker centered beside it: a 20-high label puts the marker 6 below the label's top.
	/// The control then spans the panel's width and advances m_fieldsTop by its height plus 2. The
	/// host height is min(m_fieldsTop + 32·scale, 235·scale): at scale 1, an offset of 150 gives
	/// 182 and 250 gives 235, and grdFields scrolls beyond that.
	/// </summary>
	protected void AddField(System.Windows.Forms.Control ctrl, string fieldName, string displayText, bool isRequired) {
		if (displayText != null) {
			ImageLabel lblField = new ImageLabel() {
				Text = ResourceFormatter.Format(displayText),
				AutoSize = true,
				Location = new Point(0, m_fieldsTop),
				BackColor = Color.Transparent,
				Font = Context.GetLabelFont()
			};

			grdFields.Controls.Add(lblField);
			m_fieldsTop += lblField.Height + FIELD_BOTTOM_MARGIN;

			if (isRequired) {
				TransparentPictureBox lblRequired = new TransparentPictureBox();
				lblRequired.Image = ImageResources.GetImage15();
				lblRequired.SetBounds(lblField.Right + 2, ((lblField.Height - 8)/2) + lblField.Top, 8, 8);
				lblRequired.BackColor = Color.Transparent;
				grdFields.Controls.Add(lblRequired);
			}
		}

		ctrl.SetBounds(0, m_fieldsTop, grdFields.Width, ctrl.Height);
		ctrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		ctrl.Name = fieldName;
		// Only a control still using the form's own font gets the context font; a font set earlier
		// is kept.
		if (ctrl.Font == this.Font) {
			ctrl.Font = GetContext().GetFont();
		}

		grdFields.Controls.Add(ctrl);
		m_fieldsTop += ctrl.Height + 2;

		lblErrorMessage2.Height = Math.Min(m_fieldsTop + (int)(REGISTRATION_FORM_BOTTOM_MARGIN * ScalingHolder.scalingSize.Height), (int)(REGISTRATION_FORM_MAX_HEIGHT * ScalingHolder.scalingSize.Height));
		// Keeps the trial check box 4 pixels below the host panel as the panel grows.
		chkRequestToken.Top = lblErrorMessage2.Bottom + 4;
	}
	
	/// <summary>
	/// Creates the control for a descriptor and passes it to AddField. Check boxes and labels call
	/// AddField themselves with no separate label and return early. The check box is tagged with
	/// its descriptor, but the label is not, so CollectValues and ValidateInputs skip it. A custom
	/// type must resolve, implement ILicenseStore and be a Control; otherwise a LicensingException
	/// naming the field is thrown.
	/// </summary>
	protected void AddFieldFor(FieldDescriptor c) {
		System.Windows.Forms.Control control = null;

		switch (c.GetKind()) {
			case EntryKind.TextControl:
				control = new System.Windows.Forms.TextBox() { Font = Context.GetFont() };
				control.Text = Context.GetValidator().GetOptions().GetValues()[c.GetName()];
				break;

			case EntryKind.MultilineTextControl:
				System.Windows.Forms.TextBox multiLineBox = new System.Windows.Forms.TextBox() { Font = Context.GetFont(), Multiline = true };
				// Makes the box four lines of its font tall.
				multiLineBox.Height = multiLineBox.Font.Height * 4;
				multiLineBox.AcceptsReturn = true;
				multiLineBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
				control = multiLineBox;
				control.Text = Context.GetValidator().GetOptions().GetValues()[c.GetName()];
				break;

			case EntryKind.PasswordTextControl:
				control = new System.Windows.Forms.TextBox() { PasswordChar = '●', Font = Context.GetFont() };
				control.Text = Context.GetValidator().GetOptions().GetValues()[c.GetName()];
				break;

			case EntryKind.CheckBoxControl:
				System.Windows.Forms.CheckBox checkBox = new System.Windows.Forms.CheckBox();
				checkBox.Text = c.GetDisplayName();
				checkBox.Font = Context.GetRichFont();
				checkBox.BackColor = Color.Transparent;
				checkBox.Tag = c;
				// Ticked only when the stored value equals that exact table string.
				checkBox.Checked = (Context.GetValidator().GetOptions().GetValues()[c.GetName()] == StringTable.Get(-908947495));
				AddField(checkBox, c.GetName(), null, ((LicenseFeature2)GetHost()).GetChildren().IsRequired(c.GetName()));
				return;

			case EntryKind.LabelControl:
				ShadowLabel label = new ShadowLabel();
				label.Text = c.GetDisplayName();
				label.Font = Context.GetBoldFont();
				label.Height = 24;
				label.TextAlign = ContentAlignment.BottomLeft;
				AddField(label, c.GetName(), null, false);
				return;

			case EntryKind.CustomControl:
				Type t = string.IsNullOrEmpty(c.GetTypeName()) ? null : TypeNameResolver.ResolveType(c.GetTypeName(), false);
				if (t == null)
					throw new LicensingException(StringTable.Get(-908927716), new object[] { c.GetName() });

				ILicenseStore customControl = Activator.CreateInstance(t) as ILicenseStore;
				if (customControl == null)
					throw new LicensingException(StringTable.Get(-908927716), new object[] { c.GetName() });

				control = customControl as System.Windows.Forms.Control;
				if (control == null)
					throw new LicensingException(StringTable.Get(-908927716), new object[] { c.GetName() });

				control.Font = Context.GetRichFont();
				// Gives the custom control its field name and the option bag through Deactivate.
				customControl.Deactivate(c.GetName(), Context.GetValidator().GetOptions().GetValues());
				break;

			case EntryKind.CountryControl:
				break;
		}

		control.Tag = c;
		AddField(control, c.GetName(), c.GetDisplayName(), ((LicenseFeature2)GetHost()).GetChildren().IsRequired(c.GetName()));
	}
}
