/*
 * Holds a busy flag with its message text; both are set on construction and stay writable.
 */
using System;

namespace WELRITO.MessageManager
{
  public class WaitingMessage
  {
    public WaitingMessage(bool isBusy, string message)
    {
      this.IsBusy = isBusy;
      this.Message = message;
    }

    public bool IsBusy { get; set; }

    public String Message { get; set; }
  }
}
