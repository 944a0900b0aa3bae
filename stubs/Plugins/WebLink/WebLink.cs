// Stand-in for ChiLibrary.Network.WebLink, the bridge to the web page that hosts the app.
using System;

namespace ChiLibrary.Network
{
	public static class WebLink
	{
		private static int uid = -1;

		public static void SetUID(int id)
		{
			uid = id;
		}

		public static bool LoginReady()
		{
			return uid != -1;
		}

		public static int RequestUID()
		{
			return uid;
		}

		public static void OpenAddress(string url)
		{
			Console.Out.WriteLine("OpenAddress: " + url);
		}

		public static void OpenAddressNewTab(string url)
		{
			Console.Out.WriteLine("OpenAddressNewTab: " + url);
		}
	}
}

/// <summary>
/// Several scripts call WebLink without importing ChiLibrary.Network, so the page bridge is also
/// reachable from the global namespace; it forwards to the one above.
/// </summary>
public static class WebLink
{
	public static void SetUID(int id) { ChiLibrary.Network.WebLink.SetUID(id); }
	public static bool LoginReady() { return ChiLibrary.Network.WebLink.LoginReady(); }
	public static int RequestUID() { return ChiLibrary.Network.WebLink.RequestUID(); }
	public static void OpenAddress(string url) { ChiLibrary.Network.WebLink.OpenAddress(url); }
	public static void OpenAddressNewTab(string url) { ChiLibrary.Network.WebLink.OpenAddressNewTab(url); }
}
