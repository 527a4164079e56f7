// Stand-in for the Microsoft.AppCenter SDK (AppCenter, Analytics, Crashes): not served, so this
// small replacement records what it is given and logs it to the console.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static List<Type> Services { get; } = new List<Type>();

        /// <summary>
        /// Only stores the secret and service types and logs a line; the SDK starts those services
        /// and sends their data to App Center.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services.AddRange(services);
            Console.WriteLine($"AppCenter: started with {services.Length} service(s)");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> Events { get; } =
            new List<(string, IDictionary<string, string>)>();

        /// <summary>
        /// Kept in memory and logged, not sent.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events) Events.Add((name, properties));
            Console.WriteLine($"Analytics: {name}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public Exception Exception { get; set; }
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName };
        }
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Errors) Errors.Add(exception);
            Console.WriteLine($"Crashes: {exception?.GetType().Name}: {exception?.Message}");
        }
    }
}
