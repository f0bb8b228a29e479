/*
 * Thrown when the header's version is not the known one; keeps it.
 */
using System;

namespace StickTools
{
  public class UnknownRecoveryVersionException : Exception
  {
    public readonly int Version;

    public UnknownRecoveryVersionException(int version)
      : base(string.Format("Unknown recovery version {0}", version))
    {
      Version = version;
    }
  }
}
