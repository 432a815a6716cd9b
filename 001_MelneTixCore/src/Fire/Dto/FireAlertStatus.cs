/*
 * States of a fire alert: Detected, Alarmed or Dismissed; Detected, value 0, is the default.
 */
namespace MelneTix.Core.Fire.Dto
{
    public enum FireAlertStatus
    {
        Detected,
        Alarmed,
        Dismissed
    }
}
