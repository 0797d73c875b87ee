/*
 * Shows an error report page with an expandable error tree and, when the product's support options
 * allow diagnostics, extra tabs listing loaded assemblies and configuration text, plus links that
 * copy the report or send it to a support URL. Network settings are read once from a configuration
 * section and cached in static fields; the proxy falls back to registry values when the section
 * has none. The remaining types are small values: a product descriptor that picks a Windows URL
 * from its links, a six-decimal record that writes itself to a stream, and a byte sequence with
 * element-wise equality whose bytes can be run through a chain of encoders.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection.Emit;

using System.Net;
using System.Drawing;
using Microsoft.Win32;
using ZaltaVex.Licensing.v5;

#region AssemblyReportForm
internal sealed class AssemblyReportForm : PageControlBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string title;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string caption;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Button detailsButton;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool showDetailsOnLoad;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ErrorTree errors;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly Bitmap highIcon;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly Bitmap normalIcon;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly Bitmap lowIcon;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StyledLabel messageLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ErrorTreeView errorTreeView;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabControl tabControl;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage detailsPage;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage assembliesPage;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TabPage settingsPage;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ListView assembliesListView;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColumnHeader nameColumn;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColumnHeader versionColumn;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColumnHeader architectureColumn;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColumnHeader locationColumn;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TextBox configTextBox;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LinkPanel linkPanel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StyledLabel titleLabel;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StyledLabel supportLink;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private StyledLabel copyLink;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColumnHeader detailColumn;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IContainer components;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool detailsShown;
	public AssemblyReportForm(string title, string capt, string message, ErrorTree err)
		:this(title, capt, message, err, false)
	{
	}
	/// <summary>
	/// The designer layout must exist before the padding, message and fields are set. When
	/// showDetails is true, OnPageLoad expands the details at once.
	/// </summary>
	public AssemblyReportForm(string title, string capt, string message, ErrorTree err, bool showDetails)
		:base((ControlBase)null)
	{
		this.InitializeComponent();
		this.detailsPage.DockPadding.All = 3;
		this.detailsPage.DockPadding.Top = 8;
		this.assembliesPage.DockPadding.All = 3;
		this.settingsPage.DockPadding.Top = 10;
		this.messageLabel.Text = message;
		this.errors = err;
		this.title = title;
		this.caption = capt;
		this.EnableSideBar(true);
		this.showDetailsOnLoad = showDetails;
	}
	static AssemblyReportForm()
	{
		AssemblyReportForm.highIcon = EmbeddedImages.GetEmbeddedImage8() as Bitmap;
		AssemblyReportForm.normalIcon = EmbeddedImages.GetEmbeddedImage16() as Bitmap;
		AssemblyReportForm.lowIcon = EmbeddedImages.GetEmbeddedImage12() as Bitmap;
	}
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent()
	{
		this.messageLabel = new StyledLabel();
		this.errorTreeView = new ErrorTreeView();
		this.tabControl = new TabControl();
		this.detailsPage = new TabPage();
		this.assembliesPage = new TabPage();
		this.assembliesListView = new ListView();
		this.nameColumn = new ColumnHeader();
		this.versionColumn = new ColumnHeader();
		this.architectureColumn = new ColumnHeader();
		this.detailColumn = new ColumnHeader();
		this.locationColumn = new ColumnHeader();
		this.settingsPage = new TabPage();
		this.configTextBox = new TextBox();
		this.linkPanel = new LinkPanel();
		this.supportLink = new StyledLabel();
		this.copyLink = new StyledLabel();
		this.titleLabel = new StyledLabel();
		this.ContentPanel.SuspendLayout();
		this.tabControl.SuspendLayout();
		this.detailsPage.SuspendLayout();
		this.assembliesPage.SuspendLayout();
		this.settingsPage.SuspendLayout();
		this.linkPanel.SuspendLayout();
		this.SuspendLayout();
		this.SidePanel.Location = new Point(0, 0);
		this.SidePanel.Size = new Size(170, 421);
		this.ContentPanel.Controls.Add(this.linkPanel);
		this.ContentPanel.Controls.Add(this.tabControl);
		this.ContentPanel.Controls.Add(this.messageLabel);
		this.ContentPanel.Location = new Point(170, 0);
		this.ContentPanel.Size = new Size(514, 421);
		this.messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.messageLabel.Location = new Point(16, 16);
		this.messageLabel.Name = StringResolver.GetString(-436481474);
		this.messageLabel.Size = new Size(482, 71);
		this.messageLabel.TabIndex = 11;
		this.messageLabel.Text = StringResolver.GetString(-436481582);
		this.messageLabel.Style = LabelStyle.Heading;
		this.errorTreeView.BackColor = SystemColors.Window;
		this.errorTreeView.BackgroundImageLayout = ImageLayout.None;
		this.errorTreeView.Dock = DockStyle.Fill;
		this.errorTreeView.Location = new Point(0, 0);
		this.errorTreeView.Margin = new Padding(0);
		this.errorTreeView.Name = StringResolver.GetString(-436481599);
		this.errorTreeView.Size = new Size(474, 290);
		this.errorTreeView.TabIndex = 12;
		this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.tabControl.Controls.Add(this.detailsPage);
		this.tabControl.Controls.Add(this.assembliesPage);
		this.tabControl.Controls.Add(this.settingsPage);
		this.tabControl.Location = new Point(16, 87);
		this.tabControl.Name = StringResolver.GetString(-436481550);
		this.tabControl.SelectedIndex = 0;
		this.tabControl.Size = new Size(482, 318);
		this.tabControl.TabIndex = 14;
		this.tabControl.Visible = false;
		this.detailsPage.BackColor = SystemColors.Window;
		this.detailsPage.Controls.Add(this.errorTreeView);
		this.detailsPage.Location = new Point(4, 24);
		this.detailsPage.Margin = new Padding(0);
		this.detailsPage.Name = StringResolver.GetString(-436481561);
		this.detailsPage.Size = new Size(474, 290);
		this.detailsPage.TabIndex = 0;
		this.detailsPage.Text = StringResolver.GetString(-436481640);
		this.assembliesPage.BackColor = SystemColors.Window;
		this.assembliesPage.Controls.Add(this.assembliesListView);
		this.assembliesPage.Location = new Point(4, 24);
		this.assembliesPage.Margin = new Padding(0);
		this.assembliesPage.Name = StringResolver.GetString(-436481649);
		this.assembliesPage.Size = new Size(474, 290);
		this.assembliesPage.TabIndex = 1;
		this.assembliesPage.Text = StringResolver.GetString(-436481627);
		this.assembliesListView.BorderStyle = BorderStyle.None;
		this.assembliesListView.Columns.AddRange(new ColumnHeader[5]
		{
			this.nameColumn,
			this.versionColumn,
			this.architectureColumn,
			this.detailColumn,
			this.locationColumn
		});
		this.assembliesListView.Dock = DockStyle.Fill;
		this.assembliesListView.FullRowSelect = true;
		this.assembliesListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
		this.assembliesListView.Location = new Point(0, 0);
		this.assembliesListView.Margin = new Padding(0);
		this.assembliesListView.Name = StringResolver.GetString(-436481699);
		this.assembliesListView.Size = new Size(474, 290);
		this.assembliesListView.TabIndex = 0;
		this.assembliesListView.UseCompatibleStateImageBehavior = false;
		this.assembliesListView.View = View.Details;
		this.nameColumn.Text = StringResolver.GetString(-436481679);
		this.nameColumn.Width = 200;
		this.versionColumn.Text = StringResolver.GetString(-436481666);
		this.versionColumn.Width = 90;
		this.architectureColumn.Text = StringResolver.GetString(-436481684);
		this.architectureColumn.Width = 110;
		this.detailColumn.Text = StringResolver.GetString(-436481791);
		this.detailColumn.Width = 37;
		this.locationColumn.Text = StringResolver.GetString(-436481782);
		this.locationColumn.Width = 300;
		this.settingsPage.BackColor = SystemColors.Window;
		this.settingsPage.Controls.Add(this.configTextBox);
		this.settingsPage.Location = new Point(4, 24);
		this.settingsPage.Name = StringResolver.GetString(-436481733);
		this.settingsPage.Size = new Size(474, 290);
		this.settingsPage.TabIndex = 2;
		this.settingsPage.Text = StringResolver.GetString(-436481839);
		this.configTextBox.BackColor = SystemColors.Window;
		this.configTextBox.BorderStyle = BorderStyle.None;
		this.configTextBox.Dock = DockStyle.Fill;
		this.configTextBox.Location = new Point(0, 0);
		this.configTextBox.Multiline = true;
		this.configTextBox.Name = StringResolver.GetString(-436481847);
		this.configTextBox.ReadOnly = true;
		this.configTextBox.ScrollBars = ScrollBars.Both;
		this.configTextBox.Size = new Size(474, 290);
		this.configTextBox.TabIndex = 0;
		this.linkPanel.BackColor = Color.Transparent;
		this.linkPanel.BackgroundImageLayout = ImageLayout.None;
		this.linkPanel.Controls.Add(this.supportLink);
		this.linkPanel.Controls.Add(this.copyLink);
		this.linkPanel.Controls.Add(this.titleLabel);
		this.linkPanel.Location = tabControl.Location;
		this.linkPanel.Name = StringResolver.GetString(-436481797);
		this.linkPanel.InheritParentBackground = true;
		this.linkPanel.Size = new Size(379, 86);
		this.linkPanel.TabIndex = 17;
		this.supportLink.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.supportLink.AutoSize = true;
		this.supportLink.Location = new Point(15, 55);
		this.supportLink.Name = StringResolver.GetString(-436481903);
		this.supportLink.Size = new Size(184, 15);
		this.supportLink.TabIndex = 22;
		this.supportLink.Text = StringResolver.GetString(-436481890);
		this.supportLink.ImageOffset = new Point(0, -2);
		this.supportLink.Style = LabelStyle.Heading;
		this.supportLink.LinkStyleName = StringResolver.GetString(-436486579);
		this.supportLink.Click += OnSupportLinkClick;
		this.copyLink.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.copyLink.AutoSize = true;
		this.copyLink.Location = new Point(15, 29);
		this.copyLink.Name = StringResolver.GetString(-436481884);
		this.copyLink.Size = new Size(159, 15);
		this.copyLink.TabIndex = 20;
		this.copyLink.Text = StringResolver.GetString(-436481966);
		this.copyLink.ImageOffset = new Point(0, -2);
		this.copyLink.Style = LabelStyle.Heading;
		this.copyLink.LinkStyleName = StringResolver.GetString(-436486579);
		this.copyLink.Click += OnCopyLinkClick;
		this.titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.titleLabel.AutoSize = true;
		this.titleLabel.Location = new Point(0, 0);
		this.titleLabel.Name = StringResolver.GetString(-436481931);
		this.titleLabel.Size = new Size(82, 15);
		this.titleLabel.TabIndex = 16;
		this.titleLabel.Text = StringResolver.GetString(-436481941);
		this.titleLabel.ImageOffset = new Point(0, -2);
		this.titleLabel.Style = LabelStyle.Heading;
		AutoScaleDimensions = new SizeF(96f, 96f);
		PageTitle = StringResolver.GetString(-436482017);
		Name = StringResolver.GetString(-436482014);
		this.ContentPanel.ResumeLayout(false);
		this.tabControl.ResumeLayout(false);
		this.detailsPage.ResumeLayout(false);
		this.assembliesPage.ResumeLayout(false);
		this.settingsPage.ResumeLayout(false);
		this.settingsPage.PerformLayout();
		this.linkPanel.ResumeLayout(false);
		this.linkPanel.PerformLayout();
		this.ResumeLayout(false);
	}
	private void ShowDetails()
	{
		if (!detailsShown)
		{
			// Top-level error nodes are expanded here, while AddErrorNodes collapses every nested
			// level.
			AddErrorNodes(errors, errorTreeView.GetItems(), true);
			ListViewItem listViewItem;
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			Array.Sort(assemblies, new AssemblyComparer());
			// The assembly tab is kept only when the support options allow both listing assemblies
			// and diagnostics; otherwise it is removed from the tab control.
			if (GetContext().GetProduct().GetSupportOptions().ShowAssemblies() && GetContext().GetProduct().GetSupportOptions().AllowDiagnostics())
			{
				foreach (Assembly assembly in assemblies)
				{
					listViewItem = new ListViewItem();
					listViewItem.UseItemStyleForSubItems = false;
					try
					{
						AssemblyName name = assembly.GetName();
						listViewItem.Text = name.Name;
						// An assembly whose name starts with none of the four resolved prefixes
						// has its name shown in bold.
						if (!listViewItem.Text.StartsWith(StringResolver.GetString(-436480037)) && !listViewItem.Text.StartsWith(StringResolver.GetString(-436495870)) && !listViewItem.Text.StartsWith(StringResolver.GetString(-436480056)) && !listViewItem.Text.StartsWith(StringResolver.GetString(-436480005)))
						{
							listViewItem.SubItems[0].Font = new Font(this.Font, FontStyle.Bold);
						}
						AssemblyArchitecture architecture = AssemblyInspector.GetArchitecture(assembly);
						listViewItem.SubItems.Add(name.Version.ToString(), SystemColors.GrayText, Color.Empty, null);
						listViewItem.SubItems.Add(architecture.ToString());
						listViewItem.SubItems.Add(architecture.GetDescription(StringResolver.GetString(-436480026)));
						// Dynamic assemblies, and assemblies whose runtime type name matches the
						// resolved name, get a grey placeholder instead of a location.
						if (!(assembly is AssemblyBuilder) && assembly.GetType().Name != StringResolver.GetString(-436480018))
						{
							if (assembly.GlobalAssemblyCache)
							{
								listViewItem.SubItems.Add(StringResolver.GetString(-436480116));
							}
							else if (string.Compare(StringResolver.GetString(-436480074), 0, assembly.CodeBase, 0, 7, true, CultureInfo.InvariantCulture) == 0)
							{
								listViewItem.SubItems.Add(assembly.Location);
							}
							else
							{
								listViewItem.SubItems.Add(assembly.CodeBase);
							}
						}
						else
						{
							listViewItem.SubItems.Add(StringFormatter.Format(StringResolver.GetString(-436480092), Array.Empty<object>()), SystemColors.GrayText, Color.Empty, null);
						}
					}
					catch (Exception exception)
					{
						// Any failure while reading one assembly turns only that row red and
						// prefixes the message, so the remaining assemblies are still listed.
						listViewItem.Text = StringResolver.GetString(-436480164) + exception.Message;
						listViewItem.ForeColor = Color.Red;
					}
					assembliesListView.Items.Add(listViewItem);
				}
				// WinForms treats a width of -1 as fitting the longest item and -2 as fitting the
				// column header.
				nameColumn.Width = -1;
				versionColumn.Width = -1;
				architectureColumn.Width = -2;
				locationColumn.Width = -1;
			}
			else
			{
				tabControl.TabPages.Remove(assembliesPage);
			}
			if (GetContext().GetProduct().GetSupportOptions().ShowSettings() && GetContext().GetProduct().GetSupportOptions().AllowDiagnostics())
			{
				configTextBox.Text = SupportUtility.GetConfigurationText();
			}
			else
			{
				tabControl.TabPages.Remove(settingsPage);
			}
			// The link panel moves from the content area into the side panel and switches to
			// normal-style labels with new text.
			SidePanel.Controls.Add(linkPanel);
			linkPanel.SetBounds(0, 135, (int)(160f * DisplayScale.Factor.Width), (int)(250f * DisplayScale.Factor.Height));
			linkPanel.InheritParentBackground = false;
			copyLink.Style = LabelStyle.Normal;
			copyLink.Font = null;
			copyLink.Text = StringFormatter.Format(StringResolver.GetString(-436481294), Array.Empty<object>());
			supportLink.Style = LabelStyle.Normal;
			supportLink.Font = null;
			supportLink.Text = StringFormatter.Format(StringResolver.GetString(-436480182), Array.Empty<object>());
			titleLabel.Left += 10;
			detailsShown = true;
			tabControl.Visible = true;
			if (detailsButton != null)
			{
				// The details button is hidden once the details are showing, because pressing it
				// again would do nothing.
				detailsButton.Visible = false;
			}
		}
	}
	/// <summary>
	/// Recursive. Only the first call can pass expand as true, so nested entries always start
	/// collapsed. For example, with expand true, a NotSet entry is expanded (it is not Low) but
	/// gets the low icon.
	/// </summary>
	private void AddErrorNodes(ErrorTree err, TreeItemCollection items, bool expand)
	{
		TreeNodeItem node;
		foreach (ErrorEntry entry in err)
		{
			node = new TreeNodeItem();
			node.SetText(entry.GetMessage());
			node.SetExpanded(expand && entry.GetSeverity() != ErrorSeverity.Low);
			items.Add(node);
			// A severity outside the four listed cases leaves the node without an image.
			switch (entry.GetSeverity())
			{
			case ErrorSeverity.High:
				node.SetImage(AssemblyReportForm.highIcon);
				break;
			case ErrorSeverity.Normal:
				node.SetImage(AssemblyReportForm.normalIcon);
				break;
			case ErrorSeverity.NotSet:
			case ErrorSeverity.Low:
				node.SetImage(AssemblyReportForm.lowIcon);
				break;
			}
			AddErrorNodes(entry.GetInnerErrors(), node.GetItems(), false);
		}
	}
	protected internal override void OnPageLoad()
	{
		// The same button serves as both the accept and cancel button, so Enter and Escape both
		// close the page with success.
		Button button = AddButton(StringResolver.GetString(-436492480));
		button.Click += OnCloseClick;
		button.Focus();
		HostForm.AcceptButton = button;
		HostForm.CancelButton = button;
		if (GetContext().GetProduct().GetSupportOptions().AllowDiagnostics())
		{
			detailsButton = AddButton(StringResolver.GetString(-436480159));
			detailsButton.Click += (sender, e) => ShowDetails();
		}
		else
		{
			// Without diagnostics there is no details button and the copy and support links are
			// hidden.
			linkPanel.Visible = false;
		}
		if (showDetailsOnLoad)
		{
			ShowDetails();
		}
		if (title != null)
		{
			SetHeader(title, caption);
		}
		copyLink.Image = EmbeddedImages.GetEmbeddedImage7();
		supportLink.Image = EmbeddedImages.GetEmbeddedImage7();
		titleLabel.Image = EmbeddedImages.GetEmbeddedImage10();
		// The support link is hidden when no support URL is configured, because OnSupportLinkClick
		// would have nowhere to send the report.
		if (GetContext().GetProduct().GetSupportOptions().GetSupportUrl() == null)
		{
			supportLink.Visible = false;
		}
	}
	private void OnCloseClick(object sender, EventArgs e)
	{
		Finish(TaskOutcome.Success);
	}
	/// <summary>
	/// The report is built outside the try block, so errors from BuildErrorReport reach the caller.
	/// Clipboard failures are only logged, and the confirmation is skipped.
	/// </summary>
	internal void CopyErrors(bool showConfirmation)
	{
		string report = SupportUtility.BuildErrorReport(messageLabel.Text, errors, GetContext().GetProduct());
		try
		{
			ClipboardHelper.SetData(DataFormats.Text, report);
			if (showConfirmation)
			{
				ShowMessage(StringResolver.GetString(-436502250), StringResolver.GetString(-436502257), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}
		catch (Exception exc)
		{
			ErrorLog.ReportNonCritical(exc);
		}
	}
	private void OnCopyLinkClick(object sender, EventArgs e)
	{
		CopyErrors(true);
	}
	private void OnSupportLinkClick(object sender, EventArgs e)
	{
		string report = SupportUtility.BuildErrorReport(messageLabel.Text, errors, GetContext().GetProduct());
		try
		{
			// A false result from OpenUrl shows a warning message, while thrown exceptions are
			// only logged.
			if (!SupportBrowser.OpenUrl(GetContext().GetProduct().GetSupportOptions().GetSupportUrl(), null, StringFormatter.Format(StringResolver.GetString(-436480236), Array.Empty<object>()), report, null, null))
			{
				ShowMessage(StringResolver.GetString(-436502374), null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
		catch (Exception exc)
		{
			ErrorLog.ReportNonCritical(exc);
		}
	}
}
#endregion
#region NetworkSettings
internal sealed class NetworkSettings
{
	/// <summary>
	/// Loaded on first use. When the configuration has no matching section, an empty default
	/// section is stored, so GetSection never returns null.
	/// </summary>
	private static NetworkSection section;
	private static string dataFolder;
	/// <summary>
	/// Holds an IWebProxy, a plain object that means "looked up, none found", or null, which means
	/// "not looked up yet".
	/// </summary>
	private static object proxy;
	private NetworkSettings()
	{
	}
	/// <summary>
	/// Tri-state cache: -1 means not read yet, 1 means enabled and 0 means disabled.
	/// </summary>
	private static int proxyEnabled = -1;
	private static NetworkSection GetSection()
	{
		if (section == null)
		{
			lock (typeof(NetworkSettings))
			{
				section = ConfigurationManagerSection();
				if (section == null)
				{
					section = new NetworkSection();
				}
			}
		}
		return section;
	}
	private static NetworkSection ConfigurationManagerSection()
	{
		return System.Configuration.ConfigurationManager.GetSection(StringResolver.GetString(-436492242)) as NetworkSection;
	}
	/// <summary>
	/// A configured DataFolder takes precedence. Otherwise the folder is built under the common
	/// application data folder from the module name, a resolved separator and the environment name.
	/// The result is normalized and cached for later calls.
	/// </summary>
	public static string GetDataFolder()
	{
		if (dataFolder == null)
		{
			lock (typeof(NetworkSettings))
			{
				if (dataFolder == null)
				{
					string text = GetSection().DataFolder;
					string moduleName;
					string suffix = GetEnvironmentName(out moduleName);
					if (text == null)
					{
						text = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), moduleName + StringResolver.GetString(-436487912) + suffix);
					}
					text = SupportUtility.NormalizePath(text);
					dataFolder = text;
				}
			}
		}
		return dataFolder;
	}
	internal static string GetEnvironmentName(out string moduleName)
	{
		return devDept.Eyeshot.Environment.GetEnvironmentName(out moduleName);
	}
	/// <summary>
	/// The first call checks the configuration section and then the registry, first under the
	/// current user and then under the local machine. The outcome is cached, so later calls return
	/// it without a lookup.
	/// </summary>
	public static IWebProxy GetProxy()
	{
		if (proxy == null)
		{
			lock (typeof(NetworkSettings))
			{
				if (proxy == null)
				{
					RegistryKey registryKey;
					IWebProxy webProxy = null;
					webProxy = GetSection().Proxy;
					if (webProxy == null)
					{
						registryKey = null;
						try
						{
							using (new RegistryAccessScope())
							{
								registryKey = Registry.CurrentUser.OpenSubKey(StringResolver.GetString(-436490274));
								if (registryKey == null)
								{
									registryKey = Registry.LocalMachine.OpenSubKey(StringResolver.GetString(-436490274));
								}
								if (registryKey != null)
								{
									string server = registryKey.GetValue(StringResolver.GetString(-436490268)) as string;
									string user = registryKey.GetValue(StringResolver.GetString(-436490344)) as string;
									string domain = registryKey.GetValue(StringResolver.GetString(-436490358)) as string;
									string password = registryKey.GetValue(StringResolver.GetString(-436490306)) as string;
									// When the registry gives a server but no user, the user is
									// split out of the server address.
									if (user == null && server != null)
									{
										SupportUtility.SplitProxyAddress(server, out server, out user);
									}
									// A proxy is created from the registry only when a password
									// value is present.
									if (password != null)
									{
										return SupportUtility.CreateProxy(password, server, domain, user);
									}
								}
							}
						}
						finally
						{
							// The registry key is closed in the finally block, whether the lookup
							// returned early or fell through.
							registryKey?.Close();
						}
					}
					// The plain object marks a finished lookup, so the final "as IWebProxy" yields
					// null and the lookup is not repeated.
					proxy = (webProxy ?? new object());
				}
			}
		}
		return proxy as IWebProxy;
	}
	/// <summary>
	/// Assigns without taking the lock. Setting null makes the next GetProxy call repeat the
	/// lookup.
	/// </summary>
	public static void SetProxy(IWebProxy value)
	{
		proxy = value;
	}
	public static bool IsProxyEnabled()
	{
		if (proxyEnabled == -1)
		{
			lock (typeof(NetworkSettings))
			{
				if (proxyEnabled == -1)
				{
					proxyEnabled = (GetSection().ProxyEnabled ? 1 : 0);
				}
			}
		}
		return proxyEnabled == 1;
	}
	/// <summary>
	/// Not cached: each call reads the section.
	/// </summary>
	public static int GetTimeoutSeconds()
	{
		return GetSection().TimeoutSeconds;
	}
	internal static void SetProxyThreadSafe(IWebProxy value)
	{
		lock (typeof(NetworkSettings))
		{
			proxy = value;
		}
	}
	/// <summary>
	/// Rejects a null key and returns null when the section defines no proxy headers.
	/// </summary>
	public static string[] GetProxyHeaders(string key)
	{
		ArgumentCheck.NotNull(key, StringResolver.GetString(-436490413));
		if (GetSection().ProxyHeaders == null)
		{
			return null;
		}
		return GetSection().ProxyHeaders.GetValues(key);
	}
}
#endregion
#region ProductDescriptor
internal sealed class ProductDescriptor : INamedSource
{
	private readonly CanvasSurface canvas;
	private readonly string name;
	private readonly string edition;
	private readonly string publisher;
	private readonly IReadOnlyList<ProductLink> items;
	public ProductDescriptor(CanvasSurface canvas, string name, string edition, string publisher, IReadOnlyList<ProductLink> items)
	{
		this.canvas = canvas;
		this.name = name;
		this.edition = edition;
		this.publisher = publisher;
		// Items must not be null; the other arguments are stored as given.
		this.items = (items ?? throw new ArgumentNullException(StringResolver.GetString(-436569078)));
	}
	public string GetTitle()
	{
		return StringResolver.GetString(-436494078);
	}
	public CanvasSurface GetCanvas()
	{
		return canvas;
	}
	public string Name()
	{
		return name;
	}
	public string Edition()
	{
		return edition;
	}
	public string Publisher()
	{
		return publisher;
	}
	public IReadOnlyList<ProductLink> Items()
	{
		return items;
	}
	/// <summary>
	/// Scans links of kind 6 and skips null entries. It returns the first link whose platform is
	/// Windows, otherwise the URL of the last kind-6 link seen, or null if there is none. For
	/// example, [kind 6 Mac "a", kind 6 Linux "b"] gives "b", and adding a kind-6 Windows link "c"
	/// anywhere in the list gives "c".
	/// </summary>
	public string GetWindowsValue()
	{
		string value = null;
		foreach (ProductLink item in Items())
		{
			if (item != null && item.GetKind() == 6)
			{
				if (item.GetPlatform() == CmapPlatform.Windows)
				{
					return item.GetUrl();
				}
				value = item.GetUrl();
			}
		}
		return value;
	}
}
#endregion
#region ByteChainExtensions
internal static class ByteChainExtensions
{
	/// <summary>
	/// A key stored for the binding that is already a T is returned directly. Otherwise, a stored
	/// Expression is evaluated into a T with the writer. Any other outcome returns false with value
	/// set to default.
	/// </summary>
	internal static bool TryResolve<T>(this LinkRecord record, Binding binding, IPageWriter writer, out T value) where T : IKey
	{
		value = default(T);
		IKey key;
		if (record.TryGet(binding, out key) && key is T)
		{
			value = (T)key;
			return true;
		}
		Expression expression = key as Expression;
		return expression != null && ExpressionResolver.TryEvaluate<T>(expression, writer, out value);
	}
	/// <summary>
	/// Runs the encoders in order, each taking the previous output, the source record and its own
	/// index. With two encoders the result is E1(E0(value, src, 0), src, 1), and with none the
	/// original bytes come back unchanged.
	/// </summary>
	public static IReadOnlyList<byte> ApplyTransforms(this ByteSequence sequence, IMeshBuilder builder)
	{
		IReadOnlyList<IByteEncoder> encoders = builder.GetEncoders(sequence.Source());
		IReadOnlyList<byte> data = sequence.GetValue();
		for (int i = 0; i < encoders.Count; i++)
		{
			data = encoders[i].Encode(data, sequence.Source(), i);
		}
		return data;
	}
	/// <summary>
	/// Same encoder chain as the overload above, but the provider chooses the encoders using the
	/// writer as well.
	/// </summary>
	internal static IReadOnlyList<byte> ApplyTransforms(this ByteSequence sequence, IEntityProvider provider, IPageWriter writer)
	{
		IReadOnlyList<IByteEncoder> encoders = provider.GetEncoders(sequence.Source(), writer);
		IReadOnlyList<byte> data = sequence.GetValue();
		for (int i = 0; i < encoders.Count; i++)
		{
			data = encoders[i].Encode(data, sequence.Source(), i);
		}
		return data;
	}
}
#endregion
#region SixDecimalRecord
internal sealed class SixDecimalRecord : IDocumentStore
{
	public const string Symbol = "d1";
	private readonly decimal value1;
	private readonly decimal value2;
	private readonly decimal value3;
	private readonly decimal value4;
	private readonly decimal value5;
	private readonly decimal value6;
	public SixDecimalRecord(decimal a, decimal b, decimal c, decimal d, decimal e, decimal f)
	{
		value1 = a;
		value2 = b;
		value3 = c;
		value4 = d;
		value5 = e;
		value6 = f;
	}
	public string GetName()
	{
		return StringResolver.GetString(-436626044);
	}
	public decimal Value1()
	{
		return value1;
	}
	public decimal Value2()
	{
		return value2;
	}
	public decimal Value3()
	{
		return value3;
	}
	public decimal Value4()
	{
		return value4;
	}
	public decimal Value5()
	{
		return value5;
	}
	public decimal Value6()
	{
		return value6;
	}
	public void Load(IEntityEditor editor)
	{
	}
	/// <summary>
	/// Writes the six values with a separator between each pair and ends with the sixth value
	/// followed by the record name.
	/// </summary>
	public void Save(Stream stream)
	{
		Serializer.WriteDecimal(stream, Value1());
		Serializer.WriteSeparator(stream);
		Serializer.WriteDecimal(stream, Value2());
		Serializer.WriteSeparator(stream);
		Serializer.WriteDecimal(stream, Value3());
		Serializer.WriteSeparator(stream);
		Serializer.WriteDecimal(stream, Value4());
		Serializer.WriteSeparator(stream);
		Serializer.WriteDecimal(stream, Value5());
		Serializer.WriteSeparator(stream);
		Serializer.WriteDecimalAndSuffix(stream, Value6(), GetName());
	}
	public override string ToString()
	{
		// The resolved format receives the six values followed by the name as its seventh
		// argument.
		return string.Format(StringResolver.GetString(-436627364), new object[7]
		{
			Value1(),
			Value2(),
			Value3(),
			Value4(),
			Value5(),
			Value6(),
			GetName()
		});
	}
}
#endregion
#region ByteSequence
internal sealed class ByteSequence : IKeyedValue<IReadOnlyList<byte>>, IKey, IEquatable<IKey>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly LinkRecord source;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IReadOnlyList<byte> value;
	/// <summary>
	/// Both the source record and the bytes are required.
	/// </summary>
	public ByteSequence(LinkRecord a, IReadOnlyList<byte> b)
	{
		source = (a ?? throw new ArgumentNullException(StringResolver.GetString(-436602881)));
		value = (b ?? throw new ArgumentNullException(StringResolver.GetString(-436602904)));
	}
	public LinkRecord Source()
	{
		return source;
	}
	public IReadOnlyList<byte> GetValue()
	{
		return value;
	}
	/// <summary>
	/// Two sequences are equal when they are the same instance, or when their sources are equal and
	/// their bytes match in count and at every index. Other IKey types never match.
	/// </summary>
	public bool Equals(IKey other)
	{
		if ((object)this == (object)other)
		{
			return true;
		}
		if (!(other is ByteSequence sequence))
		{
			return false;
		}
		if (!Source().Equals(sequence.Source()))
		{
			return false;
		}
		if (GetValue().Count != sequence.GetValue().Count)
		{
			return false;
		}
		for (int i = 0; i < GetValue().Count; i++)
		{
			if (GetValue()[i] != sequence.GetValue()[i])
			{
				return false;
			}
		}
		return true;
	}
	public override string ToString()
	{
		return string.Format(StringResolver.GetString(-436602987), GetValue().Count, Source());
	}
}
#endregion
