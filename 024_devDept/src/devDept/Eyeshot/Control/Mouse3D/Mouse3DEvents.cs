using System;

namespace devDept.Eyeshot.Control.Mouse3D
{
    /// <summary>
    /// The keys of a 3D mouse, in the numbering the device's driver reports them.
    /// </summary>
    public enum virtualKey
    {
        V3DkNotAssigned = -1,
        V3DkInvalid = 0,
        V3DkMenu = 1,
        V3DkFit = 2,
        V3DkTop = 3,
        V3DkLeft = 4,
        V3DkRight = 5,
        V3DkFront = 6,
        V3DkBottom = 7,
        V3DkBack = 8,
        V3DkRollCw = 9,
        V3DkRollCcw = 10,
        V3DkIso1 = 11,
        V3DkIso2 = 12,
        V3Dk1 = 13,
        V3Dk2 = 14,
        V3Dk3 = 15,
        V3Dk4 = 16,
        V3Dk5 = 17,
        V3Dk6 = 18,
        V3Dk7 = 19,
        V3Dk8 = 20,
        V3Dk9 = 21,
        V3Dk10 = 22,
        V3DkEsc = 23,
        V3DkAlt = 24,
        V3DkShift = 25,
        V3DkCtrl = 26,
        V3DkRotate = 27,
        V3DkPanzoom = 28,
        V3DkDominant = 29,
        V3DkPlus = 30,
        V3DkMinus = 31,
        V3DkSpinCw = 32,
        V3DkSpinCcw = 33,
        V3DkTiltCw = 34,
        V3DkTiltCcw = 35,
        V3DkCustomView1Loader = 36,
        V3DkCustomView2Loader = 37,
        V3DkCustomView3Loader = 38,
        V3DkCustomView1Saver = 39,
        V3DkCustomView2Saver = 40,
        V3DkCustomView3Saver = 41
    }

    /// <summary>
    /// A key of the 3D mouse went down or up.
    /// </summary>
    public class ButtonEventArgs : EventArgs
    {
        public ButtonEventArgs(DeviceInfo device, Button button)
        {
            Device = device;
            Button = button;

            // Bit n of the report stands for key n + 1; with no bit set (a release) the key stays
            // not assigned.
            for (int i = 0; i < 32; i++)
            {
                if ((button.Pressed & (1 << i)) != 0)
                {
                    VirtualKey = (virtualKey)(i + 1);
                    break;
                }
            }
        }

        /// <summary>The device the key belongs to.</summary>
        public DeviceInfo Device { get; }

        /// <summary>The key state the device reported.</summary>
        public Button Button { get; }

        /// <summary>The key the press stands for.</summary>
        public virtualKey VirtualKey { get; set; } = virtualKey.V3DkNotAssigned;
    }

    /// <summary>
    /// The 3D mouse moved: translation X, Y, Z then rotation X, Y, Z as the device reports them.
    /// </summary>
    public class MoveEventArgs : EventArgs
    {
        public MoveEventArgs(float[] values)
        {
            Values = values;
        }

        public float[] Values { get; }
    }

    /// <summary>
    /// A connected 3D mouse.
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceName;

        public IntPtr DeviceHandle;
    }

    /// <summary>
    /// The key state of a 3D mouse report: one bit per key, from the four bytes of the report.
    /// </summary>
    public class Button
    {
        public Button(byte first, byte second, byte third, byte fourth)
        {
            Pressed = first | (second << 8) | (third << 16) | (fourth << 24);
        }

        /// <summary>Keys down; 0 when all are up.</summary>
        public int Pressed { get; }
    }

    public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

    public delegate void MoveEventHandler(object sender, MoveEventArgs e);
}
