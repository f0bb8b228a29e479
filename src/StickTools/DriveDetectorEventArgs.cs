/*
 * Event delegate and argument type for drive detector notifications.
 */
using System;

namespace StickTools
{
  public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

  public class DriveDetectorEventArgs : EventArgs
  {
    public bool HookQueryRemove;
  }
}
