/*
 * Rebuilds all scheduled local notifications from the timers stored in the database. Each call
 * cancels and deletes every saved notification. It then saves and shows a new one for each diaper
 * or potty timer and each wash machine timer that the database returns as due. A one-slot
 * semaphore lets only one rebuild run at a time.
 */
using Nortabex.Lang;
using Plugin.LocalNotifications;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Nortabex.Model.Notifications
{
    public static class NotificationService
    {
        /// <summary>
        /// A second caller waits until the running rebuild releases the slot, so the cancels and
        /// shows of two calls never interleave.
        /// </summary>
        static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public static async Task RescheduleNotifications()
        {
            await _semaphore.WaitAsync();
            try
            {
                foreach (var notification in await DatabaseService.NotificationsDatabase.GetNotificationsAsync())
                {
                    CrossLocalNotifications.Current.Cancel(notification.ID);
                    await DatabaseService.NotificationsDatabase.DeleteNotificationAsync(notification);
                }

                var diaperTimers = await DatabaseService.DiaperTimersDatabase.GetDiaperTimersToBeNotifiedAsync();
                for (int i = 0; i < diaperTimers.Count; i++)
                {
                    // The notification is saved before Show, so the ID passed to the platform is
                    // the stored row's ID and can be cancelled on the next rebuild.
                    var notification = new Notification(diaperTimers[i].EstimatedTimeOfCompletion);
                    await DatabaseService.NotificationsDatabase.SaveNotificationAsync(notification);
                    var child = await DatabaseService.ChildrenDatabase.GetChildAsync(diaperTimers[i].ChildId);
                    // Potty timers get the potty text and any other timer type gets the diaper
                    // text, each formatted with the child's name.
                    if (diaperTimers[i].TimerType == Enums.TypeOfTimer.potty)
                        CrossLocalNotifications.Current.Show(Lang.Lang.pottyTitleNotification, String.Format(Lang.Lang.pottyMessageNotification, child.Name), notification.ID, diaperTimers[i].EstimatedTimeOfCompletion);
                    else
                        CrossLocalNotifications.Current.Show(Lang.Lang.diaperTitleNotification, String.Format(Lang.Lang.diaperMessageNotification, child.Name), notification.ID, diaperTimers[i].EstimatedTimeOfCompletion);

                }

                var washerMachineTimers = await DatabaseService.WashMachineTimersDatabase.GetWashMachineTimersToBeNotifiedAsync();
                for (int i = 0; i < washerMachineTimers.Count; i++)
                {
                    if (washerMachineTimers[i] != null)
                    {
                        var notification = new Notification(washerMachineTimers[i].EstimatedTimeOfCompletion);
                        await DatabaseService.NotificationsDatabase.SaveNotificationAsync(notification);
                        CrossLocalNotifications.Current.Show(Lang.Lang.laundryTitleNotification, Lang.Lang.laundryMessageNotification, notification.ID, washerMachineTimers[i].EstimatedTimeOfCompletion);
                    }
                }
            }
            finally
            {
                // The release sits in finally so that a failing call does not block later
                // rebuilds.
                _semaphore.Release(1);
            }
        }
    }
}
