    /// <summary>
    /// SettingsHandle is a struct, so copies share nothing: SetKey on a copy, or on an element read out of
    /// a collection by value, leaves the original's key unchanged.
    /// </summary>
    internal struct SettingsHandle: ICurveKeyAccessor
    {

      /// <summary>
      /// The key is hidden from the debugger, so it will not show up when a SettingsHandle is expanded, and
      /// a SettingsHandle nested in ChannelData.Slots.Settings is not expanded there either.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      private  ChannelData key;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public  Frame2 Owner;

      /// <summary>
      /// GetKey is marked readonly so it can be called on a readonly SettingsHandle without the compiler
      /// making a defensive copy first.
      /// </summary>
      public readonly  ChannelData GetKey()
      {
         return this.key;
      }

      /// <summary>
      /// SetKey is not readonly, so it only takes effect when called on a variable, field or array
      /// element, not on a temporary copy.
      /// </summary>
      public  void SetKey(ChannelData value)
      {
         this.key = value;
      }
    }
