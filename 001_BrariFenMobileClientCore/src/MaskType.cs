/*
 * UI enums for overlay mask style, message kind and soft keyboard state.
 */
using System;

namespace BrariFen.Mobile.Client.Core
{
  public enum MaskType
  {
    None = 1,
    Clear = 2,
    Black = 3,
    Gradient = 4
  }

  public enum MessageType
  {
    Normal,
    Error,
    Success,
    Toast,
    Progress
  }

  public enum SoftKeyboardState
  {
    Show,
    Hide
  }
}
