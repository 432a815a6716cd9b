/*
 * Event handler that writes tracked messages, exceptions and identify calls to the console.
 * Exceptions print as declaring type and method, message, stack trace and any entries in
 * Exception.Data. For an AggregateException, the wrapper prints first and then each of its direct
 * inner exceptions. Track with an object attaches that object as JSON under the "object" key of
 * Data before printing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calnetro.Core.Core;
using Newtonsoft.Json;
using Environment = System.Environment;

namespace MelneTix.Core.ExceptionHandling
{
    public class DebugExceptionLogger : ICalnetroEventHandler
    {
        public DebugExceptionLogger()
        {

        }

        public void Track(string message, CalnetroEventType type = CalnetroEventType.Error)
        {
            System.Console.WriteLine($"{type}: {message}");
        }

        public void Track(Exception ex)
        {
            // Only the direct inner exceptions are printed; an aggregate nested among them prints
            // once, without its own inner list.
            var aggrEx = ex as AggregateException;
            if (aggrEx != null)
            {
                DumpExceptionInfo(aggrEx);

                foreach (var exInner in aggrEx.InnerExceptions)
                {
                    DumpExceptionInfo(exInner);
                }
            }
            else
            {
                DumpExceptionInfo(ex);
            }
        }

        public void Track(Exception ex, object obj)
        {
            // Writes into the caller's exception, replacing any earlier "object" entry; the JSON
            // then appears in the Data block that DumpExceptionInfo prints.
            ex.Data["object"] = JsonConvert.SerializeObject(obj);
            Track(ex);

        }

        private void DumpExceptionInfo(Exception ex)
        {
            var parameters = "";
            foreach (var item in ex.Data)
            {
                // Exception.Data is an IDictionary, so each item is a DictionaryEntry; a null key
                // or value prints as empty text around the colon.
                var entry = ((DictionaryEntry)item);
                parameters += entry.Key?.ToString() + ":" + entry.Value?.ToString() + Environment.NewLine;
            }
            // The "Data:" header is added only when at least one entry exists.
            if (!string.IsNullOrEmpty(parameters))
            {
                parameters = "Data:" + Environment.NewLine + parameters;
            }
            // TargetSite is null for an exception that was never thrown, so the line then starts
            // with "." and the stack trace part is empty.
            System.Console.WriteLine($"{(ex.TargetSite != null ? ex.TargetSite.DeclaringType.Name : "")}.{(ex.TargetSite != null ? ex.TargetSite.Name : "")} - {ex.Message}{Environment.NewLine}{ex.StackTrace}{parameters}");
        }

        public void Track(string name, string message, CalnetroEventType type = CalnetroEventType.Error)
        {
            System.Console.WriteLine($"{type}: {name} - {message}");
        }

        /// <summary>
        /// Each pair prints as "key - value" on its own line below the header; with an empty
        /// dictionary, the header line has no trailing newline.
        /// </summary>
        public void Track(string name, Dictionary<string, string> param, CalnetroEventType type = CalnetroEventType.Error)
        {
            var parameters = "";
            foreach (var item in param)
            {
                parameters += string.Format("{0} - {1}{2}", item.Key, item.Value, Environment.NewLine);
            }
            System.Console.Write($"{type}: {name}{Environment.NewLine}{parameters}");
        }

        /// <summary>
        /// Uses the same key - value layout as the Track overload above, headed by "Identify:" and
        /// the uid.
        /// </summary>
        public void Identify(string uid, Dictionary<string, string> param)
        {
            var parameters = "";
            foreach (var item in param)
            {
                parameters += string.Format("{0} - {1}{2}", item.Key, item.Value, Environment.NewLine);
            }
            System.Console.Write($"Identify: {uid}{Environment.NewLine}{parameters}");
        }
    }
}
