/*
 * Keeps a JanRainState as encrypted JSON under one key in a preferences file named by the
 * encryption service's DataStorePath, with the last read or stored value cached in _state. Reads
 * decrypt only on a cache miss, while writes update the cache, then serialise, encrypt and commit.
 */
using Android.App;
using Android.Content;
using Android.Support.Annotation;
using Android.Util;

using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models.Janrain;

using Newtonsoft.Json;

using System;

namespace Brirolin.Droid.Services
{
    [RequiresApi(Api = 18)]
    internal class JanRainDataStore : IDatastore<JanRainState>
    {
        private const string StateKey = "JanRainState";
        private readonly IEncryptionService _encryptionService;
        private readonly ISharedPreferences _prefs;
        private JanRainState _state;

        public JanRainDataStore(IEncryptionService encryptionService)
        {
            _encryptionService = encryptionService;
            _prefs = Application.Context.GetSharedPreferences(_encryptionService.DataStorePath, FileCreationMode.Private);
        }

        public void DeleteEntry(JanRainState entry)
        {
            // Removes the stored value and clears the cached _state, so RetrieveData no longer
            // returns it.
            lock (StateKey)
            {
                _state = null;
                _prefs.Edit().Remove(StateKey).Commit();
            }
        }

        public JanRainState RetrieveData(string url = null)
        {
            lock (StateKey)
                if (_state == null)
                {
                    var encrypted = _prefs.GetString(StateKey, null);
                    if (encrypted != null)
                        try
                        {
                            var plainText = _encryptionService.Decrypt(encrypted);
                            _state = JsonConvert.DeserializeObject<JanRainState>(plainText);
                        }
                        catch (Exception e)
                        {
                            // A failed decrypt or parse leaves _state null, so the method returns
                            // null and tries the stored value again on the next call.
                            Log.Debug("JanRainDataStore", $"Failed to decrypt or deserialise the stored state. {e}");
                        }
                }

            return _state;
        }

        public int StoreData(JanRainState data)
        {
            // The cache changes before the commit, so a failed commit still leaves the new state
            // in memory while -1 is returned.
            lock (StateKey)
                if (data != _state)
                    _state = data;

            // Serialising runs outside the lock on _state as it is at that moment; a null state
            // serialises to null, which is encrypted, stored and reads back as null.
            var jsonText = JsonConvert.SerializeObject(_state);
            var encrypted = _encryptionService.Encrypt(jsonText);
            var result = _prefs.Edit().PutString(StateKey, encrypted).Commit();
            if (!result)
                return -1;
            return 0;
        }
    }
}
