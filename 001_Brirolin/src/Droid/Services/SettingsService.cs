/*
 * Keeps typed settings in a private SharedPreferences file named "Settings", and every write is
 * committed synchronously. Strings and DateTimes are stored as strings, with dates written in
 * round-trip "O" text. Ints and bools use the native preference types, and writing null for them
 * removes the key. Reads return null when the key is absent.
 */
using Android.App;
using Android.Content;
using Brirolin.Shared.Interfaces;
using System;
using System.Globalization;
namespace Brirolin.Droid.Services
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// The round-trip format keeps full tick precision and the DateTime Kind, so ReadDateTime
        /// gets back the same value that was written.
        /// </summary>
        const string RoundTripFormat = "O";
        readonly ISharedPreferences _prefs;
        public SettingsService()
        {
            _prefs = Application.Context.GetSharedPreferences("Settings", FileCreationMode.Private);
        }
        public string Read(string key)
        {
            // Returns null when the key was never written.
            return _prefs.GetString(key, null);
        }
        public void Write(string key, string val)
        {
            var editor = _prefs.Edit();
            editor.PutString(key, val);
            // Commit writes to storage before returning, so a Read right after sees the value.
            editor.Commit();
        }
        public int? ReadInt(string key)
        {
            // The Contains check separates a missing key from a stored 0. Without it, absent keys
            // would read as 0.
            if (_prefs.Contains(key))
            {
                return _prefs.GetInt(key, 0);
            }
            return null;
        }
        public void WriteInt(string key, int? val)
        {
            var editor = _prefs.Edit();
            if (val != null)
            {
                editor.PutInt(key, val.Value);
            }
            else
            {
                editor.Remove(key);
            }
            editor.Commit();
        }
        public DateTime? ReadDateTime(string key)
        {
            var val = _prefs.GetString(key, null);
            if (val == null)
            {
                return null;
            }
            // RoundtripKind restores Utc or Local from the text. Text that fails to parse gives
            // null rather than an exception.
            var result = DateTime.TryParseExact(val, RoundTripFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dt);
            return result ? dt : (DateTime?)null;
        }
        public void WriteDateTime(string key, DateTime? val)
        {
            var editor = _prefs.Edit();
            // A null value passes null to PutString, which SharedPreferences treats as removing
            // the key.
            editor.PutString(key, val?.ToString(RoundTripFormat, CultureInfo.InvariantCulture));
            editor.Commit();
        }
        public bool? ReadBool(string key)
        {
            // As with ints, Contains separates an absent key from a stored false.
            if (_prefs.Contains(key))
            {
                return _prefs.GetBoolean(key, false);
            }
            return null;
        }
        public void WriteBool(string key, bool? val)
        {
            var editor = _prefs.Edit();
            if (val != null)
            {
                editor.PutBoolean(key, val.Value);
            }
            else
            {
                editor.Remove(key);
            }
            editor.Commit();
        }
        public void Remove(string key)
        {
            var editor = _prefs.Edit();
            editor.Remove(key);
            editor.Commit();
        }

    }
}
