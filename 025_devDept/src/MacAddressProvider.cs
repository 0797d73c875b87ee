/*
 * Chooses a network adapter address from SystemInfo.NetworkInterfaces rows, each a string array. A
 * row is skipped when field 0 names the wireless interface type, when field 1 contains any of
 * three looked-up substrings, or when field 3 is empty or equals one looked-up value.
 * FindMacAddress returns field 3 of the first accepted row, or an empty string if none is
 * accepted.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

internal sealed class MacAddressProvider
{
  public static string GetMacAddress()
  {
    return (string)EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", null);
  }

  private static string FindMacAddress()
  {
    string[] array = (from a in SystemInfo.NetworkInterfaces()
      where MacAddressProvider.IsPhysicalAdapter(a)
      select a).FirstOrDefault();
    if (array == null)
    {
      return string.Empty;
    }
    return array[3];
  }

  private static bool IsPhysicalAdapter(string[] a)
  {
    if (a[0].Equals(NetworkInterfaceType.Wireless80211.ToString()))
    {
      return false;
    }
    string text = a[1].Trim();
    if (text.IndexOf(StringLookup.GetString(1159787902)) > -1 || text.IndexOf(StringLookup.GetString(1159787915)) > -1 || text.IndexOf(StringLookup.GetString(1159787931)) > -1)
    {
      return false;
    }
    string text2 = a[3];
    return !string.IsNullOrEmpty(text2) && !text2.Equals(StringLookup.GetString(1159871511));
  }
}
