using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DShowNET.Device
{
	/// <summary>
	/// Represents a device that is accessible through the ICreateDevEnum interface.
	/// </summary>
	[ComVisible(false)]
	public class DsDevice : IDisposable
	{
		/// <summary>
		/// Name of device.
		/// </summary>
		public string Name;

		/// <summary>
		/// Moniker of device.
		/// </summary>
		public IMoniker Mon;

		/// <summary>
		/// Releases the moniker once and clears the field, so a repeated call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (Mon != null)
				Marshal.ReleaseComObject(Mon);
			Mon = null;
		}
	}
}
