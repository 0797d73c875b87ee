/*
 * A data record of user, session, license and status values, each behind a property that stores
 * and returns its field without checks. The long date fields are read as DateTime tick counts when
 * converted, always producing UTC values. The int timeout and tolerance fields are read as minutes
 * when turned into TimeSpan values. Nothing is computed or validated until one of the conversion
 * methods is called.
 */
using System;
using System.Collections.Generic;

internal sealed class Resource
{
  private string userId;
  private string sessionId;
  private string email;
  private string firstName;
  private string lastName;
  private string licenseId;
  private byte operation;
  private byte status;
  private byte sessionStatus;
  private byte trialStatus;
  private int validationTimeout;
  private long validationDate;
  private long offlineExpirationDate;
  private int systemClockTolerance;
  private int offlineModeTolerance;
  /// <summary>
  /// The dictionary is null until assigned, and callers get the same instance that was set.
  /// </summary>
  private Dictionary<string, string> machineInfo;
  private long expirationDate;
  private long trialExpirationDate;
  private bool showRemainingDays;
  private string message;
  private string verboseMessage;
  private string build;
  private byte packageType;
  private string hash;

  public Resource()
  {
  }

  public string UserId
  {
    get
    {
      return userId;
    }
    set
    {
      userId = value;
    }
  }
  
  public string SessionId
  {
    get
    {
      return sessionId;
    }
    set
    {
      sessionId = value;
    }
  }
  
  public string Email
  {
    get
    {
      return email;
    }
    set
    {
      email = value;
    }
  }
  
  public string FirstName
  {
    get
    {
      return firstName;
    }
    set
    {
      firstName = value;
    }
  }
  
  public string LastName
  {
    get
    {
      return lastName;
    }
    set
    {
      lastName = value;
    }
  }

  public string LicenseId
  {
    get
    {
      return licenseId;
    }
    set
    {
      licenseId = value;
    }
  }
  
  public byte Operation
  {
    get
    {
      return operation;
    }
    set
    {
      operation = value;
    }
  }
  
  public byte Status
  {
    get
    {
      return status;
    }
    set
    {
      status = value;
    }
  }
  
  public byte SessionStatus
  {
    get
    {
      return sessionStatus;
    }
    set
    {
      sessionStatus = value;
    }
  }
  
  public byte TrialStatus
  {
    get
    {
      return trialStatus;
    }
    set
    {
      trialStatus = value;
    }
  }
  
  public int ValidationTimeout
  {
    get
    {
      return validationTimeout;
    }
    set
    {
      validationTimeout = value;
    }
  }
  
  /// <summary>
  /// Stored as a raw number; ValidationDateTime interprets it as ticks.
  /// </summary>
  public long ValidationDate
  {
    get
    {
      return validationDate;
    }
    set
    {
      validationDate = value;
    }
  }
  
  public long OfflineExpirationDate
  {
    get
    {
      return offlineExpirationDate;
    }
    set
    {
      offlineExpirationDate = value;
    }
  }

  public int SystemClockTolerance
  {
    get
    {
      return systemClockTolerance;
    }
    set
    {
      systemClockTolerance = value;
    }
  }
  
  public int OfflineModeTolerance
  {
    get
    {
      return offlineModeTolerance;
    }
    set
    {
      offlineModeTolerance = value;
    }
  }
  
  public Dictionary<string, string> MachineInfo
  {
    get
    {
      return machineInfo;
    }
    set
    {
      machineInfo = value;
    }
  }
  
  public long ExpirationDate
  {
    get
    {
      return expirationDate;
    }
    set
    {
      expirationDate = value;
    }
  }
  
  public long TrialExpirationDate
  {
    get
    {
      return trialExpirationDate;
    }
    set
    {
      trialExpirationDate = value;
    }
  }
  
  public bool ShowRemainingDays
  {
    get
    {
      return showRemainingDays;
    }
    set
    {
      showRemainingDays = value;
    }
  }
  
  public string Message
  {
    get
    {
      return message;
    }
    set
    {
      message = value;
    }
  }
  
  public string VerboseMessage
  {
    get
    {
      return verboseMessage;
    }
    set
    {
      verboseMessage = value;
    }
  }
  
  public string Build
  {
    get
    {
      return build;
    }
    set
    {
      build = value;
    }
  }
  
  public byte PackageType
  {
    get
    {
      return packageType;
    }
    set
    {
      packageType = value;
    }
  }
  
  public string Hash
  {
    get
    {
      return hash;
    }
    set
    {
      hash = value;
    }
  }

  /// <summary>
  /// Ticks are read as UTC. The default of 0 gives DateTime.MinValue, and a value outside
  /// DateTime's tick range makes the constructor throw ArgumentOutOfRangeException.
  /// </summary>
  internal DateTime ValidationDateTime()
  {
    return new DateTime(ValidationDate, DateTimeKind.Utc);
  }
  
  /// <summary>
  /// Same tick-to-UTC conversion as ValidationDateTime, applied to ExpirationDate.
  /// </summary>
  internal DateTime ExpirationDateTime()
  {
    return new DateTime(ExpirationDate, DateTimeKind.Utc);
  }
  
  /// <summary>
  /// Same conversion for the trial expiration value; an unset field yields DateTime.MinValue.
  /// </summary>
  internal DateTime TrialExpirationDateTime()
  {
    return new DateTime(TrialExpirationDate, DateTimeKind.Utc);
  }
  
  /// <summary>
  /// Same conversion for the offline expiration value.
  /// </summary>
  internal DateTime OfflineExpirationDateTime()
  {
    return new DateTime(OfflineExpirationDate, DateTimeKind.Utc);
  }
  
  /// <summary>
  /// The timeout counts minutes: 90 gives a span of one hour thirty minutes, and a negative value
  /// gives a negative span.
  /// </summary>
  internal TimeSpan ValidationTimeoutSpan()
  {
    return TimeSpan.FromMinutes(ValidationTimeout);
  }
  
  /// <summary>
  /// The clock tolerance is also in minutes; 0 gives TimeSpan.Zero.
  /// </summary>
  internal TimeSpan SystemClockToleranceSpan()
  {
    return TimeSpan.FromMinutes(SystemClockTolerance);
  }
  
  /// <summary>
  /// The offline tolerance is in minutes, converted the same way.
  /// </summary>
  internal TimeSpan OfflineModeToleranceSpan()
  {
    return TimeSpan.FromMinutes(OfflineModeTolerance);
  }
}
