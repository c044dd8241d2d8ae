/*
 * Event payload that carries an AbilitySlot's uiInfo snapshot to OnAbilityUpdate subscribers.
 */
using UnityEngine;

public class AbilitySwapArgs : System.EventArgs
{
    public AbilitySlot.uiInfo uiInfo;
}
