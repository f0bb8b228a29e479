using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace StickTools
{
  // Raises events for the WM_DEVICECHANGE volume messages that the owner's WndProc hands on.
  public class DriveDetector
  {
    private const int WM_DEVICECHANGE = 0x0219;
    private const int DBT_DEVICEARRIVAL = 0x8000;
    private const int DBT_DEVICEQUERYREMOVE = 0x8001;
    private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
    private const int DBT_DEVTYP_VOLUME = 2;

    public event DriveDetectorEventHandler DeviceArrived;
    public event DriveDetectorEventHandler DeviceRemoved;
    public event DriveDetectorEventHandler QueryRemove;

    // Windows sends volume arrival and removal to every top-level window, the owner among them: nothing to register.
    public DriveDetector(Control owner)
    {
    }

    /// <summary>
    /// Call from the owner's WndProc for every message. Anything but a volume arrival, query-remove
    /// or remove-complete returns without raising an event.
    /// </summary>
    public void WndProc(ref Message m)
    {
      // lParam is a DEV_BROADCAST_HDR: dbch_size, dbch_devicetype, dbch_reserved.
      if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero || Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_VOLUME)
      {
        return;
      }

      // Each event is read into a local, so the null check and the call see the same delegate.
      DriveDetectorEventHandler handler;
      switch (m.WParam.ToInt32())
      {
        case DBT_DEVICEARRIVAL:
          handler = DeviceArrived;
          break;
        case DBT_DEVICEQUERYREMOVE:
          handler = QueryRemove;
          break;
        case DBT_DEVICEREMOVECOMPLETE:
          handler = DeviceRemoved;
          break;
        default:
          return;
      }

      handler?.Invoke(this, new DriveDetectorEventArgs());
    }
  }
}
