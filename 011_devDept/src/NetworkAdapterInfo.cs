/*
 * Reads a stored string from an embedded resource. It also returns the address field of the first
 * network adapter that passes the filter, or an empty string if none passes.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

internal sealed class NetworkAdapterInfo
{
	public static string ReadConfigValue()
	{
		return (string)ResourceHelper.CreateCacheSlots().anju(ResourceHelper.GetResourceStream(), "S&3\"Wa2Z(u", null);
	}

	private static string GetMacAddress()
	{
		// Each adapter entry is a string array with the type name at index 0, the description at
		// index 1 and the address at index 3.
		string[] adapter = SystemInfo.NetworkInterfaces().FirstOrDefault(new Func<string[], bool>(IsPhysicalAdapter));
		if (adapter != null)
		{
			return adapter[3];
		}
		return string.Empty;
	}

	private static bool IsPhysicalAdapter(string[] adapter)
	{
		if (adapter[0].Equals(NetworkInterfaceType.Wireless80211.ToString()))
		{
			return false;
		}
		{
			string description = adapter[1].Trim();
			// An adapter is rejected if its description contains any of three stored substrings.
			if (description.IndexOf(StringResources.GetString(922879561)) > -1 || description.IndexOf(StringResources.GetString(922879540)) > -1 || description.IndexOf(StringResources.GetString(922879524)) > -1)
			{
				return false;
			}
			string address = adapter[3];
			// An adapter is also rejected if its address is empty or equals one stored value.
			if (string.IsNullOrEmpty(address) || address.Equals(StringResources.GetString(922879514)))
			{
				return false;
			}
			return true;
		}
	}
}
