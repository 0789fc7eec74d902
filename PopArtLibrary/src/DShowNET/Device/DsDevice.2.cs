/*
 * Holds a device name and its COM moniker. Dispose releases the moniker when one is set and then
 * clears the reference, so a second call does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DShowNET.Device
{
    [ComVisible(false)]
    public class DsDevice : IDisposable
    {
        public string Name;

        public IMoniker Mon;

        public void Dispose()
        {
            if (this.Mon != null)
            {
                Marshal.ReleaseComObject(this.Mon);
            }
            this.Mon = null;
        }

        public DsDevice()
        {
        }
    }
}
