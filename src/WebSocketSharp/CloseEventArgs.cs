namespace WebSocketSharp
{
  using System;
  using System.Text;

  /// <summary>
  /// Represents the event data for the <see cref="WebSocket.OnClose"/> event.
  /// </summary>
  public class CloseEventArgs : EventArgs
  {
    #region Field

    private bool     _clean;
    private ushort   _code;
    private string   _reason;

    #endregion

    #region Internal Constructor

    internal CloseEventArgs (PayloadData payload)
    {
      var data = payload.ApplicationData;
      var len = data.Length;
      // Code is the first two payload bytes read big-endian, so 0x03 0xE8 gives 1000. With fewer
      // than two bytes it is 1005, meaning no status was received.
      _code = len > 1
              ? data.SubArray (0, 2).ToUInt16 (ByteOrder.Big)
              : (ushort) 1005;

      // Reason is the UTF-8 text after the code. Payloads of two bytes or fewer give an empty
      // string.
      _reason = len > 2
                ? Encoding.UTF8.GetString (data.SubArray (2, len - 2))
                : String.Empty;
    }

    #endregion

    #region Public Properties
    public ushort Code {
      get {
        return _code;
      }
    }

    /// <summary>
    /// Gets the reason for the close.
    /// </summary>
    /// <value>
    /// <para>
    /// A <see cref="string"/> that represents the reason for the close if any.
    /// </para>
    /// <para>
    /// If not present, <see cref="string.Empty"/> is set.
    /// </para>
    /// </value>
    public string Reason {
      get {
        return _reason;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the <see cref="WebSocket"/> has been closed cleanly.
    /// </summary>
    /// <value>
    /// <para>
    /// <c>true</c> if the <see cref="WebSocket"/> has been closed cleanly; otherwise, <c>false</c>.
    /// </para>
    /// <para>
    /// <see cref="CloseEventArgs"/> should pass this to the user delegate.
    /// </para>
    /// </value>
    public bool WasClean {
      get {
        return _clean;
      }

      // Set after construction; false until then.
      internal set {
        _clean = value;
      }
    }

    #endregion
  }
}
