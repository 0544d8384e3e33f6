// Stand-in for the WPF toast library, which is not served here and does not run under Mono:
// a toast is written as one line to standard output.
using System;

namespace Notification.Wpf
{
    public enum NotificationType { Information, Warning, Error }

    public class NotificationManager
    {
        public void Show(string title, string message, NotificationType type)
        {
            Console.WriteLine("[{0}] {1}: {2}", type, title, message);
        }
    }
}
