/*
 * Reads and writes lists of key/value settings, either through a persist server session or through
 * registered getter and setter callbacks, and picks the route by each key's prefix. The public Get
 * and Set methods only choose the plain or secret variant and pass the work to InternalGetSetting
 * or InternalSetSettings. Those two use reflection to read or fill the Key and Value properties of
 * each SettingItem. Keys starting with "rem" go to ReadKey or WriteKey, which first call
 * CheckSession to connect lazily, and keys starting with "method" go to the callbacks stored by
 * Add. Any exception in a batch clears the session so that the next call reconnects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixvera.Proglibs.Dus;
using Ixvera.IFace.AO;
using Ixvera.IFace.Persisti;
using Ixvera.IFace.ErrorCodes;

namespace Ixvera.Ctlrsvc.Dril
{
    public class SettingsImplementation<SettingItems, SettingItem, SettingKeys>
        where SettingItems : List<SettingItem>, new()
        where SettingItem : new()
        where SettingKeys : List<string>
    {
        /// <summary>
        /// Maps a key to its getter (Item1, used when reading) and its setter (Item2, used when
        /// writing); only keys starting with "method" are ever looked up here.
        /// </summary>
        Dictionary<string, Tuple<Func<string>, Action<string>> > mFunctions = new Dictionary<string, Tuple<Func<string>, Action<string>>>();
        /// <summary>
        /// In the shown code this serves only as the lock object for the reconnect in CheckSession.
        /// </summary>
        IActiveObject mActiveObject = ActiveObjectFactory.CreateActiveObject();
        IPersist mPersistServer;
        /// <summary>
        /// Null until first use and reset to null after any failed batch; either state makes
        /// CheckSession connect again.
        /// </summary>
        IServerSession mPersistServerSession;

        // Possibility to add custom functions for handling settings
        // The getter and setter knows the range of items to get or set
        // and how to map is to the SettingItems
        public void Add(string key, Func<string> getter, Action<string> setter)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key, so each key can be
            // registered only once.
            mFunctions.Add(key, new Tuple<Func<string>, Action<string>>(getter, setter)); 
        }

        public SettingItems GetSetting(SettingKeys keys)
        {
            return InternalGetSetting(keys, secret: false);
        }

        public SettingItems GetSecretSetting(SettingKeys keys)
        {
            return InternalGetSetting(keys, secret: true);
        }


        public void SetSetting(SettingItems items)
        {
            InternalSetSettings(items, secret: false);
        }

        public void SetSecretSetting(SettingItems items)
        {
            InternalSetSettings(items, secret: true);
        }




        /// <summary>
        /// The lock stops two concurrent callers from both seeing a null session and each
        /// connecting and registering a client.
        /// </summary>
        private void CheckSession()
        {
            lock (mActiveObject)
            {
                // Occasionally persist go away. Then we must reconnect
                if (mPersistServerSession == null)
                {
                    mPersistServer = PersistConnector.Connect();
                    mPersistServerSession = mPersistServer.RegisterClient("SettingsImplementation");
                }
            }
        }

        private string ReadKey(string key, bool secret)
        {
            CheckSession();

            var keyexist = false;
            string keyvalue = string.Empty;
            if (secret)
            {
                keyvalue = mPersistServerSession.GetStringAttributeByPathUnconvertedSecret(key, out keyexist);
            }
            else
            {
                keyvalue = mPersistServerSession.GetStringAttributeByPathUnconverted(key, out keyexist);
            }
            // A missing key goes to Dus.Fatal instead of being returned as an empty value.
            if (keyexist) return keyvalue;
            Dus.Fatal($"Key[{key}] not found ");


            return null;
        }

        private bool WriteKey(string key, string value, bool secret)
        {
            CheckSession();
            if (secret)
            {
                return mPersistServerSession.SetStringAttributeByPathUnconvertedSecret(key,value);
            }
            // Returns the server's success flag, which InternalSetSettings asserts on.
            return mPersistServerSession.SetStringAttributeByPathUnconverted(key, value);
        }

        void InternalSetSettings(SettingItems items, bool secret)
        {
            try
            {
                items.ForEach(setting =>
                {
                    // SettingItem must have public instance string properties named Key and Value;
                    // if one is missing, GetProperty returns null and this line throws into the
                    // catch below, as does a null key at StartsWith.
                    var key = (string)typeof(SettingItem).GetProperty("Key", BindingFlags.Public | BindingFlags.Instance).GetValue(setting);
                    // For example, "remA" is written to the persist path "remA", "methodB" is
                    // passed to the setter registered for "methodB", and any other key is
                    // rejected.
                    if (key.StartsWith("rem"))
                    {
                        var value = (string)typeof(SettingItem).GetProperty("Value", BindingFlags.Public | BindingFlags.Instance).GetValue(setting);
                        Dus.Assert(WriteKey(key, value, secret), $"Key[{key}] not written ");
                    }
                    else if (key.StartsWith("method"))
                    {
                        var value = (string)typeof(SettingItem).GetProperty("Value", BindingFlags.Public | BindingFlags.Instance).GetValue(setting);
                        // Checked before indexing, because the indexer would throw
                        // KeyNotFoundException for an unregistered key.
                        Dus.Assert(mFunctions.ContainsKey(key), $"Unknown setting: {key}");
                        mFunctions[key].Item2(value);
                    }
                    else
                    {
                        Dus.Fatal($"Unknown setting: {key}");
                    }
                });

            }
            catch (Exception e)
            {
                // Clearing the session makes CheckSession reconnect on the next call, in case the
                // failure came from a lost persist connection.
                mPersistServerSession = null;
                Dus.FatalException(e);
            }
        }


        SettingItems InternalGetSetting(SettingKeys keys, bool secret)
        {
            SettingItems settings = new SettingItems();
            try
            {
                keys.ForEach(key =>
                {
                    var setting = new SettingItem();
                    // The item is added before its Value is set, so a failure partway through
                    // leaves the earlier items in settings, and the last one may have only its Key
                    // set.
                    settings.Add(setting);
                    typeof(SettingItem).GetProperty("Key", BindingFlags.Public | BindingFlags.Instance).SetValue(setting, key);
                    if (key.StartsWith("rem"))
                    {
                        // Reads follow the same prefix rule as writes: keys ["remX", "methodY"]
                        // give two items, the first valued from the persist path remX and the
                        // second from the getter registered for methodY.
                        typeof(SettingItem).GetProperty("Value", BindingFlags.Public | BindingFlags.Instance).SetValue(setting, ReadKey(key, secret));
                    }
                    else if (key.StartsWith("method"))
                    {
                        Dus.Assert(mFunctions.ContainsKey(key), $"Unknown setting: {key}");
                        typeof(SettingItem).GetProperty("Value", BindingFlags.Public | BindingFlags.Instance).SetValue(setting, mFunctions[key].Item1());

                    }
                    else
                    {
                        Dus.Fatal($"Unknown setting: {key}");
                    }
                });

            }
            catch (Exception e)
            {
                mPersistServerSession = null;
                Dus.FatalException(e);
            }
            return settings;
        }

    }
}
