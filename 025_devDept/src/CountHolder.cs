using System;
using System.ComponentModel;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Licence state contract; trial, activation, offline and lock states are each a getter/setter
/// pair.
/// </summary>
internal interface CountHolder : INamed, IIndexedValue
{
  /// <summary>
  /// The members are those its one implementor, LicenseFeatureBase, holds: the enabled and
  /// activated states, the code algorithm, the step, and the stored count with its base and
  /// maximum.
  /// </summary>
  bool IsLive { get; }
  ActivationLicense Owner { get; }
  bool IsEnabled();
  void SetEnabled(bool value);
  bool IsActivated { get; set; }
  CodeAlgorithm CodeAlgorithm { get; set; }
  bool IsLocked { get; set; }
  int Step { get; set; }
  int BuildNumber { get; set; }
  int MaxBuildNumber { get; }
  int BaseBuildNumber { get; }
  bool ApplyCode(LicenseSession session, string associationId, int offset);
  bool TryLoadValue(LicenseSession session, string associationId);
  ValidationResult Validate(LicenseSession session, bool reportErrors);
  /// <summary>
  /// Activation runs through the returned worker, and completion is signalled through the supplied
  /// handler.
  /// </summary>
  ValidationWorker CreateValidationTask(LicenseSession session, bool reportErrors, EventHandler callback);
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  void ApplyBuildParameters(ObservableStringDictionary parameterList, int baseBuildNo);
  string GetProductKey(LicenseSession session);
  /// <summary>
  /// Version parts come back as out parameters, so all three are assigned on return.
  /// </summary>
  void GetValues(LicenseSession session, out int currentBaseBuildNumber, out int buildNumber, out int defaultBuildNumber);
  int ComputeDefault();
}
