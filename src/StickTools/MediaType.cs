/*
 * Disk media kind, mapped from wmic's MediaType text.
 */
namespace StickTools
{
  public enum MediaType
  {
    Unknown,
    Removable,
    Fixed
  }
}
