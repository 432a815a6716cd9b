/*
 * Reports exceptions to App Center Crashes as the app's event handler. The single-exception
 * overload builds a text attachment from the serialized device info, the stack trace and the
 * exception's Data entries, and sends it with the error. Any failure while building or sending
 * that report is written to the console instead of reaching the caller. The exception-with-object
 * overload sends the object as JSON in one property. The message, event and identify overloads
 * have empty bodies.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Calnetro.Core.Core;
using Calnetro.Core.CommonBusiness.Contract.Dto;

namespace MelneTix.Core.ExceptionHandling
{
    public class AppCenterExceptionLogger : ICalnetroEventHandler
    {
        public void Track(string message, CalnetroEventType type = CalnetroEventType.Message)
        {

        }

        public void Track(Exception exception)
        {
            try
            {
                var deviceInfo = MelneTixHelper.GetDeviceInfo();
                var fileData = "DeviceInfo: " + JsonConvert.SerializeObject(deviceInfo);
                string separator = "\n------------------\n";
                fileData = fileData + "Stacktrace:\n" + separator + exception.StackTrace;

                // Data entries with null values are skipped; each kept entry is appended as "key:
                // value" after another dashed separator.
                if (exception != null && exception.Data.Count > 0)
                {
                    foreach (var key in exception.Data.Keys)
                    {
                        if (exception.Data[key] != null)
                        {
                            fileData = fileData + separator + key + ": " + exception.Data[key].ToString();
                        }
                    }
                }
                var errorAttachment = ErrorAttachmentLog.AttachmentWithText(fileData, "Attachment.txt");
                ErrorAttachmentLog[] logs = { errorAttachment };
                Crashes.TrackError(exception,null, logs);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            
        }

        /// <summary>
        /// There is no try/catch here, so a serialization or tracking failure propagates to the
        /// caller.
        /// </summary>
        public void Track(Exception ex, object obj)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>(){
                { "object", JsonConvert.SerializeObject(obj) }
            };
            Crashes.TrackError(ex, properties);
        }

        public void Track(string name, string message, CalnetroEventType type = CalnetroEventType.Message)
        {
            
        }

        public void Track(string name, Dictionary<string, string> param, CalnetroEventType type = CalnetroEventType.Message)
        {
            
        }

        public void Identify(string uid, Dictionary<string, string> param)
        {
         
        }
    }
}
