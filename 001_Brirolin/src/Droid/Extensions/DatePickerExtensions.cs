/*
 * Reads a DatePicker's selected date as a DateTime at midnight and checks it against today's local
 * date.
 */
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;

using System;

namespace Brirolin.Droid.Extensions
{
    public static class DatePickerExtensions
    {
        public static bool IsToday(this DatePicker field)
        {
            var selectedDateToField = GetDate(field);
            return DateTime.Today.Day == selectedDateToField.Day
                && DateTime.Today.Month == selectedDateToField.Month
                && DateTime.Today.Year == selectedDateToField.Year;
        }

        public static DateTime GetDate(this DatePicker field)
        {
            int day = field.DayOfMonth;
            // DatePicker months run from 0 to 11, so June (5) becomes 6, as DateTime expects.
            int month = field.Month + 1;
            int year = field.Year;
            return new DateTime(year, month, day);
        }
    }
}
