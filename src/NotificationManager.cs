/*
 * On pause, schedules three local reminders for 1, 3 and 7 days after the current time moved into
 * daytime hours, each with a randomly chosen localized text. On resume or SetUp, all pending local
 * notifications are cancelled.
 */
using UnityEngine;
using System;

public class NotificationManager : MonoBehaviour
{
    private const string TITLE = "God of Light";

    private static readonly int[] INTERVAL = {1, 3, 7};

	public static void SetUp()
	{
		AndroidNotificationManager.Instance.CancelAllLocalNotifications();
    }

    public static void OnPause(bool pause)
	{
        if (pause == true)
        {
            DateTime dt = DateTime.Now;
            dt = LimitHours(dt);
            
            DateTime set = dt.AddDays(INTERVAL[0]);
            
            // Random.Range with int bounds excludes the upper one, so the text key ends in 1, 2 or
            // 3. The delay is counted in seconds from the real current time, not the shifted one.
            AndroidNotificationManager.Instance.ScheduleLocalNotification(TITLE, LocaleManager.GetText("LocalNotification" + UnityEngine.Random.Range(1, 4)), (int)(set - DateTime.Now).TotalSeconds);
            
            for (int i = 1; i < 3; ++i)
            {
                set = dt.AddDays(INTERVAL[i]);
                AndroidNotificationManager.Instance.ScheduleLocalNotification(TITLE, LocaleManager.GetText("LocalNotification" + UnityEngine.Random.Range(1, 4)), (int)(set - DateTime.Now).TotalSeconds);            
            }
        }
        else
        {
            SetUp();
        }
    }

    /// <summary>
    /// 22:xx or 23:xx goes to 21:xx, and 03:xx goes back five hours to 22:xx of the previous day.
    /// 07:xx goes forward to 10:xx, and 10:00 to 21:59 is kept.
    /// </summary>
    private static DateTime LimitHours(DateTime date)
    {
        if (date.Hour >= 22)
        {
            date = date.AddHours(-(date.Hour - 22 + 1));
        }
        else if (date.Hour < 6)
        {
            date = date.AddHours(-(date.Hour + 24 - 22));
        }
        else if (date.Hour < 10)
        {
            date = date.AddHours(10 - date.Hour);
        }

        return date;
    }

    public void LaunchByLocalNotification()
	{
	}
	
	public void LaunchByRemoteNotification()
	{
	}
	
	
}
