/*
 * Disk bus type; only USB is told apart from others.
 */
namespace StickTools
{
  public enum InterfaceType
  {
    Unknown,
    USB
  }
}
