/*
 * Holds the camera navigation settings: the mode, the mouse button and modifier that start
 * navigation, the limits of the navigation volume, and acceleration, speed and rotation speed.
 * Each property has a static Default_* value, a Deserialize* predicate that is true when the value
 * differs from that default, and a Reset* method that restores it. IsDifferentFrom compares all
 * seven values, Clone builds a new instance from them, and IsActivatedBy checks live mouse and
 * modifier state against the configured button.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using devDept.Eyeshot.Converters;
using System.Linq;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	#region N a v i g a t i o n S e t t i n g s

	[TypeConverter(typeof(devDept.Eyeshot.Converters.NavigationSettingsConverter))]
    [Serializable]
    public class NavigationSettings : ICloneable
	{
		#region Constructors
        /// <summary>
        /// Chains to the full constructor with every Default_* value, giving Examine mode, the left
        /// button with no modifier, a volume from (-1000,-1000,-1000) to (1000,1000,1000),
        /// acceleration 8, speed 50 and rotation speed 50.
        /// </summary>
        public NavigationSettings() : this(Default_Mode(), Default_MouseButton(), Default_Min(), Default_Max(), Default_Acceleration(), Default_Speed(), Default_RotationSpeed()) { }      

        public NavigationSettings(Camera.navigationType mode, MouseButton mouseButton, devDept.Geometry.Point3D min, devDept.Geometry.Point3D max, double acceleration, double speed, double rotationSpeed)
		{   
			Mode = mode;
            MouseButton = mouseButton;
			Min = min;
			Max = max;
			Acceleration = acceleration;
			Speed = speed;
			RotationSpeed = rotationSpeed;
		}
		#endregion

		#region Default_*

		private static Camera.navigationType Default_Mode()
		{
			return Camera.navigationType.Examine;
		}

        private static MouseButton Default_MouseButton()
        {
            return new MouseButton(mouseButtonsZPR.Left, modifierKeys.None);
        }

        private static devDept.Geometry.Point3D Default_Min()
        {
            // Each call builds a new Point3D, so a caller that changes the returned point cannot
            // change the default seen by later calls.
            return new devDept.Geometry.Point3D(-1000, -1000, -1000);
        }

        private static devDept.Geometry.Point3D Default_Max()
        {
            return new devDept.Geometry.Point3D(1000, 1000, 1000);
        }

        private static double Default_Acceleration()
		{
			return 8;
		}

		private static double Default_Speed()
		{
			return 50;
		}

        private static double Default_RotationSpeed()
        {
            return 50;
        }		
		#endregion
		
		[Description("Navigation mode.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Camera.navigationType Mode { get; set; }
		/// <summary>
		/// True when Mode is anything but Examine; ResetMode sets it back to Examine. The
		/// predicate/reset pairs below follow the same pattern.
		/// </summary>
		bool DeserializeMode() { return Mode != Default_Mode(); }
		internal void ResetMode() { this.Mode = Default_Mode(); }

        [Description("Mouse button and modifier key")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MouseButton MouseButton { get; set; }
		bool DeserializeMouseButton() { return this.MouseButton != Default_MouseButton(); }
		internal void ResetMouseButton() { this.MouseButton = Default_MouseButton(); }
				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]	
        [Description("Maximum limit of the navigation volume")]
		public devDept.Geometry.Point3D Max { get; set; }
		bool DeserializeMax() { return Max != Default_Max(); }
		internal void ResetMax() { this.Max = Default_Max(); }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Minimum limit of the navigation volume")]            
        public devDept.Geometry.Point3D Min { get; set; }
		bool DeserializeMin() { return Min != Default_Min(); }
		internal void ResetMin() { this.Min = Default_Min(); }

        [Description("Acceleration of the camera movement")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Acceleration { get; set; }
		bool DeserializeAcceleration() { return Acceleration != Default_Acceleration(); }
		internal void ResetAcceleration() { this.Acceleration = Default_Acceleration(); }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Speed of the camera movement")]
        public double Speed { get; set; }
		bool DeserializeSpeed() { return Speed != Default_Speed(); }
		internal void ResetSpeed() { this.Speed = Default_Speed(); }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Rotation speed of the camera movement")]
        public double RotationSpeed { get; set; }
		bool DeserializeRotationSpeed() { return RotationSpeed != Default_RotationSpeed(); }
		internal void ResetRotationSpeed() { this.RotationSpeed = Default_RotationSpeed(); }

		/// <summary>
		/// Compare navigation settings and use also MouseButton and modifierKeys in the comparison.
		/// </summary>
		internal bool IsDifferentFrom(NavigationSettings navSettings)
		{
			// Returns true at the first differing group. navSettings is dereferenced without a
			// check, so it must not be null. The doubles are compared exactly, so a speed of 50
			// against 50.0000001 counts as different.
			if (Mode != navSettings.Mode || MouseButton != navSettings.MouseButton)
				return true;

			if (Acceleration != navSettings.Acceleration || Speed != navSettings.Speed || RotationSpeed != navSettings.RotationSpeed)
				return true;

			if(Min != navSettings.Min || Max != navSettings.Max)
				return true;

			return false;
		}

		public virtual object Clone()
		{
            // Passes the current values to the full constructor, so a subclass that overrides
            // Clone must add any state of its own.
            return new NavigationSettings(Mode, MouseButton, Min, Max, Acceleration, Speed, RotationSpeed);
		}

		#region IsActivatedBy

		/// <summary>
		/// Verifies that the pressed mouse buttons and modifier keys match the MouseButton property
		/// </summary>
		/// <param name="mouseState">Current state of the mouse buttons</param>
		/// <param name="modifierState">Current state of the modifier keys</param>
		internal bool IsActivatedBy(MouseInputState mouseState, ModifierKeyState modifierState)
		{
			// NoFunctionality never activates, whatever the input. Otherwise the buttons in
			// MouseButton.Button, cast to the WinForms MouseButtons type, must all be down, and
			// only then is the modifier key tested; any failed check gives false.
			if (Mode != Camera.navigationType.NoFunctionality)
			{
                if (mouseState.AreButtonsDown((System.Windows.Forms.MouseButtons)MouseButton.Button))
                    return modifierState.IsModifierDown(MouseButton.ModifierKey);
            }
			return false;
		}
		#endregion
	}
	#endregion
}
