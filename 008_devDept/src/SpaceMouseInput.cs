/*
 * Turns Windows raw input from multi-axis HID controllers into Mouse3D move and button events on a
 * devDept Workspace. The constructor registers a window for raw input. EnumerateDevices fills the
 * Devices table with recognised controllers, keyed by raw device handle. ProcessRawInput is then
 * called with each raw input handle. It reads the header, looks up or re-enumerates the device,
 * reads the full report, and dispatches on the report's first byte to the move or button handling.
 * Button presses for keys that have an opposite view share one 500 ms timer, so a quick press and
 * a held press raise different keys.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Eyeshot.Control.Mouse3D;
using System.Collections;
using devDept.Eyeshot.Control;
using System.Windows;
using System.Timers;

/// <summary>
/// Not thread-safe on its own: the timer callback and the input handlers share the t and vt fields,
/// and the callback hands its work to the WPF dispatcher.
/// </summary>
internal sealed class SpaceMouseInput
{
	/// <summary>
	/// One-shot timer for the pending press of a key that has an opposite view; while it is
	/// enabled, that press is still undecided.
	/// </summary>
	private System.Timers.Timer t;
	/// <summary>
	/// Virtual key of the pending press, raised by HandleButtonTimeElapsed if the release arrives
	/// before the timer fires.
	/// </summary>
	private virtualKey vt;

	/// <summary>
	/// Maps raw device handle (IntPtr) to DeviceInfo; this class only adds entries and checks
	/// Contains first, so a handle appears once.
	/// </summary>
	public Hashtable Devices = new Hashtable();

	#region WinApi

	//to get the count of the devices connected to the host 
	[DllImport("user32.dll")]
	static extern uint GetRawInputDeviceList(IntPtr pRawInputDeviceList, ref uint uiNumDevices, uint cbSize);

	//to get info about the device 
	[DllImport("user32.dll")]
	static extern uint GetRawInputDeviceInfo(IntPtr hDevice, uint uiCommand, IntPtr pData, ref uint pcbSize);

	//to register for receiving RawInput Msgs 
	[DllImport("user32.dll")]
	static extern bool RegisterRawInputDevices(RawDeviceRegistration[] pRawInputDevices, uint uiNumDevices, uint cbSize);

	//to get the RawInput data 
	[DllImport("user32.dll")]
	static extern uint GetRawInputData(IntPtr hRawInput, uint uiCommand, IntPtr pData, ref uint pcbSize, uint cbSizeHeader);

	#endregion WinApi

	#region Structs

	[StructLayout(LayoutKind.Sequential)]
	internal struct HidUsagePair
	{
		[MarshalAs(UnmanagedType.U2)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ushort UsagePage;
		[MarshalAs(UnmanagedType.U2)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ushort Usage;
	}

	/// <summary>
	/// Mirrors the Win32 RAWINPUTHEADER; the report payload that the other structs read starts
	/// right after Marshal.SizeOf of this struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RawInputHeader
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int EventType; // Type of the raw input (RIM_TYPEMOUSE,...)
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwSize; // Givs the size of the structure
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr hDevice; // Handle to the device that generated the event
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int WParam;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct RawInputExtra
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int PrimaryValue;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int SecondaryValue;
	}

	/// <summary>
	/// Read at the payload start: two 4-byte counts, then bRawData is the first report byte, which
	/// ProcessRawInput uses as the report type.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct HidReportHeader
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwSizHid; // byte size of each report
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwCount; // number of input packed
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte bRawData; // the raw input data, as byte array
	}

	/// <summary>
	/// Overlays the payload: Sequence and Tick sit on the size and count fields, Reserved on the
	/// report type byte, then twelve single-byte axis values follow.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct MotionReport
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Sequence;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Tick;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Reserved;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TransX;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TransY;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TransZ;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TransRx;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TransRy;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TransRz;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotX;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotY;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotZ;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotRx;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotRy;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotRz;
	}

	/// <summary>
	/// Same overlay as the other reports; Pressed is the fourth payload byte after the two counts
	/// and the type byte, and zero means release.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct ButtonReport
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Index;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Tick;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte ReportId;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Pressed;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte ButtonState;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte ButtonFlags;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte ExtraFlags;
	}

	/// <summary>
	/// Overlays the payload for report type 0x02: two counts, the type byte in ReportId, then six
	/// single-byte axis values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct RotationReport
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int RotationSequence;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int RotationTick;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte ReportId;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte AxisX;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte AxisY;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte AxisZ;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte AngleX;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte AngleY;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte AngleZ;
	}

	/// <summary>
	/// Mirrors RID_DEVICE_INFO with its HID member; cbSize must hold the struct size before
	/// GetRawInputDeviceInfo is called with RIDI_DEVICEINFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct RawDeviceInfo
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int cbSize; // Size
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwType; // Type of device
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwVendorId;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwProductId;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwVersionNumber;
		[MarshalAs(UnmanagedType.U2)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public short usUsagePage;
		[MarshalAs(UnmanagedType.U2)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public short usUsage;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwNumberOfButtons;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Reserved2;
	}

	/// <summary>
	/// Mirrors the Win32 RAWINPUTDEVICE passed to RegisterRawInputDevices.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RawDeviceRegistration
	{
		[MarshalAs(UnmanagedType.U2)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public UInt16 usUsagePage;
		[MarshalAs(UnmanagedType.U2)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public UInt16 usUsage;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Flags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr TargetWindow;
	}

	/// <summary>
	/// Mirrors RAWINPUTDEVICELIST; its marshalled size is the stride used to walk the device list
	/// buffer.
	/// </summary>
	internal struct RawDeviceListItem
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr hDevice;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int dwType;
	};

	/// <summary>
	/// Used when the payload is exactly 15 bytes: 4+4 count bytes, the type byte in Padding, then
	/// six single-byte values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct TranslationReport
	{
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Sequence;
		[MarshalAs(UnmanagedType.U4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int ReportTick;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte Padding;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TranslationX;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TranslationY;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte TranslationZ;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotationX;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotationY;
		[MarshalAs(UnmanagedType.U1)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public byte RotationZ;
	}

	#endregion Structs

	/// <summary>
	/// Registers handle for multi-axis controller input; with RIDEV_INPUTSINK the window gets input
	/// even when it is not in the foreground.
	/// </summary>
	public SpaceMouseInput(IntPtr handle)
	{
		RawDeviceRegistration[] inpDevice = new RawDeviceRegistration[1];
		inpDevice[0].usUsagePage = 0x01; // TLP_GENERIC_HID
		inpDevice[0].usUsage = 0x08;    // TLP_MULTI_AXIS_CONTROLLER
		inpDevice[0].Flags = 1 << 8;    //RIDEV_INPUTSINK
		inpDevice[0].TargetWindow = handle;

		// Failure throws, so an instance only exists once registration succeeded.
		if (RegisterRawInputDevices(inpDevice, (uint)inpDevice.Length, (uint)Marshal.SizeOf(inpDevice[0])) == false)
			throw (new ApplicationException("failed to register raw device(s)."));
	}

	/// <summary>
	/// Adds recognised controllers to Devices and returns how many were new on this call, not the
	/// total; e.g. a second call with no new hardware returns 0.
	/// </summary>
	public int EnumerateDevices()
	{
		const int RIM_TYPEHID = 2;
		const uint RIDI_DEVICENAME = 0x20000007;
		const uint RIDI_DEVICEINFO = 0x2000000b;
		int added = 0;

		uint deviceCount = 0;
		int dwSize = (Marshal.SizeOf(typeof(RawDeviceListItem)));

		// First call, with a null buffer, only reports the device count and returns 0 on success;
		// any other result falls through to the throw at the end.
		if (GetRawInputDeviceList(IntPtr.Zero, ref deviceCount, (uint)dwSize) == 0)
		{
			// Buffer holds deviceCount items of dwSize bytes each; with zero devices the loop does
			// not run and 0 is returned.
			IntPtr pRawInputDeviceList = Marshal.AllocHGlobal((int)(dwSize * deviceCount));
			GetRawInputDeviceList(pRawInputDeviceList, ref deviceCount, (uint)dwSize);

			for (int i = 0; i < deviceCount; i++)
			{
				uint pcbSize = 0;
				// Item i starts at byte dwSize * i from the start of the buffer.
				RawDeviceListItem rid = (RawDeviceListItem)Marshal.PtrToStructure(new IntPtr((pRawInputDeviceList.ToInt64() + (dwSize * i))), typeof(RawDeviceListItem));

				//get the buffer size
				GetRawInputDeviceInfo(rid.hDevice, RIDI_DEVICENAME, IntPtr.Zero, ref pcbSize);

				// A device whose name size comes back as 0 is skipped without allocating.
				if (pcbSize > 0)
				{
					//allocate buffer
					IntPtr pData = Marshal.AllocHGlobal((int)pcbSize);

					//get the device name
					GetRawInputDeviceInfo(rid.hDevice, RIDI_DEVICENAME, pData, ref pcbSize);

					string deviceName = Marshal.PtrToStringAnsi(pData);

					// Only HID entries are queried for vendor and usage; other types just have
					// their name buffer freed.
					if (rid.dwType == RIM_TYPEHID)
					{
						DeviceInfo deviceInfo = new DeviceInfo();
						RawDeviceInfo di = new RawDeviceInfo();
						int diSize = Marshal.SizeOf(di);
						di.cbSize = diSize;
						IntPtr infoBuffer = Marshal.AllocHGlobal(diSize);
						Marshal.StructureToPtr(di, infoBuffer, true);
						uint size = (uint)diSize;
						// uint.MaxValue signals failure; both buffers are freed before moving to
						// the next device, since the frees further down would be skipped.
						if (GetRawInputDeviceInfo(rid.hDevice, RIDI_DEVICEINFO, infoBuffer, ref size) == uint.MaxValue)
						{
							Marshal.FreeHGlobal(infoBuffer);
							Marshal.FreeHGlobal(pData);
							continue;
						}
						di = (RawDeviceInfo)Marshal.PtrToStructure(infoBuffer, typeof(RawDeviceInfo));
						deviceInfo.DeviceName = Marshal.PtrToStringAnsi(pData);
						deviceInfo.DeviceHandle = rid.hDevice;
						// The Contains check keeps repeated enumeration from throwing on
						// Hashtable.Add for a handle already stored.
						if (IsSpaceMouse(di) && !Devices.Contains(rid.hDevice))
						{
							added++;
							Devices.Add(rid.hDevice, deviceInfo);
						}

						Marshal.FreeHGlobal(infoBuffer);
					}
					Marshal.FreeHGlobal(pData);
				}
			}

			Marshal.FreeHGlobal(pRawInputDeviceList);

			return added;
		}

		throw (new ApplicationException("failed to get total device(s)."));
	}

	/// <summary>
	/// Accepts only devices from one of two vendor ids whose usage page and usage match the values
	/// registered in the constructor (0x01 and 0x08).
	/// </summary>
	private bool IsSpaceMouse(RawDeviceInfo hidInfo)
	{
		if (hidInfo.dwVendorId == 0x046D || hidInfo.dwVendorId == 0x256F)
			if (hidInfo.usUsagePage == 0x01)
				return hidInfo.usUsage == 0x08;

		return false;
	}

	/// <summary>
	/// Re-enumerates before counting, so a newly attached controller counts, and handles stored
	/// earlier still count as well.
	/// </summary>
	internal bool HasDevices()
	{
		EnumerateDevices();
		return Devices.Count > 0;
	}

	/// <summary>
	/// Scales the first six entries in place and returns the same array, so it needs at least six
	/// elements; e.g. 100 with SpeedFactor 2 gives 100 * 0.000125 * 2 = 0.025.
	/// </summary>
	private static float[] GetZoomStaticSpeed(float[] components, Workspace w)
	{
		for (int i = 0; i < 6; i++)
		{
			components[i] *= 0.000125f * (float)w.Mouse3D.SpeedFactor;
		}
		return components;
	}

	/// <summary>
	/// Runs on release. If the press timer is still enabled, the release beat the 500 ms timeout,
	/// so it stops the timer and raises ButtonDown with the stored key. Otherwise it raises
	/// ButtonUp.
	/// </summary>
	private void HandleButtonTimeElapsed(Button button, Workspace w, DeviceInfo di)
	{
		// A null timer counts as not enabled. A one-shot timer disables itself once it has fired,
		// so a late release takes the ButtonUp path.
		if (t?.Enabled ?? false)
		{
			t.Stop();
			w.RaiseMouse3DButtonDown(this, new ButtonEventArgs(di, button) { VirtualKey = vt });
		}
		else
			w.RaiseMouse3DButtonUp(this, new ButtonEventArgs(di, button));
	}

	/// <summary>
	/// The mapping runs one way only: V3DkTop gives V3DkBottom, but V3DkBottom and every unlisted
	/// key give V3DkInvalid.
	/// </summary>
	private static virtualKey GetOppositeVirtualKey(virtualKey virtualKey)
	{
		switch (virtualKey)
		{
			case virtualKey.V3DkTop:
				return virtualKey.V3DkBottom;
			case virtualKey.V3DkFront:
				return virtualKey.V3DkBack;
			case virtualKey.V3DkRight:
				return virtualKey.V3DkLeft;
			case virtualKey.V3DkRollCw:
				return virtualKey.V3DkRollCcw;
			case virtualKey.V3DkCustomView1Loader:
				return virtualKey.V3DkCustomView1Saver;
			case virtualKey.V3DkCustomView2Loader:
				return virtualKey.V3DkCustomView2Saver;
			case virtualKey.V3DkCustomView3Loader:
				return virtualKey.V3DkCustomView3Saver;
			case virtualKey.V3DkIso1:
				return virtualKey.V3DkIso2;
			default:
				return virtualKey.V3DkInvalid;
		}
	}

	/// <summary>
	/// True only for keys listed in GetOppositeVirtualKey, which are the keys that get the timed
	/// press handling.
	/// </summary>
	private static bool IsOneButtonOnlyView(virtualKey virtualKey)
	{
		return GetOppositeVirtualKey(virtualKey) != virtualKey.V3DkInvalid;
	}

	/// <summary>
	/// Builds the callback run when the timer fires: it raises ButtonDown with the opposite of the
	/// pressed key, e.g. V3DkFront held past 500 ms raises V3DkBack.
	/// </summary>
	private Action NotifyButtonDownAction(Workspace w, DeviceInfo di, Button button, ButtonEventArgs args)
	{
		return () => w.RaiseMouse3DButtonDown(this, new ButtonEventArgs(di, button) { VirtualKey = GetOppositeVirtualKey(args.VirtualKey) });
	}

	/// <summary>
	/// Elapsed runs on a thread-pool thread, so the event is marshalled onto the WPF dispatcher; if
	/// Application.Current is null, nothing is raised.
	/// </summary>
	private ElapsedEventHandler NotifyIfButtonFire(Workspace w, DeviceInfo di, Button button, ButtonEventArgs args)
	{
		return (s, e) => Application.Current?.Dispatcher.Invoke(NotifyButtonDownAction(w, di, button, args));
	}

	/// <summary>
	/// args is built only to read the virtual key the library assigns to this button; the events
	/// raised use fresh ButtonEventArgs.
	/// </summary>
	private void NotifyButtonDown(Button button, Workspace w, DeviceInfo di, bool reverse)
	{
		ButtonEventArgs args = new ButtonEventArgs(di, button);
		// Reverse reports raise the opposite key at once; a key with no opposite is raised as
		// V3DkInvalid.
		if (reverse)
			w.RaiseMouse3DButtonDown(this, new ButtonEventArgs(di, button) { VirtualKey = GetOppositeVirtualKey(args.VirtualKey) });
		else
		{
			// A new press replaces any pending timer, so only the latest timed press can still
			// fire.
			if (IsOneButtonOnlyView(args.VirtualKey))
			{
				t?.Stop();
				t?.Dispose();
				vt = args.VirtualKey;
				// AutoReset false makes the timer fire once, 500 ms after the press.
				t = new System.Timers.Timer(500) { AutoReset = false };
				t.Elapsed += NotifyIfButtonFire(w, di, button, args);
				t.Start();
			}
			else
				w.RaiseMouse3DButtonDown(this, new ButtonEventArgs(di, button));
		}

	}

	/// <summary>
	/// Reads the ButtonReport right after the header and sends a zero Pressed byte to release
	/// handling, anything else to press handling.
	/// </summary>
	private void HandleRawButton(IntPtr p, Workspace w, DeviceInfo devInfo, bool reverse)
	{
		ButtonReport rawButton = (ButtonReport)Marshal.PtrToStructure(new IntPtr(p.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader))), typeof(ButtonReport));

		//button press or release
		Button button = new Button(rawButton.Pressed,
			rawButton.ButtonState,
			rawButton.ButtonFlags,
			rawButton.ExtraFlags);

		if (button.Pressed == 0)
			//Button Release
			HandleButtonTimeElapsed(button, w, devInfo);
		else
			//Button Press
			NotifyButtonDown(button, w, devInfo, reverse);
	}

	/// <summary>
	/// Only a paramNumber of 0xff is processed; any other value is ignored.
	/// </summary>
	public void HandleRawInput(int paramNumber, IntPtr paramRawInput, Workspace w)
	{
		if (paramNumber == 0xff)
			ProcessRawInput(paramNumber, paramRawInput, w);
	}

	/// <summary>
	/// Reads one raw input event in two steps, first the header and then the whole packet, and
	/// raises the matching Workspace event. Every early return still frees both buffers in the
	/// finally block.
	/// </summary>
	public void ProcessRawInput(int paramNumber, IntPtr paramRawInput, Workspace w)
	{
		const uint RID_INPUT = 0x10000003;
		const uint RID_HEADER = 0x10000005;
		uint size = 0;

		// Called with a null buffer, this only writes the header size into size.
		GetRawInputData(paramRawInput, RID_HEADER, IntPtr.Zero, ref size, (uint)Marshal.SizeOf(typeof(RawInputHeader)));

		IntPtr pData = Marshal.AllocHGlobal((int)size);
		IntPtr pRawHid = IntPtr.Zero;

		try
		{
			// Stops unless the allocation worked and the copy returned exactly the expected byte
			// count.
			if (pData == IntPtr.Zero ||
			GetRawInputData(paramRawInput, RID_HEADER, pData, ref size, (uint)Marshal.SizeOf(typeof(RawInputHeader))) != size)
				return;

			RawInputHeader rih = (RawInputHeader)Marshal.PtrToStructure(pData, typeof(RawInputHeader));

			// Only HID events go on; 2 is the same value as RIM_TYPEHID in EnumerateDevices.
			if (rih.EventType != 2)
				return;

			// Set for every HID event, before the device is recognised.
			w.mouseInputType = mouseInputType.Space;

			DeviceInfo info = null;

			// Unknown handles trigger a re-enumeration. If the device is still not a recognised
			// controller, the Hashtable indexer returns null and info stays null.
			if (Devices.Contains(rih.hDevice))
				info = (DeviceInfo)Devices[rih.hDevice];
			else
			{
				EnumerateDevices();
				info = (DeviceInfo)Devices[rih.hDevice];
			}

			// dwSize from the header is the full packet size, header included.
			pRawHid = Marshal.AllocHGlobal(rih.dwSize);

			uint size2 = (uint)rih.dwSize;

			// The packet is used only if exactly dwSize bytes were copied.
			if (pRawHid == IntPtr.Zero ||
				GetRawInputData(paramRawInput, RID_INPUT, pRawHid, ref size2, (uint)Marshal.SizeOf(typeof(RawInputHeader))) != rih.dwSize)
				return;

			// Reads the report type byte, 8 bytes into the payload after the size and count
			// fields.
			byte type = ((HidReportHeader)(Marshal.PtrToStructure(new IntPtr(pRawHid.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader))), typeof(HidReportHeader)))).bRawData;

			switch (type)
			{
				case 0x01:// translation
					// A 15-byte payload carries translation only; e.g. 8 count bytes + 1 type byte
					// + 6 axis bytes = 15. Any other size is read as a combined MotionReport.
					if (rih.dwSize == Marshal.SizeOf(typeof(RawInputHeader)) + 15)
					{
						// Only the first three translation components are scaled; the rotation
						// slots are passed as zero.
						TranslationReport mt = (TranslationReport)Marshal.PtrToStructure(new IntPtr(pRawHid.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader))), typeof(TranslationReport));
						TranslationVector trans = new TranslationVector(mt.TranslationX, mt.TranslationY, mt.TranslationZ, mt.RotationX, mt.RotationY, mt.RotationZ);
						w.RaiseMouse3DMove(this, new MoveEventArgs(info, trans, GetZoomStaticSpeed(new float[] { trans.X, trans.Y, trans.Z, 0, 0, 0 }, w)));
					}
					else
					{
						// Translation and rotation come in one packet, and all six scaled
						// components go into a single move event.
						MotionReport m = (MotionReport)Marshal.PtrToStructure(new IntPtr(pRawHid.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader))), typeof(MotionReport));
						TranslationVector trans2 = new TranslationVector(m.TransX, m.TransY, m.TransZ, m.TransRx, m.TransRy, m.TransRz);
						RotationVector rot = new RotationVector(m.RotX, m.RotY, m.RotZ, m.RotRx, m.RotRy, m.RotRz);

						float[] eng = new float[] { trans2.X, trans2.Y, trans2.Z, rot.X, rot.Y, rot.Z };
						w.RaiseMouse3DMove(this, new MoveEventArgs(info, trans2, rot, GetZoomStaticSpeed(eng, w)));
					}
					break;
				case 0x02://rotation
					// Rotation-only report: the first three slots are zero and the last three are
					// scaled rotation values.
					RotationReport sr = (RotationReport)Marshal.PtrToStructure(new IntPtr(pRawHid.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader))), typeof(RotationReport));

					RotationVector rot2 = new RotationVector(sr.AxisX, sr.AxisY, sr.AxisZ, sr.AngleX, sr.AngleY, sr.AngleZ);
					w.RaiseMouse3DMove(this, new MoveEventArgs(info, rot2, GetZoomStaticSpeed(new float[] { 0, 0, 0, rot2.X, rot2.Y, rot2.Z }, w)));
					break;
				// Report types 0x1c and 0x1d both carry button data; only 0x1d takes the reverse
				// path that raises the opposite key at once.
				case 0x1c:
					HandleRawButton(pRawHid, w, info, false);
					break;
				case 0x1d:
					HandleRawButton(pRawHid, w, info, true);
					break;
			}
		}
		finally
		{
			// FreeHGlobal with IntPtr.Zero does nothing, so pRawHid can be freed even when the
			// method returned before allocating it.
			Marshal.FreeHGlobal(pData);
			Marshal.FreeHGlobal(pRawHid);
		}
	}
}
