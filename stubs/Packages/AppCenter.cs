// Stand-in for Microsoft.AppCenter (+ Crashes, Analytics) (not served here): only the members MelneTix calls; nothing is sent.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
    }

    public record ErrorAttachmentLog(string Text, string FileName)
    {
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog(text, fileName);
    }

    public record TrackedError(Exception Exception, IDictionary<string, string> Properties, ErrorAttachmentLog[] Attachments);

    public class Crashes
    {
        public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

        public static List<TrackedError> Tracked { get; } = new List<TrackedError>();

        /// <summary>
        /// This only adds the call to Tracked, which App Center lacks, and nothing is sent; Start
        /// above starts no service.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            lock (Tracked)
            {
                Tracked.Add(new TrackedError(exception, properties, attachments));
            }
        }
    }
}
