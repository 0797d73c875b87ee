using System;
using System.ComponentModel;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Licence state contract; trial, activation, offline and lock states are each a getter/setter
/// pair.
/// </summary>
internal interface CountHolder : INamed, IIndexedValue
{
  bool IsValid();
  ActivationLicense GetLicense();
  bool IsTrial();
  void SetTrial(bool value);
  bool IsActivated();
  void SetActivated(bool value);
  string GetProductName();
  void SetProductName(string value);
  CodeAlgorithm GetAlgorithm();
  void SetAlgorithm(CodeAlgorithm value);
  bool IsOffline();
  void SetOffline(bool value);
  bool IsLocked();
  void SetLocked(bool value);
  int GetMaxUsers();
  void SetMaxUsers(int value);
  int GetGraceDays();
  void SetGraceDays(int value);
  int GetUserCount();
  int GetFlags();
  bool VerifyKey(LicenseSession session, string key, int index);
  bool VerifyKey(LicenseSession session, string key);
  ValidationResult CheckStatus(LicenseSession session, bool force);
  /// <summary>
  /// Activation runs through the returned worker, and completion is signalled through the supplied
  /// handler.
  /// </summary>
  ValidationWorker BeginActivation(LicenseSession session, bool force, EventHandler completed);
  [EditorBrowsable(EditorBrowsableState.Advanced)]
  void ApplySettings(ObservableStringDictionary settings, int index);
  string GetActivationCode(LicenseSession session);
  /// <summary>
  /// Version parts come back as out parameters, so all three are assigned on return.
  /// </summary>
  void GetVersionParts(LicenseSession session, out int major, out int minor, out int build);
  int GetStatusCode();
}
