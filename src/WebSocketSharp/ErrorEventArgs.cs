namespace WebSocketSharp
{
  using System;

  /// <summary>
  /// Represents the event data for the <see cref="WebSocket.OnError"/> event.
  /// </summary>
  public class ErrorEventArgs : EventArgs
  {
    #region Field

    private string   _message;

    #endregion

    #region Internal Constructor

    /// <summary>
    /// Stored as given with no null check, so Message can be null if the caller passed null.
    /// </summary>
    internal ErrorEventArgs (string message)
    {
      _message = message;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the error message.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the error message.
    /// </value>
    public string Message {
      get {
        return _message;
      }
    }
    #endregion
  }
}
