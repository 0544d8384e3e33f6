/*
 * Shows a toast through a new NotificationManager on each call.
 */
using Notification.Wpf;

namespace DimIQ
{
    public static class HelperMethods
    {
        public static void ShowToast(string title, string message, NotificationType type)
        {
            new NotificationManager().Show(title, message, type);
        }
    }
}
