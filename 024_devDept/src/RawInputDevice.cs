/*
 * Reads motion and button reports from multi-axis HID controllers through the Windows raw input
 * API and raises them as Mouse3D events on an Eyeshot Workspace. The constructor registers a
 * window for raw input. The host then passes each window message to HandleMessage, which reads the
 * raw data, finds the sending device in Devices (enumerating again if it is unknown) and
 * dispatches on the report id. Motion reports are scaled and raised as move events. Button reports
 * go through a start/end pair that can hold a key-down behind a 500 ms one-shot timer, so a long
 * press fires a paired alternate key instead. The timer and the last pressed key are instance
 * state shared by the press and release handlers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Mouse3D;

/// <summary>
/// Class to handle 3D mouse devices through raw input
/// </summary>
internal sealed partial class RawInputDevice
{
	const int WM_INPUT = 0x00FF;
	const int RIDEV_INPUTSINK = 0x00000100;
	const int RID_INPUT = 0x10000003;
	const int RIDI_DEVICEINFO = 0x2000000b;
	const int RIDI_DEVICENAME = 0x20000007;
	const int RID_HEADER = 0x10000005;
	const int RIM_TYPEMOUSE = 0; // Mouse
	const int RIM_TYPEKEYBOARD = 1; // Keyboard
	const int RIM_TYPEHID = 2; // 3Dconnexion

	/// <summary>
	/// IsSupportedDevice accepts this vendor id and one other, and both must also report the
	/// generic desktop page with usage 8.
	/// </summary>
	const UInt16 VENDOR_ID_3DCONNEXION = 0x46D;
	const UInt16 USAGE_PAGE_GENERIC_DESKTOP = 0x1;
	const UInt16 USAGE_GENERIC_DESKTOP_MOUSE = 0x8;

	/// <summary>
	/// One-shot hold timer for the current press of a key that has an alternate. It is still
	/// Enabled only while the press is shorter than 500 ms.
	/// </summary>
	System.Timers.Timer timespan;
	/// <summary>
	/// The key that started the hold timer, raised as a normal key-down if the button is released
	/// before the timer fires.
	/// </summary>
	devDept.Eyeshot.Control.Mouse3D.virtualKey lastVirtualKeyDown;

	/// <summary>
	/// Maps each raw device handle to its DeviceInfo. Entries are added by EnumerateDevices, and
	/// the shown code never removes them.
	/// </summary>
	public Hashtable Devices = new Hashtable();

	/// <summary>
	/// Class to handle 3D mouse devices through raw input
	/// </summary>
	/// <param name="target">Handle to the window where events will be fired</param>
	public RawInputDevice(IntPtr target)
	{
		// Register raw input device, so we can get data
		RawInputDeviceDescriptor[] rid = new RawInputDeviceDescriptor[1];
		// With this flag the window gets WM_INPUT for the device even while another window has
		// focus.
		rid[0].Flags = RIDEV_INPUTSINK;		// Receive data even when the window isn't focused
		rid[0].UsagePage = USAGE_PAGE_GENERIC_DESKTOP;	// DirectInput usage page (1 = Generic Desktop Controls)
		rid[0].Usage = USAGE_GENERIC_DESKTOP_MOUSE;		// DirectInput usage (8 = Multi-axis controller
		rid[0].TargetWindow = target;

		// The size argument tells the API the descriptor layout it should expect. A failed
		// registration throws, and no instance is created.
		if (!RegisterRawInputDevices(rid, Convert.ToUInt32(rid.Length), Convert.ToUInt32(Marshal.SizeOf(rid[0]))))
			throw (new ApplicationException());
	}

	/// <summary>
	/// Query for the currently connected 3D Mouse and its properties.
	/// </summary>
	/// <returns>Number of 3D Mouse devices newly found.</returns>
	public int EnumerateDevices()
	{
		// Enumeration adds only supported devices that are not yet in Devices, and returns how
		// many it added. Calling it again is harmless: known handles are skipped, so a second call
		// with nothing new plugged in returns 0.
		uint numDevices     = 0            ;
		int  rawInputSize   = 0            ;
		IntPtr buffer       = IntPtr.Zero  ;
		int  deviceCount    = 0            ;
		rawInputSize = Marshal.SizeOf(typeof(DeviceListItem));

		// Call the function once to get the number of devices.
		if (GetRawInputDeviceList(IntPtr.Zero, ref numDevices, Convert.ToUInt32(rawInputSize)) != 0)
			throw (new ApplicationException());

		// Get the raw input devices
		buffer = Marshal.AllocHGlobal((int)(rawInputSize*numDevices));
		// The second call fills the buffer with numDevices entries of rawInputSize bytes, read
		// below at offset rawInputSize * c.
		GetRawInputDeviceList(buffer, ref numDevices, Convert.ToUInt32(rawInputSize));

		for (int c = 0; c < numDevices; c++)
		{
			// Get the type of the current RID
			uint size = 0;

			DeviceListItem rid = (DeviceListItem)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + rawInputSize * c), typeof(DeviceListItem));
			// A call with a null buffer only stores the byte count of the device name in size. A
			// size of 0 skips the device.
			GetRawInputDeviceInfo(rid.DeviceHandle, RIDI_DEVICENAME, IntPtr.Zero, ref size);

			if (size > 0)
			{
				IntPtr rawBuffer = Marshal.AllocHGlobal((int)size);
				GetRawInputDeviceInfo(rid.DeviceHandle, RIDI_DEVICENAME, rawBuffer, ref size);
				string deviceName = Marshal.PtrToStringAnsi(rawBuffer);

				if (rid.DeviceType == RIM_TYPEHID)
				{
					DeviceInfo m_info = new DeviceInfo();
					RawDeviceInfo rdi = new RawDeviceInfo();
					// The native call needs the Size field set to the structure size before it
					// runs, so the struct is written to unmanaged memory with Size already filled
					// in.
					int cbSize = Marshal.SizeOf(rdi);
					rdi.Size = cbSize;
					IntPtr bufferPtr = Marshal.AllocHGlobal(cbSize);
					Marshal.StructureToPtr(rdi, bufferPtr, true);
					uint size2 = (uint)cbSize;
					// A return of uint.MaxValue means the info could not be read. Both buffers are
					// freed before the device is skipped, because continue jumps past the frees at
					// the end of the loop body.
					if (GetRawInputDeviceInfo(rid.DeviceHandle, RIDI_DEVICEINFO, bufferPtr, ref size2) == uint.MaxValue)
					{
						Marshal.FreeHGlobal(bufferPtr);
						Marshal.FreeHGlobal(rawBuffer);
						continue;
					}
					else
					{
						rdi = (RawDeviceInfo)Marshal.PtrToStructure(bufferPtr, typeof(RawDeviceInfo));
						m_info.DeviceName = Marshal.PtrToStringAnsi(rawBuffer);
						m_info.DeviceHandle = rid.DeviceHandle;

						// A device counts as newly found only if it passes the vendor/usage filter
						// and its handle is not already a key.
						if (IsSupportedDevice(rdi) && !Devices.Contains(rid.DeviceHandle))
						{
							deviceCount++;
							Devices.Add(rid.DeviceHandle, m_info);
						}

						Marshal.FreeHGlobal(bufferPtr);
					}
				}

				Marshal.FreeHGlobal(rawBuffer);
			}
		}

		Marshal.FreeHGlobal(buffer);

		return deviceCount;
	}

	bool IsSupportedDevice(RawDeviceInfo a)
	{
		// Both the vendor id and the usage page/usage pair must match. Any other device gives
		// false.
		if ((a.VendorId == VENDOR_ID_3DCONNEXION || a.VendorId == 0x256F))   // Supported vendor ids are 0x46D (1133) and 0x256F (9583)
			if (a.UsagePage == USAGE_PAGE_GENERIC_DESKTOP)
				return a.Usage == USAGE_GENERIC_DESKTOP_MOUSE;
		return false;
	}

	internal bool HasDevices()
	{
		// Re-enumerates on every call, so a device plugged in since the last call is counted.
		// Count includes every device found so far.
		EnumerateDevices();

		return Devices.Count > 0;
	}

	static float[] ApplyMouse3DConfiguration(float[] lData, Workspace workspace)
	{
		// Scales all six values in place by 0.000125 times SpeedFactor, and the same array is
		// returned. For example, a raw axis value of 400 with SpeedFactor 2 becomes 400 × 0.00025
		// = 0.1.
		for (int i = 0; i < 6; i++)
			lData[i] *= 0.000125f * (float)workspace.Mouse3D.SpeedFactor;

		return lData;
	}

	void Mouse3DButtonEventEnd(Button button, Workspace workspace, DeviceInfo info)
	{
		// If the hold timer is still running, the button went up within 500 ms. The timer is
		// cancelled and only a key-down with the original key is raised, with no key-up. After the
		// timer has fired, or for keys without an alternate, a key-up is raised.
		if (timespan?.Enabled ?? false)
		{
			timespan.Stop();
			workspace.RaiseMouse3DButtonDown(this, new ButtonEventArgs(info, button) { VirtualKey = lastVirtualKeyDown });
		}
		else
			workspace.RaiseMouse3DButtonUp(this, new ButtonEventArgs(info, button));
	}

	/// <summary>
	/// Pairs each key with its alternate, for example V3DkTop gives V3DkBottom. Any key without a
	/// pair gives V3DkInvalid, which ContainsVirtualKey reads as "no alternate".
	/// </summary>
	static virtualKey GetVirtualKeyToFire(virtualKey virtualKey)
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

	static bool ContainsVirtualKey(virtualKey virtualKey)
	{
		return GetVirtualKeyToFire(virtualKey)!=virtualKey.V3DkInvalid;
	}

	/// <summary>
	/// Builds the action the hold timer runs: a key-down carrying the alternate of the key pressed.
	/// </summary>
	Action Mouse3DEvent(Workspace workspace, DeviceInfo info, Button button, ButtonEventArgs args)
	{
		return delegate
		{
			workspace.RaiseMouse3DButtonDown(this, new ButtonEventArgs(info, button)
			{
				VirtualKey = GetVirtualKeyToFire(args.VirtualKey)
			});
		};
	}

	System.Timers.ElapsedEventHandler Mouse3DEvent_Elapsed(Workspace workspace, DeviceInfo info, Button button, ButtonEventArgs args)
	{
		// System.Timers.Timer raises Elapsed on a thread-pool thread, so the event is marshalled
		// through workspace.Invoke before it is raised.
		return (sender, e) => workspace.Invoke(Mouse3DEvent(workspace, info, button, args));
	}

	/// <summary>
	/// Three cases. Postponed reports (id 0x1d) raise the alternate key at once, or the original
	/// key if it has no alternate. A key with an alternate starts a fresh 500 ms timer. Any other
	/// key raises key-down at once. For example, holding V3DkTop for 600 ms raises V3DkBottom at
	/// 500 ms and then key-up on release, while a 200 ms tap raises V3DkTop.
	/// </summary>
	void Mouse3DButtonEventStart(Button button, Workspace workspace, DeviceInfo info, bool postpone)
	{
		ButtonEventArgs args = new ButtonEventArgs(info, button);

		if (postpone)
			workspace.RaiseMouse3DButtonDown(this, new ButtonEventArgs(info, button)
			{
				VirtualKey = ContainsVirtualKey(args.VirtualKey) ? GetVirtualKeyToFire(args.VirtualKey) : args.VirtualKey
			});
		else if (ContainsVirtualKey(args.VirtualKey))
		{
			// A press that arrives while an earlier timer is pending cancels that timer, so at
			// most one deferred key-down can fire.
			timespan?.Stop();
			timespan?.Dispose();

			lastVirtualKeyDown = args.VirtualKey;
			timespan = new System.Timers.Timer(500) { AutoReset = false };
			timespan.Elapsed += Mouse3DEvent_Elapsed(workspace, info, button, args);
			timespan.Start();
		}
		else
			workspace.RaiseMouse3DButtonDown(this, new ButtonEventArgs(info, button));
	}

	void RAWINPUT_MouseEvent(IntPtr lParam, Workspace workspace, DeviceInfo info, bool postpone)
	{
		// Get button state
		RawMouseReport pHID = (RawMouseReport)Marshal.PtrToStructure(new IntPtr(lParam.ToInt64() + Marshal.SizeOf(typeof(RawDeviceListEntry))), typeof(RawMouseReport));
		Button button = new Button(pHID.ButtonA, pHID.ButtonB, pHID.ButtonC, pHID.ButtonD);

		// A report whose Button has Pressed equal to 0 is handled as a release. Any other value is
		// handled as a press.
		if (button.Pressed == 0)
			Mouse3DButtonEventEnd(button, workspace, info);
		else
			Mouse3DButtonEventStart(button, workspace, info, postpone);
	}

	/// <summary>
	/// This method could be called from inside the realizations WndProc method
	/// </summary>
	/// <param name="nInputCode">Message code from WndProc</param>
	/// <param name="target">Raw message handle</param>
	/// <param name="workspace">Workspace where events will be fired</param>
	public void HandleMessage(int nInputCode, IntPtr target, Workspace workspace)
	{
		// 0xff is the value of WM_INPUT. Every other message is ignored.
		if (nInputCode == 0xff)
			ExecuteTask_RAWINPUT_MouseEvent(nInputCode, target, workspace);
	}

	void ExecuteTask_RAWINPUT_MouseEvent(int nInputCode, IntPtr target, Workspace workspace)
	{
		int headerSize = Marshal.SizeOf(typeof(RawDeviceListEntry));
		uint size = 0;

		// A first call without a buffer only reports the size of the whole input.
		GetRawInputData(target, RID_INPUT, IntPtr.Zero, ref size, Convert.ToUInt32(headerSize));
		// A size of 0 means there is no data to read.
		if (size == 0)
			return;

		IntPtr buffer = Marshal.AllocHGlobal((int)size);

		try
		{
			// If the API copied a different number of bytes than it reported, the report is
			// dropped.
			if (GetRawInputData(target, RID_INPUT, buffer, ref size, Convert.ToUInt32(headerSize)) != size)
				return;

			RawDeviceListEntry header = (RawDeviceListEntry)Marshal.PtrToStructure(buffer, typeof(RawDeviceListEntry));

			// Only HID input is handled. Mouse and keyboard input registered elsewhere passes
			// through untouched.
			if (header.Type != RIM_TYPEHID)
				return;

			// A device plugged in after the last enumeration is picked up here.
			if (!Devices.Contains(header.DeviceHandle))
				EnumerateDevices();

			DeviceInfo info = (DeviceInfo)Devices[header.DeviceHandle];
			// Devices that fail the vendor filter are never added, so they end here even after
			// re-enumeration.
			if (info == null)
				return;

			RawReportHeader report = (RawReportHeader)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + headerSize), typeof(RawReportHeader));

			// The axes follow the report id as 16-bit values.
			int data = headerSize + (int)Marshal.OffsetOf(typeof(RawReportHeader), "ReportId") + 1;
			float[] values = new float[6];

			switch (report.ReportId)
			{
				case 0x01: // translation; a 13-byte report carries the rotation too
					// For example, a report with id 1 and Kind 13 gives six int16 values read at
					// data, data+2, …, data+10. With a smaller Kind, only the three translation
					// slots are filled and the rotation slots stay 0.
					int axes = report.Kind >= 13 ? 6 : 3;
					for (int i = 0; i < axes; i++)
						values[i] = Marshal.ReadInt16(buffer, data + 2 * i);
					workspace.RaiseMouse3DMove(this, new MoveEventArgs(ApplyMouse3DConfiguration(values, workspace)));
					break;
				case 0x02: // rotation
					// Rotation fills slots 3 to 5, so the translation slots stay 0 in the raised
					// event.
					for (int i = 0; i < 3; i++)
						values[3 + i] = Marshal.ReadInt16(buffer, data + 2 * i);
					workspace.RaiseMouse3DMove(this, new MoveEventArgs(ApplyMouse3DConfiguration(values, workspace)));
					break;
				case 0x1c:
					RAWINPUT_MouseEvent(buffer, workspace, info, false);
					break;
				case 0x1d:
					RAWINPUT_MouseEvent(buffer, workspace, info, true);
					break;
			}
		}
		finally
		{
			// The buffer is freed on every path, including the early returns inside the try.
			Marshal.FreeHGlobal(buffer);
		}
	}

	// Platform Invoke

	[DllImport("user32.dll", PreserveSig = true, SetLastError = true)]
	static extern uint GetRawInputDeviceList(IntPtr pRawInputDeviceList, ref uint uiNumDevices, uint cbSize);

	[DllImport("user32.dll", PreserveSig = true, SetLastError = true)]
	static extern uint GetRawInputDeviceInfo(IntPtr hDevice, uint uiCommand, IntPtr pData, ref uint pcbSize);

	[DllImport("user32.dll", PreserveSig = true, SetLastError = true)]
	static extern bool RegisterRawInputDevices(RawInputDeviceDescriptor[] pRawInputDevice, uint uiNbDevices, uint cbSize);

	[DllImport("user32.dll", PreserveSig = true, SetLastError = true)]
	static extern uint GetRawInputData(IntPtr hRawInput, uint uiCommand, IntPtr pData, ref uint pcbSize, uint cbSizeHeader);

	// Native structures

	internal struct Point2Int
	{
		[MarshalAs(UnmanagedType.U4)]
		public int X;
		[MarshalAs(UnmanagedType.U4)]
		public int Y;
	}

	internal struct Point2UShort
	{
		[MarshalAs(UnmanagedType.U2)]
		public ushort Low;
		[MarshalAs(UnmanagedType.U2)]
		public ushort High;
	}

	/// <summary>
	/// Field order and sizes must match the native descriptor that RegisterRawInputDevices reads,
	/// because the array is marshalled to it directly.
	/// </summary>
	internal struct RawInputDeviceDescriptor
	{
		[MarshalAs(UnmanagedType.U2)]
		public ushort UsagePage;
		[MarshalAs(UnmanagedType.U2)]
		public ushort Usage;
		[MarshalAs(UnmanagedType.U4)]
		public int Flags;
		public IntPtr TargetWindow;
	}

	/// <summary>
	/// Read from just past the raw input header. Its four button bytes are passed to Button.
	/// </summary>
	internal struct RawMouseReport
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Type;
		[MarshalAs(UnmanagedType.U4)]
		public int Size;
		[MarshalAs(UnmanagedType.U1)]
		public byte ReportId;
		[MarshalAs(UnmanagedType.U1)]
		public byte ButtonA;
		[MarshalAs(UnmanagedType.U1)]
		public byte ButtonB;
		[MarshalAs(UnmanagedType.U1)]
		public byte ButtonC;
		[MarshalAs(UnmanagedType.U1)]
		public byte ButtonD;
	}

	internal struct DeviceListItem
	{
		public IntPtr DeviceHandle;
		[MarshalAs(UnmanagedType.U4)]
		public int DeviceType;
	}

	/// <summary>
	/// Only Kind and ReportId are read. The offset of ReportId also fixes where the axis data
	/// starts.
	/// </summary>
	internal struct RawReportHeader
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Kind;
		[MarshalAs(UnmanagedType.U4)]
		public int Length;
		[MarshalAs(UnmanagedType.U1)]
		public byte ReportId;
	}

	internal struct RawMouseFullReport
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Kind;
		[MarshalAs(UnmanagedType.U4)]
		public int Length;
		[MarshalAs(UnmanagedType.U1)]
		public byte ReportId;
		public byte Flags;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button1;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button2;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button3;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button4;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button5;
	}

	/// <summary>
	/// Receives the HID device info. Size must be set before the query, and VendorId, UsagePage and
	/// Usage drive IsSupportedDevice.
	/// </summary>
	internal struct RawDeviceInfo
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Size;
		[MarshalAs(UnmanagedType.U4)]
		public int Type;
		[MarshalAs(UnmanagedType.U4)]
		public int VendorId;
		[MarshalAs(UnmanagedType.U4)]
		public int ProductId;
		[MarshalAs(UnmanagedType.U4)]
		public int VersionNumber;
		[MarshalAs(UnmanagedType.U2)]
		public short UsagePage;
		[MarshalAs(UnmanagedType.U2)]
		public short Usage;
		[MarshalAs(UnmanagedType.U4)]
		public int ButtonCount;
		[MarshalAs(UnmanagedType.U4)]
		public int Reserved;
	}

	/// <summary>
	/// Mirrors the raw input header. Its marshalled size is the offset to every report, and
	/// DeviceHandle is the key into Devices.
	/// </summary>
	internal struct RawDeviceListEntry
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Type;
		[MarshalAs(UnmanagedType.U4)]
		public int Count;
		public IntPtr DeviceHandle;
		public int WParam;
	}

	internal struct RawAxisReport
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Kind;
		[MarshalAs(UnmanagedType.U4)]
		public int Length;
		[MarshalAs(UnmanagedType.U1)]
		public byte ReportId;
		[MarshalAs(UnmanagedType.U1)]
		public byte Axis1;
		[MarshalAs(UnmanagedType.U1)]
		public byte Axis2;
		[MarshalAs(UnmanagedType.U1)]
		public byte Axis3;
		[MarshalAs(UnmanagedType.U1)]
		public byte Axis4;
		[MarshalAs(UnmanagedType.U1)]
		public byte Axis5;
		[MarshalAs(UnmanagedType.U1)]
		public byte Axis6;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button1;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button2;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button3;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button4;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button5;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button6;
	}

	internal struct RawButtonReport
	{
		[MarshalAs(UnmanagedType.U4)]
		public int Kind;
		[MarshalAs(UnmanagedType.U4)]
		public int Length;
		[MarshalAs(UnmanagedType.U1)]
		public byte ReportId;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button1;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button2;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button3;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button4;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button5;
		[MarshalAs(UnmanagedType.U1)]
		public byte Button6;
	}
}	// end of class RawInputDevice
