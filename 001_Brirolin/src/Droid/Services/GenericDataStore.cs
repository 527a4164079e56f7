/*
 * Keeps one value per type T as JSON in the shared preferences file GenericDataStore, keyed by T's
 * full type name, so every instance for the same T reads and writes the same entry.
 */
using Android.App;
using Android.Content;

using Brirolin.Shared.Interfaces;

using Newtonsoft.Json;

namespace Brirolin.Droid.Services
{
    public class GenericDataStore<T> : IDatastore<T> where T : new()
    {
        private readonly string _key;
        private readonly ISharedPreferences _prefs;

        public GenericDataStore()
        {
            _key = typeof(T).FullName;
            _prefs = Application.Context.GetSharedPreferences("GenericDataStore", FileCreationMode.Private);
        }

        public T RetrieveData(string url = null)
        {
            // With no stored entry the result is default(T), which is null for reference types,
            // not a new T; the url argument is not used.
            var entry = default(T);

            var strData = _prefs.GetString(_key, null);
            if (strData != null)
                entry = JsonConvert.DeserializeObject<T>(strData);

            return entry;
        }

        public int StoreData(T data)
        {
            var editor = _prefs.Edit();

            var strData = JsonConvert.SerializeObject(data);
            editor.PutString(_key, strData);

            var result = editor.Commit();
            if (!result)
                return -1;

            return 0;
        }

        public void DeleteEntry(T entry)
        {
            var editor = _prefs.Edit();
            editor.Remove(_key).Commit();
        }
    }
}
