/*
 * Loads Settings once from the Settings preferences file and caches the object, so later calls
 * return the same instance and any changes callers make to it are seen by later reads. With
 * nothing stored, the build configuration's DefaultSettings object is cached and returned without
 * being written.
 */
using Android.App;
using Android.Content;

using Brirolin.Shared.Interfaces;

using Newtonsoft.Json;

namespace Brirolin.Droid.Services
{
    public class SettingsDataStore : IDatastore<Shared.Models.Settings>
    {
        private const string SettingsKey = "android_settings";

        private readonly ISharedPreferences _preferences;
        private readonly IBuildConfiguration _buildConfiguration;
        private Shared.Models.Settings _instance;

        public SettingsDataStore(IBuildConfiguration buildConfiguration)
        {
            _buildConfiguration = buildConfiguration;
            _preferences = Application.Context.GetSharedPreferences("Settings", FileCreationMode.Private);
        }

        public Shared.Models.Settings RetrieveData(string url = null)
        {
            if (_instance != null)
                return _instance;

            var strData = _preferences.GetString(SettingsKey, null);
            if (strData == null)
                _instance = _buildConfiguration.DefaultSettings;
            else
                _instance = JsonConvert.DeserializeObject<Shared.Models.Settings>(strData);
            return _instance;
        }

        public int StoreData(Shared.Models.Settings data)
        {
            var strData = JsonConvert.SerializeObject(data);

            var editor = _preferences.Edit();
            editor.PutString(SettingsKey, strData);
            var result = editor.Commit();
            // The cache takes the new object only after a successful commit; on failure the
            // previous instance stays and -1 is returned.
            if (result)
                _instance = data;

            if (!result)
                return -1;

            return 0;
        }

        public void DeleteEntry(Shared.Models.Settings entry)
        {
            // Clearing the cache and the key makes the next RetrieveData fall back to
            // DefaultSettings; the entry argument is unused.
            _instance = null;

            var editor = _preferences.Edit();
            editor.Remove(SettingsKey);
            editor.Commit();
        }
    }
}
