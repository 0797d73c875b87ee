using System;
using System.Drawing;
using devDept.Eyeshot;
using Microsoft.Win32;

namespace devDept.Graphics
{
    /// <summary>
    /// What a viewport control and its render context share about the graphics device: what the
    /// user asked for (hardware acceleration, anti-aliasing, Direct3D 9.3 level), what the device
    /// gave (hardware acceleration, full-scene anti-aliasing and its samples), the window handle and
    /// size, and whether the last paint failed.
    /// </summary>
    public class ControlData
    {
        private static int instanceCount;

        /// <summary>Material of entities that have none, shaded in the mid gray of the default scene.</summary>
        public Material DefaultMaterial = new Material("Default", Color.FromArgb(180, 180, 180));

        /// <summary>Material written for entities that have none when a scene is exported shaded.</summary>
        public static readonly Material DefaultMaterialShaded = new Material("DefaultShaded", Color.FromArgb(150, 150, 150));

        public ControlData()
        {
            InstanceId = System.Threading.Interlocked.Increment(ref instanceCount).ToString();
            UseShaders = true;
            ShadersHqrMainSwitch = true;
        }

        /// <summary>Number of this control, as the log names it.</summary>
        public string InstanceId { get; }

        // What the user asked for.
        public bool askForHwAcc;
        public bool askForAntiAliasing;
        public bool askForLevel9_3;
        public antialiasingSamplesNumberType antialiasingSamples = antialiasingSamplesNumberType.x4;

        // What the device gave.
        public bool isHardwareAccelerated;
        public bool isFsaaAvailable;

        /// <summary>Samples the device actually uses for anti-aliasing.</summary>
        public int RealAntialiasingSamples;

        public bool useFrameBufferObject = true;

        /// <summary>Set when painting threw; the control shows the error instead of the scene.</summary>
        public bool errorInPaint;

        public IntPtr controlHandle;

        public Size ControlSize;

        /// <summary>Use hardware acceleration even on devices reported as unfit.</summary>
        public bool ForceHardwareAcceleration { get; set; }

        /// <summary>
        /// Whether the graphics adapter in use is the best one of the machine; set by the back end
        /// when it picks the adapter.
        /// </summary>
        public bool IsBestAdapterAvailable { get; set; }

        public bool UseShaders { get; set; }

        /// <summary>Master switch of the high quality shaders; turned off when they fail.</summary>
        public bool ShadersHqrMainSwitch { get; set; }

        public bool AntiAliasing
        {
            get { return askForAntiAliasing; }
            set { askForAntiAliasing = value; }
        }

        /// <summary>Anti-aliasing is in effect when asked for and the device offers it.</summary>
        public bool IsAntiAliasingEnabled()
        {
            return askForAntiAliasing && isFsaaAvailable;
        }

        /// <summary>
        /// Whether the machine is a virtual one, as its BIOS manufacturer or product name tells
        /// (virtual graphics devices often lack what hardware acceleration needs).
        /// </summary>
        public static bool IsVirtualMachine()
        {
            try
            {
                using (RegistryKey bios = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
                {
                    if (bios == null)
                        return false;
                    string text = (bios.GetValue("SystemManufacturer") + " " + bios.GetValue("SystemProductName")).ToLowerInvariant();
                    foreach (string name in new[] { "vmware", "virtualbox", "virtual machine", "qemu", "kvm", "xen", "parallels" })
                    {
                        if (text.Contains(name))
                            return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
