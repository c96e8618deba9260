using System;

namespace Cyclops.Native
{
  /// <summary>
  /// Cyclops core error exception.
  /// </summary>
  public class CyclopsCoreException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CyclopsCoreException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public CyclopsCoreException(string message) : base(message) { }
  }
}
