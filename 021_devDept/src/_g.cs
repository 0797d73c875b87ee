using ZaltaVex.Licensing.v5;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ActivationPage : ImagePanel
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TextBox nameTextBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TextBox organizationTextBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SerialNumberTextBox serialNumberBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button submitButton;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DropShadowLabel titleLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SkinnedPanel fieldsPanel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ScrollPanel fieldsScrollPanel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DropShadowLabel descriptionLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private DropShadowLabel optionsLinkLabel;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CheckBox optionCheckBox;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string serialNumberPrefix;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BackgroundTask activationTask;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int nextFieldTop;

	public ActivationPage(ActivationHost host)
	: base((LicenseItem)host)
	{
		CallerGuard.ThrowIfNull((object)host, (string)StringResolver.Lookup(966152855));
		InitializeComponent();
		fieldsScrollPanel.Scroll += new ScrollEventHandler(OnFieldsScroll);
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.titleLabel = new DropShadowLabel();
		this.fieldsPanel = new SkinnedPanel();
		this.fieldsScrollPanel = new ScrollPanel();
		this.descriptionLabel = new DropShadowLabel();
		this.optionsLinkLabel = new DropShadowLabel();
		this.optionCheckBox = new CheckBox();
		this.sidebar.SuspendLayout();
		this.contentPanel.SuspendLayout();
		this.fieldsPanel.SuspendLayout();
		base.SuspendLayout();
		this.sidebar.Controls.Add((Control)this.optionsLinkLabel);
		this.sidebar.Location = new Point(0, 0);
		this.sidebar.Size = new Size(170, 421);
		this.sidebar.TabIndex = 0;
		this.sidebar.Controls.SetChildIndex((Control)this.optionsLinkLabel, 0);
		this.contentPanel.Controls.Add((Control)this.optionCheckBox);
		this.contentPanel.Controls.Add((Control)this.descriptionLabel);
		this.contentPanel.Controls.Add((Control)this.fieldsPanel);
		this.contentPanel.Controls.Add((Control)this.titleLabel);
		this.contentPanel.Location = new Point(170, 0);
		this.contentPanel.Size = new Size(514, 421);
		this.titleLabel.Location = new Point(14, 16);
		this.titleLabel.Name = StringResolver.Lookup(966162853);
		this.titleLabel.Size = new Size(482, 34);
		this.titleLabel.TabIndex = 0;
		this.titleLabel.Text = StringResolver.Lookup(966162826);
		this.titleLabel.HighlightedWords = new string[2]
		{
			StringResolver.Lookup(966132294),
			StringResolver.Lookup(966132267)
		};
		this.fieldsPanel.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
		this.fieldsPanel.BackColor = Color.Transparent;
		this.fieldsPanel.BackgroundImageLayout = ImageLayout.None;
		this.fieldsPanel.Controls.Add((Control)this.fieldsScrollPanel);
		this.fieldsPanel.Location = new Point(13, 122);
		this.fieldsPanel.Name = StringResolver.Lookup(966139914);
		this.fieldsPanel.ShowBorder = true;
		this.fieldsPanel.Size = new Size(488, 30);
		this.fieldsPanel.TabIndex = 0;
		this.fieldsScrollPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
		this.fieldsScrollPanel.AutoScroll = true;
		this.fieldsScrollPanel.AutoScrollMargin = new Size(0, 4);
		this.fieldsScrollPanel.BackgroundImageLayout = ImageLayout.None;
		this.fieldsScrollPanel.Location = new Point(13, 13);
		this.fieldsScrollPanel.Name = StringResolver.Lookup(966162837);
		this.fieldsScrollPanel.Size = new Size(462, 0);
		this.fieldsScrollPanel.TabIndex = 2;
		this.descriptionLabel.Location = new Point(16, 50);
		this.descriptionLabel.Name = StringResolver.Lookup(966162813);
		this.descriptionLabel.Size = new Size(482, 64);
		this.descriptionLabel.TabIndex = 13;
		this.descriptionLabel.Text = StringResolver.Lookup(966162759);
		this.descriptionLabel.Style = LabelStyle.Multiline;
		this.optionsLinkLabel.Location = new Point(20, 146);
		this.optionsLinkLabel.Name = StringResolver.Lookup(966162723);
		this.optionsLinkLabel.Size = new Size(130, 18);
		this.optionsLinkLabel.TabIndex = 5;
		this.optionsLinkLabel.Text = StringResolver.Lookup(966162700);
		this.optionsLinkLabel.LinkClicked += new EventHandler(OnOptionsLinkClick);
		this.optionCheckBox.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
		this.optionCheckBox.BackColor = Color.Transparent;
		this.optionCheckBox.Location = new Point(24, 158);
		this.optionCheckBox.Name = StringResolver.Lookup(966162708);
		this.optionCheckBox.Size = new Size(430, 17);
		this.optionCheckBox.TabIndex = 14;
		this.optionCheckBox.Text = StringResolver.Lookup(966162682);
		this.optionCheckBox.UseVisualStyleBackColor = false;
		base.AutoScaleDimensions = new SizeF(96f, 96f);
		base.Name = StringResolver.Lookup(966162631);
		this.sidebar.ResumeLayout(false);
		this.contentPanel.ResumeLayout(false);
		this.fieldsPanel.ResumeLayout(false);
		base.ResumeLayout(false);
	}

	protected internal override void OnLoadRequested(LicenseValidator2 validator)
	{
		base.OnLoadRequested(validator);
		ActivationHost host = GetModel() as ActivationHost;
		if (host.GetIconPath() != null)
		{
			this.LargeIcon = CompatibilityHelper.LoadImage(host.GetIconPath(), validator);
		}
		titleLabel.Text = Translator.Translate(titleLabel.Text, new object[] { Session.GetValidator().GetProductInfo().GetDisplayName() });
		if (host.IsReactivation())
		{
			descriptionLabel.Text = Translator.Translate(StringResolver.Lookup(966162607), new object[] { Session.GetValidator().GetProductInfo().GetDisplayName() });
		}
		else
		{
			object entry = host.GetLicense().GetLimits().FindLimit(typeof(LicenseEntry), true);
			if (entry is LicenseEntry)
			{
				if (((LicenseEntry)entry).IsValidFor(Session.GetValidator()))
				{
					descriptionLabel.Text = Translator.Translate(StringResolver.Lookup(966162564), new object[] { Session.GetValidator().GetProductInfo().GetDisplayName() });
				}
				else
				{
					descriptionLabel.Text = Translator.Translate(StringResolver.Lookup(966162607), new object[] { Session.GetValidator().GetProductInfo().GetDisplayName() });
				}
			}
			else
			{
				descriptionLabel.Text = Translator.Translate(StringResolver.Lookup(966162759), new object[] { Session.GetValidator().GetProductInfo().GetDisplayName() });
			}
		}
		fieldsScrollPanel.AutoScroll = true;
		if (host.GetHelpResource() != null)
		{
			optionsLinkLabel.Url = CompatibilityHelper.BuildResourceUri(host.GetHelpResource(), Session.GetValidator()).ToString();
			optionsLinkLabel.Image = ImageResources.LoadImage18();
		}
		else
		{
			optionsLinkLabel.Visible = false;
		}
		optionCheckBox.Visible = host.ShowOptionCheckBox();
		LicenseRequest request = Session.GetValidator().GetOptions().GetDefaultRequest();
		if (Session.GetValidator().GetOptions().HasSavedRequest)
		{
			request = Session.GetValidator().GetOptions().GetSavedRequest();
		}
		serialNumberPrefix = Session.GetValidator().GetOptions().GetSerialPrefix();
		this.nameTextBox = new TextBox();
		this.nameTextBox.Text = request[StringResolver.Lookup(966147899)];
		AddField(this.nameTextBox, StringResolver.Lookup(966147899), StringResolver.Lookup(966162535), host.GetRequiredFields().Contains(StringResolver.Lookup(966140516)));
		this.organizationTextBox = new TextBox();
		this.organizationTextBox.Text = request[StringResolver.Lookup(966162549)];
		AddField(this.organizationTextBox, StringResolver.Lookup(966162549), StringResolver.Lookup(966162520), host.GetRequiredFields().Contains(StringResolver.Lookup(966162478)));
		this.serialNumberBox = new SerialNumberTextBox();
		this.serialNumberBox.Style = host.GetSerialNumberStyle();
		this.serialNumberBox.SetFormats(host.GetLicense().GetSerialNumberInfo().GetFormats());
		this.serialNumberBox.Font = GetSession().GetSerialFont();
		this.serialNumberBox.Text = host.GetLicense().GetSerialNumber();
		if (host.GetLicense().GetSerialNumber() == null)
		{
			this.serialNumberBox.Text = request[StringResolver.Lookup(966162481)];
		}
		this.serialNumberBox.AutoFormat = true;
		AddField(this.serialNumberBox, StringResolver.Lookup(966150657), StringResolver.Lookup(966138646), host.GetRequiredFields().Contains(StringResolver.Lookup(966139644)));
		foreach (FieldDescriptor item in host.GetFields())
		{
			AddFieldControl(item);
		}
	}

	protected internal override void OnNotSupported()
	{
		ActivationHost host = GetModel() as ActivationHost;
		if (host.IsReactivation())
		{
			Button button = base.CreateButton(StringResolver.Lookup(966138219), 30);
			button.Click += OnCancelClick;
			Session.CancelButton = button;
			this.submitButton = base.CreateButton(StringResolver.Lookup(966162436));
			this.submitButton.Click += OnSubmitClick;
			Session.AcceptButton = this.submitButton;
		}
		else if (host.GetLicense().CanDefer() && Session.GetValidator().GetCustomData()[StringResolver.Lookup(966162454)] == null)
		{
			Button button2 = base.CreateButton(StringResolver.Lookup(966163455), 30);
			button2.Click += OnSecondCheckClick;
			Session.CancelButton = button2;
			this.submitButton = base.CreateButton(StringResolver.Lookup(966162436));
			this.submitButton.Click += OnSubmitClick;
			Session.AcceptButton = this.submitButton;
		}
		else
		{
			bool flag = false;
			foreach (DocumentItem item in (IEnumerable)host.GetLicense().GetLicenseFile().GetLicenses())
			{
				if (!item.IsLocked() && item.IsAvailable() && item != host.GetLicense())
				{
					flag = true;
				}
			}
			if (flag)
			{
				Button button3 = base.CreateButton(StringResolver.Lookup(966138219), 30);
				button3.Click += OnCancelClick;
				Session.CancelButton = button3;
			}
			this.submitButton = base.CreateButton(StringResolver.Lookup(966162436), flag ? 0 : 30);
			this.submitButton.Click += OnSubmitClick;
			Session.AcceptButton = this.submitButton;
			if (!flag)
			{
				Button button4 = base.CreateButton(StringResolver.Lookup(966163404));
				button4.Click += OnSecondCheckClick;
				Session.CancelButton = button4;
				base.CreateButton(StringResolver.Lookup(966163411)).Click += delegate
				{
					TryRunFirstCheck();
				};
			}
		}
		if (host.GetProductName() != null)
		{
			base.CreateButton(StringResolver.Lookup(966148412)).Click += OnDetailsClick;
		}
		base.AddHelpLabel();
	}

	protected void NavigateBack()
	{
		base.Navigate(StringResolver.Lookup(966162893), (ResultCallback)null);
	}

	protected void TryRunFirstCheck()
	{
		if (((ActivationHost)this.GetModel()).RunFirstCheck(Session.GetValidator()))
		{
			base.SetAction(ResultCode.Incomplete);
		}
	}

	protected void TryRunSecondCheck()
	{
		if (((ActivationHost)this.GetModel()).RunSecondCheck(Session.GetValidator()))
		{
			base.SetAction(ResultCode.Incomplete);
		}
	}

	protected void SubmitActivation()
	{
		if (!this.ValidateFields())
		{
			return;
		}
		LicenseRequest request = this.BuildRequest();
		ActivationHost host = GetModel() as ActivationHost;
		if (host.FindLicense(GetSession().GetValidator(), this.serialNumberBox.Text) == null)
		{
			base.ShowMessage(StringResolver.Lookup(966163385), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		else
		{
			if (this.CheckLicenseRequirements(request))
			{
				return;
			}
			if (((ActivationHost)this.GetModel()).GetActivationProfiles().Count == 0)
			{
				this.activationTask = host.BeginActivation(Session.GetValidator(), true, request, OnActivationCompleted);
				this.submitButton.Enabled = false;
				base.Cursor = Cursors.WaitCursor;
			}
			else
			{
				base.SwitchTo((ThemedUserControl)new ActivationDialog(host, request), new ResultCallback(OnActivationDialogClosed));
			}
		}
	}

	private void OnActivationDialogClosed(ResultCode result)
	{
		switch (result)
		{
		case ResultCode.Success:
		case ResultCode.Failure:
		case ResultCode.Retry:
			SetAction(result);
			break;
		case ResultCode.Incomplete:
			base.ShowMessage(StringResolver.Lookup(966163385), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			break;
		}
		base.Invoke(new MethodInvoker(RestoreSubmitState));
	}

	private void OnKeyPageClosed(ResultCode result)
	{
		switch (result)
		{
		case ResultCode.Retry:
			base.SetAction(ResultCode.Retry);
			break;
		case ResultCode.Success:
			this.SubmitActivation();
			break;
		}
	}

	private void OnActivationCompleted(object sender, EventArgs e)
	{
		switch (this.activationTask.WaitForResult())
		{
		case ValidationResult.Retry:
			base.SetAction(ResultCode.Retry);
			return;
		case ValidationResult.Valid:
			base.SetAction(ResultCode.Success);
			return;
		case ValidationResult.Canceled:
			base.Invoke(new MethodInvoker(RestoreSubmitState));
			base.ShowMessage(StringResolver.Lookup(966163385), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			return;
		}
		ResultArgs args = new ResultArgs(this.GetModel().GetLicense(), Session.GetValidator(), Session.GetValidator().GetLastValidation());
		ContextRegistry.Notify(args);
		if (!args.IsHandled())
		{
			base.SwitchTo((ThemedUserControl)new ErrorReportDialog((string)null, (string)null, Translator.Translate(StringResolver.Lookup(966164126), new object[0]), new ActivationRequest(new ValidationRecord[] { Session.GetValidator().GetLastValidation() })), (ResultCallback)null);
		}
		else
		{
			base.Invoke(new MethodInvoker(RestoreSubmitState));
		}
	}

	private void RestoreSubmitState()
	{
		this.submitButton.Enabled = true;
		base.Cursor = Cursors.Default;
	}

	protected LicenseRequest BuildRequest()
	{
		LicenseRequest request = Session.GetValidator().GetOptions().GetDefaultRequest();
		request[StringResolver.Lookup(966147899)] = this.NormalizeValue(this.nameTextBox.Text);
		request[StringResolver.Lookup(966162549)] = this.NormalizeValue(this.organizationTextBox.Text);
		request[StringResolver.Lookup(966150657)] = this.NormalizeValue(this.serialNumberBox.Text);
		foreach (Control control in this.fieldsScrollPanel.Controls)
		{
			FieldDescriptor field = control.Tag as FieldDescriptor;
			if (field == null)
			{
				continue;
			}
			switch (field.GetKind())
			{
			case FieldKind.Hidden:
			case FieldKind.Header:
				continue;
			case FieldKind.Password:
			case FieldKind.Text:
			case FieldKind.MultilineText:
				request[field.GetName()] = this.NormalizeValue(control.Text);
				continue;
			case FieldKind.CheckBox:
				request[field.GetName()] = ((CheckBox)control).Checked.ToString();
				continue;
			case FieldKind.Custom:
				break;
			default:
				continue;
			}
			((IFieldControl)control).SaveValue(field.GetName(), request);
		}
		if (((ActivationHost)this.GetModel()).ShowOptionCheckBox() && this.optionCheckBox.Checked)
		{
			request[StringResolver.Lookup(966142232)] = StringResolver.Lookup(966142221);
		}
		return request;
	}

	private string NormalizeValue(string value)
	{
		if (value == null)
		{
			return null;
		}
		value = value.Trim();
		if (value.Length == 0)
		{
			return null;
		}
		return value;
	}

	protected bool CheckLicenseRequirements(LicenseRequest request)
	{
		DocumentItem license = ((ActivationHost)this.GetModel()).FindLicense(Session.GetValidator(), this.serialNumberBox.Text);
		if (license != null)
		{
			LicenseItem[] keyLicenses = license.GetLimits().FindLimits(typeof(ActivationKeyLicense), true);
			if (keyLicenses != null && keyLicenses.Length != 0)
			{
				string key = request[StringResolver.Lookup(966164039)];
				if (key == null)
				{
					foreach (LicenseItem item in keyLicenses)
					{
						key = ((ActivationKeyLicense)item).FindValidKey(Session.GetValidator());
						if (key != null && key.Length > 0)
						{
							break;
						}
					}
				}
				Session.GetValidator().GetCustomData()[StringResolver.Lookup(966162897)] = license;
				if (key == null || key.Length == 0)
				{
					base.Navigate(StringResolver.Lookup(966162943), new ResultCallback(OnKeyPageClosed));
					return true;
				}
				request[StringResolver.Lookup(966164039)] = key;
			}
		}
		return false;
	}

	private void OnCancelClick(object sender, EventArgs e)
	{
		base.SetAction(ResultCode.Failure);
	}

	private void OnDetailsClick(object sender, EventArgs e)
	{
		this.ShowDetails();
	}

	private void OnFieldsScroll(object sender, ScrollEventArgs e)
	{
		fieldsScrollPanel.Invalidate();
	}

	private void OnOptionsLinkClick(object sender, EventArgs e)
	{
		this.NavigateBack();
	}

	private void OnSecondCheckClick(object sender, EventArgs e)
	{
		this.TryRunSecondCheck();
	}

	public void Submit()
	{
		this.SubmitActivation();
	}

	private void OnSubmitClick(object sender, EventArgs e)
	{
		this.SubmitActivation();
	}

	protected internal override void FocusDefaultButton(bool fillKey)
	{
		base.FocusDefaultButton(fillKey);
		this.SelectNextControl(fieldsScrollPanel, forward: true, tabStopOnly: true, nested: true, wrap: true);
		if (fillKey)
		{
			this.FillLicenseKey();
		}
	}

	private void FillLicenseKey()
	{
		if (this.serialNumberBox != null && this.serialNumberBox.Text.Length == 0)
		{
			string text = this.GetSession().GetValidator().FindLicenseKey();
			if (text != null)
			{
				try
				{
					this.serialNumberBox.Text = text;
				}
				catch (ArgumentOutOfRangeException)
				{
				}
			}
		}
	}

	protected internal override void OnActivated()
	{
		base.OnActivated();
		this.FillLicenseKey();
	}

	protected void AddField(Control control, string name, string label, bool required)
	{
		if (label != null)
		{
			HyperlinkLabel fieldLabel = new HyperlinkLabel();
			fieldLabel.Text = Translator.Translate(label, new object[0]);
			fieldLabel.AutoSize = true;
			fieldLabel.Location = new Point(0, this.nextFieldTop);
			fieldLabel.BackColor = Color.Transparent;
			fieldLabel.Font = Session.GetLabelFont();
			this.fieldsScrollPanel.Controls.Add(fieldLabel);
			this.nextFieldTop += fieldLabel.Height + 3;
			if (required)
			{
				IconBox requiredIcon = new IconBox();
				requiredIcon.Image = ImageResources.LoadImage15();
				requiredIcon.SetBounds(fieldLabel.Right + 2, (fieldLabel.Height - 8) / 2 + fieldLabel.Top, 8, 8);
				requiredIcon.BackColor = Color.Transparent;
				this.fieldsScrollPanel.Controls.Add(requiredIcon);
			}
		}
		control.SetBounds(0, this.nextFieldTop, this.fieldsScrollPanel.Width, control.Height);
		control.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
		control.Name = name;
		if (object.ReferenceEquals(control.Font, this.Font))
		{
			control.Font = GetSession().GetInputFont();
		}
		this.fieldsScrollPanel.Controls.Add(control);
		this.nextFieldTop += control.Height + 2;
		this.fieldsPanel.Height = Math.Min(this.nextFieldTop + (int)(32f * ScaleHelper.ScalingLevel.Height), (int)(235f * ScaleHelper.ScalingLevel.Height));
		this.optionCheckBox.Top = this.fieldsPanel.Bottom + 4;
	}

	protected void AddFieldControl(FieldDescriptor field)
	{
		Control control = null;
		switch (field.GetKind())
		{
		case FieldKind.Text:
		{
			control = new TextBox
			{
				Font = Session.GetInputFont()
			};
			control.Text = Session.GetValidator().GetOptions().GetDefaultRequest()[field.GetName()];
			break;
		}
		case FieldKind.MultilineText:
		{
			TextBox textBox = new TextBox
			{
				Font = Session.GetInputFont(),
				Multiline = true
			};
			textBox.Height = textBox.Font.Height * 4;
			textBox.AcceptsReturn = true;
			textBox.ScrollBars = ScrollBars.Vertical;
			control = textBox;
			control.Text = Session.GetValidator().GetOptions().GetDefaultRequest()[field.GetName()];
			break;
		}
		case FieldKind.Password:
		{
			control = new TextBox
			{
				PasswordChar = '●',
				Font = Session.GetInputFont()
			};
			control.Text = Session.GetValidator().GetOptions().GetDefaultRequest()[field.GetName()];
			break;
		}
		case FieldKind.CheckBox:
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = field.GetDisplayText();
			checkBox.Font = Session.GetControlFont();
			checkBox.BackColor = Color.Transparent;
			checkBox.Tag = field;
			checkBox.Checked = Session.GetValidator().GetOptions().GetDefaultRequest()[field.GetName()] == StringResolver.Lookup(966142221);
			AddField(checkBox, field.GetName(), null, ((ActivationHost)this.GetModel()).GetRequiredFields().Contains(field.GetName()));
			return;
		}
		case FieldKind.Header:
		{
			DropShadowLabel headerLabel = new DropShadowLabel();
			headerLabel.Text = field.GetDisplayText();
			headerLabel.Font = Session.GetHeaderFont();
			headerLabel.Height = 24;
			headerLabel.TextAlign = ContentAlignment.BottomLeft;
			AddField(headerLabel, field.GetName(), null, false);
			return;
		}
		case FieldKind.Custom:
		{
			Type type = ((field.GetTypeName() != null && field.GetTypeName().Length != 0) ? AssemblyTypeHelper.ResolveType(field.GetTypeName(), false) : null);
			if (type == (Type)null)
			{
				throw new LocalizedException(StringResolver.Lookup(966163352), new object[1]
				{
					field.GetName()
				});
			}
			IFieldControl fieldControl = Activator.CreateInstance(type) as IFieldControl;
			if (fieldControl == null)
			{
				throw new LocalizedException(StringResolver.Lookup(966163352), new object[1]
				{
					field.GetName()
				});
			}
			control = fieldControl as Control;
			if (control == null)
			{
				throw new LocalizedException(StringResolver.Lookup(966163352), new object[1]
				{
					field.GetName()
				});
			}
			control.Font = Session.GetControlFont();
			fieldControl.LoadValue(field.GetName(), Session.GetValidator().GetOptions().GetDefaultRequest());
			break;
		}
		case FieldKind.Hidden:
			return;
		}
		control.Tag = field;
		AddField(control, field.GetName(), field.GetDisplayText(), ((ActivationHost)this.GetModel()).GetRequiredFields().Contains(field.GetName()));
	}

	protected internal override void RefreshTheme()
	{
		base.RefreshTheme();
		this.titleLabel.Font = GetSession().GetTitleFont();
	}

	protected bool ValidateFields()
	{
		ActivationHost host = GetModel() as ActivationHost;
		if (host.GetRequiredFields().Contains(StringResolver.Lookup(966147899)) && nameTextBox.Text.Trim().Length == 0)
		{
			base.ShowMessage(Translator.Translate(StringResolver.Lookup(966163322), new object[] { Translator.Translate(StringResolver.Lookup(966162535), new object[0]) }), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			nameTextBox.Select();
			return false;
		}
		if (host.GetRequiredFields().Contains(StringResolver.Lookup(966162549)) && organizationTextBox.Text.Trim().Length == 0)
		{
			base.ShowMessage(Translator.Translate(StringResolver.Lookup(966163322), new object[] { Translator.Translate(StringResolver.Lookup(966162520), new object[0]) }), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			organizationTextBox.Select();
			return false;
		}
		if (host.GetRequiredFields().Contains(StringResolver.Lookup(966150657)))
		{
			if (serialNumberBox.Text.Trim().Length == 0)
			{
				base.ShowMessage(Translator.Translate(StringResolver.Lookup(966163322), new object[] { Translator.Translate(StringResolver.Lookup(966138646), new object[0]) }), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				serialNumberBox.Select();
				return false;
			}
			if (!host.MatchesInitial(serialNumberBox.Text, this.serialNumberPrefix))
			{
				base.ShowMessage(Translator.Translate(StringResolver.Lookup(966163271), new object[] { Translator.Translate(StringResolver.Lookup(966138646), new object[0]) }), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				serialNumberBox.Select();
				return false;
			}
		}
		foreach (Control control in fieldsScrollPanel.Controls)
		{
			FieldDescriptor field = control.Tag as FieldDescriptor;
			if (field == null || !host.GetRequiredFields().Contains(field.GetName()))
			{
				continue;
			}
			bool flag = true;
			switch (field.GetKind())
			{
			case FieldKind.Password:
			case FieldKind.Text:
			case FieldKind.MultilineText:
				flag = ((TextBox)control).Text.Trim().Length > 0;
				break;
			case FieldKind.CheckBox:
				flag = ((CheckBox)control).Checked;
				break;
			case FieldKind.Custom:
				flag = (control as IFieldControl).HasValue(field.GetName());
				break;
			case FieldKind.Hidden:
			case FieldKind.Header:
				break;
			}
			if (!flag)
			{
				base.ShowMessage(Translator.Translate(StringResolver.Lookup(966163322), new object[] { Translator.Translate(field.GetDisplayText(), new object[0]) }), (string)null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				control.Select();
				return false;
			}
		}
		return true;
	}
}
