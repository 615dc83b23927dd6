/*
 * Holds one group of localized texts as id-to-text pairs, filled from the child elements of an XML
 * node and written back as child elements under a given node. Set adds, replaces or removes
 * entries. The character collection appends each distinct character of the texts to a builder that
 * callers share across groups.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text;



namespace GarvoMex {
    class LocaGroup {
        // 'group' is debug information, does not get saved (group == XmlNode name at the time of call)
        private readonly string group;
        private Dictionary<string, string> entries = new Dictionary<string, string>();

        public LocaGroup(string group) {
            this.group = group;
        }

        /// <summary>
        /// Clears first, so reloading replaces the group's contents rather than merging with them.
        /// </summary>
        public void Load(XmlNode xmlNode) {
            this.entries.Clear();
            foreach (XmlNode child in xmlNode.SelectNodes("*")) {
                // Duplicate child element names make Add throw; comments and other nodes that are
                // not elements are skipped.
                entries.Add(child.Name, child.InnerText);
            }
        }
        public void Save(XmlDocument xmlDoc, XmlNode xmlNode) {
            foreach (KeyValuePair<string, string> e in entries) {
                XmlElement child = xmlDoc.CreateElement(e.Key);
                child.InnerText = e.Value;
                xmlNode.AppendChild(child);
            }
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing.
        /// </summary>
        public string this[string key] {
            get {
                string val;
                if (!entries.TryGetValue(key, out val)) {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// A null or empty value removes the id instead of storing it, so the group never holds
        /// empty texts; removing an id that is not there changes nothing.
        /// </summary>
        public void Set(string key, string value) {
            if (value != null && value.Length > 0) {
                if (entries.ContainsKey(key)) {
                    entries[key] = value;
                } else {
                    this.entries.Add(key, value);
                }
            } else {
                entries.Remove(key);
            }
        }

        public IList<string> GetIDs() {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, string> e in entries) {
                keys.Add(e.Key);
            }
            return keys;
        }

        public int NumEntries {
            get {
                return this.entries.Keys.Count;
            }
        }

        public void CollectUniqueCharacters(StringBuilder sb) {
            foreach (KeyValuePair<string, string> entry in entries) {
                CollectUniqueCharacters(sb, entry.Value);
            }
        }
        /// <summary>
        /// Appends each character of text that is not already in sb, found by a linear scan of the
        /// builder, so sb stays free of duplicates; e.g. sb "ab" with text "bca" becomes "abc".
        /// Cost grows with the text length times the builder length.
        /// </summary>
        private void CollectUniqueCharacters(StringBuilder sb, string text) {
            foreach (char c in text) {
                bool add = true;
                for (int i = 0; i < sb.Length; i++) {
                    if (sb[i] == c) {
                        add = false;
                        break;
                    }
                }
                if (add) {
                    sb.Append(c);
                }
            }
        }
    }
}
