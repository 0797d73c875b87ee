    /// <summary>
    /// Trajectory keeps its ChannelData behind GetKey and SetKey for ICurveKeyAccessor; the key is
    /// null until SetKey is called.
    /// </summary>
    internal sealed class Trajectory: ICurveKeyAccessor
    {

#region Fields
      public  Vector33 Origin;

      public double Duration;

      public double Speed;

      public  Vector33 Target;

      private  ChannelData key;

      public  ChannelData GetKey()
      {
         return this.key;
      }

      /// <summary>
      /// SetKey does no checking, so null is accepted and later calls simply replace the earlier
      /// key.
      /// </summary>
      public  void SetKey(ChannelData value)
      {
         this.key = value;
      }
#endregion
    }
