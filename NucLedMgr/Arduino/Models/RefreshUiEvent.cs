/*
 * Prism event that carries the pattern manager's On state for a UI refresh.
 */
using System;

using Prism.Events;

namespace NucLedMgr.Arduino.Models
{
  public class RefreshUiEvent : PubSubEvent<Boolean>
  {
    public RefreshUiEvent()
    {
    }
  }
}
