/*
 * Decides whether a daily bonus is due, using the last bonus date that SaveManager holds.
 */
using UnityEngine;
using System;

public static class BonusManager
{
    public static bool CheckBonus()
    {
        DateTime lastDate = SaveManager.GetLastBonusDate();
        DateTime currentDate = DateTime.Now;

        Debug.Log("last:" + lastDate.ToString());
        Debug.Log("now:" + currentDate.ToString());

        // Only the day of the year is compared: last day 100 and now day 101 gives true, and the
        // same day gives false. A lower current day, as after a new year, takes the second branch.
        if (currentDate.DayOfYear > lastDate.DayOfYear)
        {
            return true;
        }
        else if(currentDate.DayOfYear - lastDate.DayOfYear < 0)
        {
            return true;
        }

        return false;
    }

    public static void SetLastBonusDate(DateTime date)
    {
        SaveManager.SetLastBonusDate(date);
    }
}
