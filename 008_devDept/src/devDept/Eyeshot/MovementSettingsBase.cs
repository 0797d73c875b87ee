namespace devDept.Eyeshot
{
    /// <summary>
    /// What the pan, rotate and zoom settings of a viewport share: the mouse button that starts the
    /// movement, the step of one key press and whether the movement is on.
    /// </summary>
    public abstract class MovementSettingsBase
    {
        protected MovementSettingsBase(MouseButton mouseButton, int keysStep, bool enabled)
        {
            MouseButton = mouseButton;
            KeysStep = keysStep;
            Enabled = enabled;
        }

        public MouseButton MouseButton { get; set; }

        /// <summary>
        /// Gets or sets the amount one press of an arrow key moves the view.
        /// </summary>
        public int KeysStep { get; set; }

        public bool Enabled { get; set; }
    }
}
