/*
 * Defines an exception that carries a WebSocket CloseStatusCode. Every internal constructor chains
 * into the three-argument one, defaulting the code to Abnormal. A null message is replaced by the
 * code's GetMessage text.
 */
using System;

namespace WebSocketSharp
{
  public class WebSocketException : Exception
  {
    #region Internal Constructors

    internal WebSocketException ()
      : this (CloseStatusCode.Abnormal, null, null)
    {
    }

    internal WebSocketException (string message)
      : this (CloseStatusCode.Abnormal, message, null)
    {
    }

    internal WebSocketException (CloseStatusCode code)
      : this (code, null, null)
    {
    }

    internal WebSocketException (string message, Exception innerException)
      : this (CloseStatusCode.Abnormal, message, innerException)
    {
    }

    internal WebSocketException (CloseStatusCode code, string message)
      : this (code, message, null)
    {
    }

    /// <summary>
    /// Only null falls back to code.GetMessage(). An empty string message is passed on unchanged.
    /// </summary>
    internal WebSocketException (CloseStatusCode code, string message, Exception innerException)
      : base (message ?? code.GetMessage (), innerException)
    {
      Code = code;
    }

    #endregion

    #region Public Property

    /// <summary>
    /// The setter is private and is only assigned in the constructor.
    /// </summary>
    public CloseStatusCode Code { get; private set; }

    #endregion
  }
}
