/*
 * Saves Reminders as JSON under android_reminders in the Reminders preferences file, through one
 * editor created in the constructor and reused for every write and delete.
 */
using Android.App;
using Android.Content;

using Brirolin.Shared.Interfaces;

using Newtonsoft.Json;

namespace Brirolin.Droid.Services
{
    public class RemindersDataStore : IDatastore<Shared.Models.Reminders>
    {
        private const string Key = "android_reminders";
        private readonly ISharedPreferences _prefs;
        private readonly ISharedPreferencesEditor _edit;

        public RemindersDataStore()
        {
            _prefs = Application.Context.GetSharedPreferences("Reminders", FileCreationMode.Private);
            _edit = _prefs.Edit();
        }

        public Shared.Models.Reminders RetrieveData(string url = null)
        {
            string result = _prefs.GetString(Key, "{}");
            // An absent key reads as {}, an empty object, and stored JSON null deserialises to
            // null, so in both cases a usable Reminders is returned.
            var model = JsonConvert.DeserializeObject<Shared.Models.Reminders>(result) ?? new Shared.Models.Reminders();
            return model;
        }

        public int StoreData(Shared.Models.Reminders data)
        {
            string strData = JsonConvert.SerializeObject(data);
            _edit.PutString(Key, strData);
            bool result = _edit.Commit();

            if (!result)
                return -1;

            return 0;
        }

        public void DeleteEntry(Shared.Models.Reminders entry)
        {
            // The entry argument is ignored, and the whole key is removed.
            _edit.Remove(Key).Commit();
        }
    }
}
