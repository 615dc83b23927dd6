/*
 * Gives lazy single-instance access to one LocaManager, exposed both as this lookup base class
 * and, through GetEditor, as the ILocaEdit view of the same object. Its members cover loading, key
 * lookup, entry counts and key listing.
 */
using System.Collections.Generic;

namespace GarvoMex {
    public abstract class ILocaManager {
        private static LocaManager s_instance = null;

        public abstract string CurrentLocale {
            get;
        }

        public abstract string this[string key] {
            get;
        }

        public static ILocaManager Instance() {
            if (s_instance == null) {
                s_instance = new LocaManager();
            }
            return s_instance;
        }
        /// <summary>
        /// Returns null until Instance() has created the manager, so Instance() must be called
        /// first.
        /// </summary>
        public static ILocaEdit GetEditor()  {
            return s_instance;
        }

        public abstract int NumEntries {
            get;
        }

        public abstract bool Load(string filename);
        public abstract bool LoadFromText(byte[] xmlBytes);
        public abstract string GetUsedCharacterSet();

        public abstract IList<string> GetKeys();
        public abstract IList<string> GetKeys(string group);
    }
}
