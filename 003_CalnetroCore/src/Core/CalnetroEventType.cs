/*
 * Kinds of tracked event: diagnostic, error or message.
 */
using System.Runtime.CompilerServices;

namespace Calnetro.Core.Core
{
    public enum CalnetroEventType
    {
        Diagnostic,
        Error,
        Message
    }
}
