/*
 * Contract for tracking messages, exceptions and named events, with a type that defaults to
 * Diagnostic, and for Identify with a uid and parameters. Other code in the document reaches it
 * through CalnetroEventHandler.CurrentHandler.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Calnetro.Core.Core
{
    public interface ICalnetroEventHandler
    {
        void Track(string message, CalnetroEventType type = CalnetroEventType.Diagnostic);

        void Track(System.Exception ex);

        void Track (System.Exception ex, object obj);
		
        void Track(string name, string message, CalnetroEventType type = CalnetroEventType.Diagnostic);

		void Track(string name, Dictionary<string, string> param, CalnetroEventType type = CalnetroEventType.Diagnostic);

		void Identify(string uid, Dictionary<string, string> param);
    }
}
