using System;

namespace Cyclops.Native
{
  /// <summary>
  /// Cyclops core warning exception.
  /// </summary>
  /// <seealso cref="System.Exception" />
  public class CyclopsWarningException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CyclopsWarningException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public CyclopsWarningException(string message) : base(message) { }
  }
}
