/*
 * Holds validation settings as private fields behind get/set methods. The angle setters,
 * SetEnabled(true) and the constructor all run SetAngle, which range-checks both tolerance angles,
 * disables the options and posts a message entry when an angle is invalid, and then recomputes the
 * cached cosine and scale values and isActive. The other setters only store their value, apart
 * from SetThreshold and SetLookupMode, which also derive or clamp. globalFlag is static, so it is
 * shared by every instance.
 */
using System;
 
internal sealed class ValidationOptions
{
    #region Constructors
     
    /// <summary>
    /// When skew is false nothing runs, so enabled stays false, toleranceDegrees stays 0, and
    /// cosMinAngle, cosMaxAngle and scaleFactor stay 0 until a setter calls SetAngle.
    /// </summary>
    public ValidationOptions(bool skew = false, double ang = 20.0)
    {
        if(skew)
        {
            enabled = true;
            toleranceDegrees = ang;
            SetAngle();
        }
    }
    #endregion
     
    #region Fields
     
    private bool useNetworkCheck;
    private bool enabled;
    private bool strictMode;
    private bool useHardwareCheck;
    private bool logEvents;
    private bool useCache;
    private bool allowRetry;
    private Func<IIndexedValues, double, bool> validator;
    private int lookupMode;
    private double toleranceDegrees;
    private double secondaryToleranceDegrees;
    internal bool hasThreshold;
    internal bool isFlagged;
    internal double cosMinAngle;
    internal double cosMaxAngle;
    internal double scaleFactor;
    private static bool globalFlag;
    private bool reportFailures = true;
    /// <summary>
    /// The default -1 leaves hasThreshold false; SetThreshold sets hasThreshold only for values
    /// above zero, so 0 also means no threshold.
    /// </summary>
    private double threshold = -1d;
    internal bool isActive = true;
     
    #endregion

    #region Methods

    /// <summary>
    /// enabled is forced true first, so an angle setter re-enables the options unless one of the
    /// range checks below turns them off again.
    /// </summary>
    private void SetAngle()
    {
        enabled = true;
        // The primary tolerance must lie in 0 to 60 degrees inclusive; a value outside that range
        // is reset to 0 and disables the options.
        if (toleranceDegrees < 0 || toleranceDegrees > 60)
        {
            toleranceDegrees = 0;
            enabled = false;
            MessageQueue.GetInstance().MoveEntry(StringResources.GetString(923151822), StringResources.GetString(923151776));
        }

        // A secondary angle of 0 skips this check; any other value must lie in 60 to 180 degrees
        // inclusive.
        if (secondaryToleranceDegrees != 0)
        {
            if (secondaryToleranceDegrees < 60 || secondaryToleranceDegrees > 180)
            {
                secondaryToleranceDegrees = 0;
                enabled = false;
                MessageQueue.GetInstance().MoveEntry(StringResources.GetString(923151756), StringResources.GetString(923151776));
            }
        }

        // isActive is true when at least one of network check, enabled or hardware check is set.
        isActive = GetUseNetworkCheck() || IsEnabled() || GetUseHardwareCheck();
         
        // With 20 degrees, cosMinAngle is about 0.9397; a secondary angle of 0 gives cosMaxAngle =
        // 1.
        cosMinAngle = Math.Cos(GetToleranceDegrees() * Math.PI / 180);
        cosMaxAngle = Math.Cos(GetSecondaryToleranceDegrees() * Math.PI / 180);
        // At 0 degrees the cosine is exactly 1 and the formula would divide by zero. At 20
        // degrees, 1.9397 / 0.0603 ≈ 32.17, whose square root ≈ 5.67, times 0.475 ≈ 2.69.
        if(cosMinAngle == 1)
            scaleFactor = 0;
        else
            scaleFactor = 0.475 * Math.Sqrt((1 + cosMinAngle) / (1 - cosMinAngle));
        // Squared only after scaleFactor has used the plain cosine, so cosMinAngle holds cos²
        // (about 0.883 at 20 degrees), while cosMaxAngle stays unsquared.
        cosMinAngle *= cosMinAngle;
    }

    public static bool GetGlobalFlag()
    {
        return globalFlag;
    }

    public static void SetGlobalFlag(bool value)
    {
        globalFlag = value;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    /// <summary>
    /// Disabling does not recompute the derived fields; enabling reruns SetAngle, which can switch
    /// enabled back off if an angle is out of range.
    /// </summary>
    public void SetEnabled(bool value)
    {
        enabled = value;
        if(enabled)
        {
            SetAngle();
        }
    }

    public double GetToleranceDegrees()
    {
        return toleranceDegrees;
    }

    public void SetToleranceDegrees(double value)
    {
        toleranceDegrees = value;
        SetAngle();
    }

    public double GetSecondaryToleranceDegrees()
    {
        return secondaryToleranceDegrees;
    }

    public void SetSecondaryToleranceDegrees(double value)
    {
        secondaryToleranceDegrees = value;
        SetAngle();
    }

    public double GetThreshold()
    {
        return threshold;
    }

    public void SetThreshold(double value)
    {
        threshold = value;
        hasThreshold = value > 0;
    }

    public bool GetAllowRetryFlag()
    {
        return strictMode;
    }

    public void SetStrictMode(bool value)
    {
        strictMode = value;
    }

    public bool GetUseNetworkCheck()
    {
        return useNetworkCheck;
    }

    public void SetUseNetworkCheck(bool value)
    {
        useNetworkCheck = value;
    }

    public Func<IIndexedValues, double, bool> GetValidator()
    {
        return validator;
    }

    public void SetValidator(Func<IIndexedValues, double, bool> value)
    {
        validator = value;
    }

    public bool GetUseHardwareCheck()
    {
        return useHardwareCheck;
    }

    public void SetUseHardwareCheck(bool value)
    {
        useHardwareCheck = value;
    }

    public bool GetAllowRetry()
    {
        return allowRetry;
    }

    public void SetAllowRetry(bool value)
    {
        allowRetry = value;
    }

    public int GetLookupMode()
    {
        return lookupMode;
    }

    public void SetLookupMode(int value)
    {
        // Values outside 0 to 2, such as -1 or 3, are stored as 0.
        lookupMode = value;
        if (lookupMode < 0 || lookupMode > 2)
        {
            lookupMode = 0;
        }
    }

    public bool GetReportFailures()
    {
        return reportFailures;
    }

    public void SetReportFailures(bool value)
    {
        reportFailures = value;
    }

    public bool GetUseCache()
    {
        return useCache;
    }

    public void SetUseCache(bool value)
    {
        useCache = value;
    }

    public bool GetLogEvents()
    {
        return logEvents;
    }

    public void SetLogEvents(bool value)
    {
        logEvents = value;
    }

    #endregion
}
