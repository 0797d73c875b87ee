/*
 * Listens for raw HID input from multi-axis controllers (HID usage page 1, usage 8) and turns it
 * into 3D-mouse events on a devDept.Eyeshot.Environment. The constructor registers the target
 * window for that usage, and callers then pass window messages to HandleMessage, which forwards
 * only 0xFF messages to ProcessRawInput. ProcessRawInput reads the raw input header and looks the
 * sending device up in DeviceTable. When the handle is unknown it first calls EnumerateDevices to
 * fill the table, then parses the HID report and raises a move, button-down or button-up event.
 * The nested structs mirror native memory layouts read with Marshal.PtrToStructure, so their field
 * order and sizes must not change.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using devDept.Eyeshot.Control.Mouse3D;

#region class MouseInput

internal sealed class MouseInput
{
    /// <summary>
    /// One record of the list returned by GetRawInputDeviceList. EnumerateDevices uses its
    /// marshaled size as the stride between records, so the handle-then-type layout must match the
    /// native list entry; DeviceType 2 marks a HID device.
    /// </summary>
    internal struct RawInputDeviceEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr DeviceHandle;		// HANDLE - handle to the raw input device.
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int DeviceType;			// DWORD - type of device the input is coming from.
    }

    #region User32 APIs

    /// <summary>
    /// EnumerateDevices calls this twice: first with a null buffer to learn the device count, then
    /// with a buffer of count times entry size to fill it. A return of 0 on the first call is
    /// treated as success.
    /// </summary>
    [DllImport("User32.dll")]
    private static extern uint GetRawInputDeviceList(IntPtr pRawInputDeviceList, ref uint uiNumDevices,
        uint cbSize);

    /// <summary>
    /// uiCommand selects what is returned. With a null pData only pcbSize is filled, which
    /// EnumerateDevices uses to size its buffer before the second call.
    /// </summary>
    [DllImport("User32.dll")]
    private static extern uint GetRawInputDeviceInfo(IntPtr hDevice, uint uiCommand, IntPtr pData,
        ref uint pcbSize);

    /// <summary>
    /// Registers the usages whose input the target window will receive; cbSize must be the
    /// marshaled size of one RawInputDeviceRegistration, not of the array.
    /// </summary>
    [DllImport("User32.dll")]
    private static extern bool RegisterRawInputDevices(RawInputDeviceRegistration[] pRawInputDevice, uint uiNumDevices,
        uint cbSize);

    /// <summary>
    /// ProcessRawInput uses this in two steps: a call with a null pData reports the needed size,
    /// and a second call copies the data and returns the byte count, which is compared with the
    /// expected size to detect a short read.
    /// </summary>
    [DllImport("User32.dll")]
    private static extern uint GetRawInputData(IntPtr hRawInput, uint uiCommand,
        IntPtr pData, ref uint pcbSize, uint cbSizeHeader);

    #endregion

    /// <summary>
    /// Maps a device handle (IntPtr) to its DeviceInfo. EnumerateDevices adds to it and never adds
    /// a handle twice; ProcessRawInput reads it to tag each event with the device that sent it.
    /// </summary>
    public Hashtable DeviceTable = new Hashtable();

    /// <summary>
    /// Initializes a new instance of the <see cref="MouseInput"/> class.
    /// </summary>
    /// <param name="handle">Window that receives the input.</param>
    public MouseInput(IntPtr handle)
    {
        // A single registration entry: usage page 1 with usage 8 is the HID multi-axis controller
        // usage, the same pair IsDesired checks, and Target routes the input to the given window.
        var rid = new RawInputDeviceRegistration[1];
        rid[0].UsagePage = 0x01;
        rid[0].Usage = 0x08;
        rid[0].Flags = 0x00000100;
        rid[0].Target = handle;

        // A failed registration surfaces as an ApplicationException with a localized message, so
        // any instance that finishes construction has registered successfully.
        bool result = RegisterRawInputDevices(rid, (uint) rid.Length, (uint) Marshal.SizeOf(rid[0]));
        if (!result)
        {
            throw new ApplicationException(Res.GetString(CultureInfo.CurrentUICulture, Res.Names.ErrorRegisteringMouse3DDevice));
        }
    }

    /// <summary>
    /// Scans all raw input devices and adds each HID device that IsDesired accepts and whose handle
    /// is not yet in DeviceTable. It returns how many were added by this call, not the table size,
    /// so a second call with no new hardware returns 0; it throws ApplicationException when the
    /// first count query fails.
    /// </summary>
    public int EnumerateDevices()
    {
        int device_count = 0;
        // result-code of called functions
        uint res;
        // buffer-size for expected results
        uint buf_size;
        // counts total amount of available devices
        uint dev_count = 0;

        // get size of RawInputDeviceEntry
        buf_size = (uint) Marshal.SizeOf(typeof(RawInputDeviceEntry));

        // get number of attached devices
        res = GetRawInputDeviceList(IntPtr.Zero, ref dev_count, buf_size);

        // Only a zero result from the count query is accepted; any other value falls through to
        // the exception at the end of the method.
        if (res == 0) // all right, no error
        {
            // allocate memory to receive list with length dev_count
            IntPtr raw_input_list = Marshal.AllocHGlobal((int) (buf_size*dev_count));

            // return input devices into raw_input_list
            GetRawInputDeviceList(raw_input_list, ref dev_count, buf_size);

            // iterate through every device
            for (int i = 0; i < dev_count; i++)
            {
                // device_string will hold the name of the device
                string device_string;
                // size of devices entry in raw_input_list
                uint entry_size = 0;

                // Each record sits buf_size bytes after the previous one; for example, if the
                // entry marshals to 16 bytes, the record for i = 2 is read at offset 32.
                var rid_list = (RawInputDeviceEntry) Marshal.PtrToStructure(
                    new IntPtr(((raw_input_list.ToInt64() + (buf_size*i)))), typeof(RawInputDeviceEntry));

                // get size of devices entry in raw_input_list
                GetRawInputDeviceInfo(rid_list.DeviceHandle, 0x20000007, IntPtr.Zero, ref entry_size);

                // check non-empty entry
                if (entry_size > 0)
                {
                    // reserve memory for entry in raw_input_list
                    var p_name_buffer = Marshal.AllocHGlobal((int) entry_size);

                    // return entry into p_name_buffer
                    GetRawInputDeviceInfo(rid_list.DeviceHandle, 0x20000007, p_name_buffer, ref entry_size);

                    // The buffer filled by this command is read as a null-terminated ANSI string,
                    // the device name.
                    device_string = Marshal.PtrToStringAnsi(p_name_buffer);

                    // RIM_TYPEHID = 2
                    if (rid_list.DeviceType == 2)
                    {
                        // got one
                        var devInfo = new DeviceInfo();
                        // Receives the device info block; only its HID fields are checked
                        // afterwards.
                        var rid = new HidDeviceInfo();

                        int struct_size = Marshal.SizeOf(rid);
                        // Size must hold the struct's own marshaled size before the call, because
                        // the same value is passed as the buffer size and the block states its
                        // size to the API.
                        rid.Size = struct_size;

                        // reserve memory for returned stuct
                        var p_struct_buffer = Marshal.AllocHGlobal(struct_size);

                        // The struct is copied into unmanaged memory so that the Size field is
                        // already in the buffer when the info command fills in the rest.
                        Marshal.StructureToPtr(rid, p_struct_buffer, true);
                        var struct_size_u = (uint) struct_size;
                        GetRawInputDeviceInfo(rid_list.DeviceHandle, 0x2000000B, p_struct_buffer,
                            ref struct_size_u);
                        // The filled buffer is read back; VendorId, UsagePage and Usage are the
                        // fields IsDesired tests.
                        rid = (HidDeviceInfo) Marshal.PtrToStructure(p_struct_buffer,
                            typeof(HidDeviceInfo));

                        // The name is taken from the same buffer as device_string, so devInfo
                        // carries both the name and the handle that ProcessRawInput uses as the
                        // lookup key.
                        devInfo.DeviceName = Marshal.PtrToStringAnsi(p_name_buffer);
                        devInfo.DeviceHandle = rid_list.DeviceHandle;

                        // check if the device is a 3D mouse
                        if (this.IsDesired(rid) && !DeviceTable.Contains(rid_list.DeviceHandle))
                        {
                            // count amount of available devices
                            device_count++;
                            // add found device into table
                            DeviceTable.Add(rid_list.DeviceHandle, devInfo);
                        }

                        // The struct buffer is freed before the next record. The name buffer below
                        // is freed for every device that reported a non-zero name size, HID or
                        // not.
                        Marshal.FreeHGlobal(p_struct_buffer);
                    } // try next entry in raw_input_list
                    Marshal.FreeHGlobal(p_name_buffer);
                }
            }
            // The list buffer is freed only after the loop, because every rid_list record is read
            // from it by offset.
            Marshal.FreeHGlobal(raw_input_list);
            return device_count;
        }
        throw new ApplicationException(Res.GetString(CultureInfo.CurrentUICulture, Res.Names.ErrorScanningForMouse3DDevice));
    }

    /// <summary>
    /// Accepts a device when its vendor id equals 1133 and it reports usage page 1 and usage 8, the
    /// same usage pair registered in the constructor; EnumerateDevices does not add other HID
    /// devices.
    /// </summary>
    bool IsDesired(HidDeviceInfo rid)
    {
        return rid.VendorId == 1133 && rid.UsagePage == 1 && rid.Usage == 8;
    }

    /// <summary>
    /// Get input from Mouse3D generating event
    /// </summary>
    /// <param name="iMessage"></param>
    /// <param name="lParam"></param>
    /// <param name="environment"></param>
    public void ProcessRawInput(int iMessage, IntPtr lParam, devDept.Eyeshot.Environment environment)
    {
        // Scan Header
        uint dwSize = 0;
        // The first call has a null buffer, so it only stores in dwSize the number of bytes the
        // header command needs.
        GetRawInputData(lParam, 0x10000005, IntPtr.Zero, ref dwSize, (uint) Marshal.SizeOf(typeof(RawInputHeader)));
        // The outer finally frees this buffer on every path, including the early returns below.
        var dwSizeTemp = Marshal.AllocHGlobal((int) dwSize);
        try
        {
            // The second call copies the header; its return value is the number of bytes copied.
            var res = GetRawInputData(lParam, 0x10000005, dwSizeTemp, ref dwSize,
                (uint) Marshal.SizeOf(typeof(RawInputHeader)));

            // A copy of a different length than the size just reported ends processing with no
            // event raised.
            if (dwSizeTemp == IntPtr.Zero || res != dwSize)
            {
                return;
            }

            // The header gives the input type, the size of the whole input block and the handle of
            // the sending device.
            var header = (RawInputHeader) Marshal.PtrToStructure(dwSizeTemp, typeof(RawInputHeader));

            if (header.EventType != 2)
            {
                return;
            } // RIM_TYPEHID = 2

            DeviceInfo deviceInfo = null;
            // Known handles are served from the table; an unknown handle triggers a full rescan.
            if (DeviceTable.Contains(header.DeviceHandle))
            {
                deviceInfo = (DeviceInfo) DeviceTable[header.DeviceHandle];
            }
            else
            {
                // Rescanning adds any newly attached matching device. If the sender is still not
                // in the table, the Hashtable indexer yields null and the events below carry a
                // null DeviceInfo.
                EnumerateDevices();
                deviceInfo = (DeviceInfo) DeviceTable[header.DeviceHandle];
            }

            // Now we go back to get the data input.
            var buffer = Marshal.AllocHGlobal(header.DataSize);
            try
            {
                // DataSize from the header serves as both the buffer size and the byte count the
                // input command must return.
                uint blockSize = (uint) header.DataSize;
                // The input command copies the header followed by the HID data; a result that
                // differs from DataSize skips parsing.
                if (buffer != IntPtr.Zero && GetRawInputData(lParam, 0x10000003, buffer, ref blockSize,
                        (uint) Marshal.SizeOf(typeof(RawInputHeader))) == header.DataSize)
                {
                    // The HID data starts right after the header. Its two 32-bit fields are
                    // skipped, and the next byte is taken as the report type that chooses the
                    // layout below.
                    var rawHID = (RawReportHeader) Marshal.PtrToStructure(
                        new IntPtr((buffer.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader)))),
                        typeof(RawReportHeader));

                    // Report types other than 1, 2 and 3 fall through without raising an event.
                    switch (rawHID.ReportType)
                    {
                        case 1:
                            {
                                // Decides by block size. Fifteen extra bytes is exactly two 4-byte
                                // fields, the report-type byte and six translation bytes, so only
                                // a translation report fits; any other size for type 1 is read as
                                // a combined report with six rotation bytes after the translation
                                // bytes.
                                if (header.DataSize == Marshal.SizeOf(typeof(RawInputHeader)) + 15)
                                {
                                    // TranslationReport overlays the HID data from the same offset
                                    // as RawReportHeader, so its three reserved fields line up
                                    // with the two 32-bit fields and the report-type byte.
                                    var rawHIDTranslation = (TranslationReport) Marshal.PtrToStructure(
                                        new IntPtr((buffer.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader)))),
                                        typeof(TranslationReport));
                                    // The six raw bytes are passed to TranslationVector unchanged;
                                    // combining them into axis values is left to that type.
                                    var translationVector = new TranslationVector(
                                        rawHIDTranslation.TranslationByte0, rawHIDTranslation.TranslationByte1,
                                        rawHIDTranslation.TranslationByte2, rawHIDTranslation.TranslationByte3,
                                        rawHIDTranslation.TranslationByte4, rawHIDTranslation.TranslationByte5);

                                    environment.RaiseMouse3DMove(this, new MoveEventArgs(deviceInfo, translationVector));
                                }
                                else
                                {
                                    // MotionReport uses the same layout, with six rotation bytes
                                    // following the six translation bytes.
                                    var rawHIDTranslationRotation = (MotionReport) Marshal.PtrToStructure(
                                        new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader))),
                                        typeof(MotionReport));

                                    var translationVector = new TranslationVector(
                                        rawHIDTranslationRotation.TranslationByte0, rawHIDTranslationRotation.TranslationByte1,
                                        rawHIDTranslationRotation.TranslationByte2, rawHIDTranslationRotation.TranslationByte3,
                                        rawHIDTranslationRotation.TranslationByte4, rawHIDTranslationRotation.TranslationByte5);

                                    var rotationVector = new RotationVector(
                                        rawHIDTranslationRotation.RotationByte0, rawHIDTranslationRotation.RotationByte1,
                                        rawHIDTranslationRotation.RotationByte2, rawHIDTranslationRotation.RotationByte3,
                                        rawHIDTranslationRotation.RotationByte4, rawHIDTranslationRotation.RotationByte5);

                                    // One event carries both vectors, so a combined report
                                    // produces a single move event rather than two.
                                    environment.RaiseMouse3DMove(this, new MoveEventArgs(deviceInfo, translationVector,
                                        rotationVector));
                                }
                            }
                            break;
                        case 2:
                            {
                                // A type 2 report carries rotation only, with its six bytes in the
                                // position that translation takes in a type 1 report.
                                var rawHillRotation = (RotationReport) Marshal.PtrToStructure(
                                    new IntPtr((buffer.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader)))),
                                    typeof(RotationReport));

                                var rotationVector = new RotationVector(
                                    rawHillRotation.RotationByte0, rawHillRotation.RotationByte1,
                                    rawHillRotation.RotationByte2, rawHillRotation.RotationByte3,
                                    rawHillRotation.RotationByte4, rawHillRotation.RotationByte5);

                                environment.RaiseMouse3DMove(this, new MoveEventArgs(deviceInfo, rotationVector));
                            }
                            break;
                        case 3:
                            {
                                // ButtonReport reads four button bytes after the same leading
                                // fields.
                                var rawHIDButton =
                                    (ButtonReport) Marshal.PtrToStructure(
                                        new IntPtr((buffer.ToInt64() + Marshal.SizeOf(typeof(RawInputHeader)))),
                                        typeof(ButtonReport));

                                var buttonMask = new ButtonMask(rawHIDButton.ButtonByte0, rawHIDButton.ButtonByte1,
                                    rawHIDButton.ButtonByte2,
                                    rawHIDButton.ButtonByte3);

                                // A Pressed value of 0 is raised as button up and any other value
                                // as button down; the whole mask goes with either event.
                                if (buttonMask.Pressed == 0)
                                {
                                    environment.RaiseMouse3DButtonUp(this, new ButtonEventArgs(deviceInfo, buttonMask));
                                }
                                else
                                {
                                    environment.RaiseMouse3DButtonDown(this, new ButtonEventArgs(deviceInfo, buttonMask));
                                }
                            }
                            break;
                    }
                }
            }
            finally
            {
                // This inner finally frees the data buffer even when parsing or an event handler
                // throws; the outer one then frees the header buffer.
                Marshal.FreeHGlobal(buffer);
            }
        }
        finally
        {
            Marshal.FreeHGlobal(dwSizeTemp);
        }
    }

    /// <summary>
    /// Every message other than 0xFF is ignored; for that message, lParam (the raw input handle) is
    /// passed on to ProcessRawInput.
    /// </summary>
    public void HandleMessage(int iMessage, IntPtr lParam, devDept.Eyeshot.Environment environment)
    {
        if (iMessage != 0xFF) // 0xff ~ WM_INPUT
        {
            return;
        }

        ProcessRawInput(iMessage, lParam, environment); // got one! get the change
    }

    #region InputData Structure and APIs

    /// <summary>
    /// Mirrors the header at the front of each raw input block. Its marshaled size is both the
    /// offset to the HID data and the header size passed to GetRawInputData, so changing a field
    /// shifts every report read.
    /// </summary>
    internal struct RawInputHeader
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int EventType;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int DataSize;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr DeviceHandle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved;
    }

    /// <summary>
    /// Reads only the report type: two 32-bit fields come before the byte that ProcessRawInput
    /// switches on.
    /// </summary>
    internal struct RawReportHeader
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved0;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved1;
        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte ReportType;
    }

    /// <summary>
    /// Layout passed in an array to RegisterRawInputDevices; the constructor fills one entry.
    /// </summary>
    internal struct RawInputDeviceRegistration
    {
        [MarshalAs(UnmanagedType.U2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort UsagePage;	// USHORT	- Toplevel collection UsagePage.
        [MarshalAs(UnmanagedType.U2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort Usage;	    // USHORT	- Toplevel collections Usage.
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;		// DWORD	- Mode flag that specifies how to interpret the information provided by UsagePage and Usage.
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Target;	    // HWND		- Handle to the target window. If NULL it follows keyboard focus.
    }

    /// <summary>
    /// Device info block filled by GetRawInputDeviceInfo. Size and DeviceType form its header,
    /// followed by the HID vendor, product, version and usage fields; the reserved fields extend
    /// the buffer past the HID fields.
    /// </summary>
    internal struct HidDeviceInfo
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Size;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int DeviceType;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int VendorId;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int ProductId;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int VersionNumber;
        [MarshalAs(UnmanagedType.U2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public short UsagePage;
        [MarshalAs(UnmanagedType.U2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public short Usage;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved0;
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved1;
    }

    /// <summary>
    /// Its fields span 15 bytes: two 32-bit fields, the report-type byte and six translation bytes.
    /// ProcessRawInput matches this length against the block size to tell a translation report from
    /// a MotionReport.
    /// </summary>
    internal struct TranslationReport
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved0;

        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte0;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte3;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte4;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte5;
    }

    /// <summary>
    /// A translation report extended by six rotation bytes, 21 bytes of fields in all.
    /// </summary>
    internal struct MotionReport
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved0;

        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte0;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte3;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte4;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte TranslationByte5;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte0;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte3;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte4;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte5;
    }

    /// <summary>
    /// Has the same leading fields as TranslationReport, with six rotation bytes where the
    /// translation bytes would be.
    /// </summary>
    internal struct RotationReport
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved0;

        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte0;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte3;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte4;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte RotationByte5;
    }

    internal struct HeaderWords
    {
        [MarshalAs(UnmanagedType.U2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort FirstWord;

        [MarshalAs(UnmanagedType.U2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort SecondWord;
    }

    /// <summary>
    /// Four button bytes follow the shared leading fields; together they form the ButtonMask.
    /// </summary>
    internal struct ButtonReport
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved0;

        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte ButtonByte0;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte ButtonByte1;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte ButtonByte2;

        [MarshalAs(UnmanagedType.U1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte ButtonByte3;
    }

    internal struct IntPair
    {
        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int First;

        [MarshalAs(UnmanagedType.U4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Second;
    }

    #endregion
}

#endregion
