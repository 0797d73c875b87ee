/*
 * Holds the result of an activation attempt: a success flag, the exception if there is one, the
 * license detail and a transient flag, each read through its own getter method. Only the
 * network-fault flag can be changed after construction.
 */
using System;

/// <summary>
/// Internal use only.
/// </summary>
[Serializable()]
internal sealed class ActivationOutcome
{
    public ActivationOutcome(bool isFile, Exception exception, ProductLicense transfer, bool isFullUpdateDownload) {
      _succeeded = isFile; _error = exception; _detail = transfer; _isTransient = isFullUpdateDownload;
      // Only a WebException wrapped as the inner exception marks a network fault. A WebException
      // passed in directly leaves the flag false.
      SetNetworkFault((exception != null) && (exception.InnerException is System.Net.WebException));
    }

    public bool Succeeded() { return _succeeded; }
    public Exception Error() { return _error; }
    public ProductLicense Detail() { return _detail; }
    public bool IsTransient() { return _isTransient; }
    public bool IsNetworkFault() { return _isNetworkFault; }
    public void SetNetworkFault(bool value) { _isNetworkFault = value; }

    bool _succeeded; Exception _error; ProductLicense _detail; bool _isTransient; bool _isNetworkFault;
}
