/*
 * Thrown on a wrong recovery magic; keeps the bytes read and the version field.
 */
using System;

namespace StickTools
{
  public class RecoveryMagicMismatchException : Exception
  {
    public readonly byte[] Magic;
    public readonly int Version;

    public RecoveryMagicMismatchException(byte[] magic, int version)
      : base("Recovery section magic mismatch")
    {
      Magic = magic;
      Version = version;
    }
  }
}
