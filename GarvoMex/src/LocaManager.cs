/*
 * Implements both the lookup and the editing interfaces over a dictionary of named groups, read
 * from a root element 'language' whose 'id' attribute gives the locale. Load and LoadFromText
 * clear the state, parse the XML and hand each child element of the root to a new group, except
 * 'characterset', which is cached as the used character set. Lookups and Set split 'group.id' keys
 * on the dot. Saving rebuilds an XML document from the groups and recomputes the character set;
 * Set and InitNewLocaTable drop the cached set so it is rebuilt on the next request.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GarvoMex {

    class LocaManager : ILocaManager, ILocaEdit {

        string currentLocale;
        private string usedCharacters;
        Dictionary<string, LocaGroup> locaGroups = new Dictionary<string,LocaGroup>();

        public LocaManager() {
        }

        /// <summary>
        /// Groups and the cached set are cleared before parsing, so if the file fails to parse and
        /// Load throws, the manager is left with no groups, not with the old table.
        /// </summary>
        public override bool Load(string filename) {
            this.locaGroups.Clear();
            this.usedCharacters = null;
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the document from resolving external resources, such as DTDs,
            // that the file refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filename);
            return ReadXML(xmlDoc);
        }

        public override bool LoadFromText(byte[] xmlBytes) {
            locaGroups.Clear();
            this.usedCharacters = null;
            MemoryStream xmlStream = new MemoryStream(xmlBytes);

            // The reader takes the encoding from a byte order mark if one is present and otherwise
            // reads UTF-8.
            StreamReader reader = new StreamReader(xmlStream);
            string xmlStr = reader.ReadToEnd();
            reader.Close();
            xmlStream.Close();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlStr);

            return ReadXML(xmlDoc);
        }

        /// <summary>
        /// Returns false when there is no root, when the root is not 'language' or when it lacks
        /// 'id'; the caller has already cleared the groups, so none are loaded. Two child elements
        /// with the same name make the dictionary Add throw.
        /// </summary>
        private bool ReadXML(XmlDocument xmlDoc) {
            XmlNode languageNode = xmlDoc.DocumentElement;
            if (languageNode == null) {
                return false;
            }
            if (languageNode.Name.CompareTo("language")!=0 || languageNode.Attributes["id"] == null) {
                return false;
            }
            this.currentLocale = languageNode.Attributes["id"].InnerText;

            foreach (XmlNode groupNode in languageNode.SelectNodes("*")) {
                // If several 'characterset' elements appear, the last one wins. It never becomes a
                // group, so no key can read it.
                if (groupNode.Name.CompareTo("characterset") == 0) {
                    this.usedCharacters = groupNode.InnerText;
                } else {
                    LocaGroup group = new LocaGroup(groupNode.Name);
                    group.Load(groupNode);
                    locaGroups.Add(groupNode.Name, group);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the character set that CreateXML recomputed while building the document; it is
        /// an empty string when there are no texts.
        /// </summary>
        public string Save(string filename) {
            XmlDocument xmlDoc = new XmlDocument();
            CreateXML(xmlDoc);
            xmlDoc.Save(filename);
            return this.usedCharacters;
        }

        public string SaveToText() {
            XmlDocument xmlDoc = new XmlDocument();
            CreateXML(xmlDoc);
            StringWriter writer = new StringWriter();
            // The whole document, declaration included, is written into an in-memory string rather
            // than a file.
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);
            xmlDoc.WriteTo(xmlWriter);
            return writer.ToString();
        }

        /// <summary>
        /// Besides building the document, this replaces the cached usedCharacters, so both save
        /// paths refresh the set.
        /// </summary>
        private void  CreateXML(XmlDocument xmlDoc) {
            // root node: "language" with attribute "id"
            XmlNode languageNode = xmlDoc.CreateElement("language");
            languageNode.Attributes.Append(xmlDoc.CreateAttribute("id")).InnerText = this.currentLocale;

            // add all the groups (< group : name > ...child nodes... < /group >)
            foreach (KeyValuePair<string, LocaGroup> entry in locaGroups) {
                string gName = entry.Key;
                LocaGroup group = entry.Value;
                
                XmlNode groupNode = xmlDoc.CreateElement(gName);
                // 'group' will fill groupNode with all name-value pair nodes
                group.Save(xmlDoc, groupNode);
                languageNode.AppendChild(groupNode);
            }

            // The set is rebuilt from the current texts and never taken from a loaded
            // 'characterset'. With texts "ba" and "ac" it becomes "abc". An empty set writes no
            // element.
            usedCharacters = this.CollectUniqueCharacters();
            if (usedCharacters != null && usedCharacters.Length > 0) {
                XmlNode charsetNode = xmlDoc.CreateElement("characterset");
                charsetNode.InnerText = usedCharacters;
                languageNode.AppendChild(charsetNode);
            }

            xmlDoc.AppendChild(languageNode);

            // Add XML Declaration, so it looks like this:
            // <?xml version="1.0" encoding="UTF-8" ?>
            XmlDeclaration xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", null, null);
            xmlDecl.Encoding = "UTF-8";
            xmlDecl.Standalone = null;
            // The declaration is inserted before the root after the root has been appended, which
            // makes it the document's first node.
            xmlDoc.InsertBefore(xmlDecl, languageNode);
        }


        public override string GetUsedCharacterSet() {
            // A cached set from a load is returned as is until an edit or a new table drops it;
            // only a missing or empty set triggers collection from the current texts.
            if (usedCharacters == null || usedCharacters.Length==0) {
                usedCharacters = CollectUniqueCharacters();
            }
            return this.usedCharacters;
        }

        public override string CurrentLocale {
            get {
                return this.currentLocale;
            }
        }

        /// <summary>
        /// Separator between the group name and the id in keys such as "menu.start".
        /// </summary>
        static char[] KeySplitter = new char[] { '.' };

        public override string this[string key] {
            get {
                return GetLocaString(key);
            }
        }

        /// <summary>
        /// Builds full keys by joining each group name and id with a dot, e.g. group "menu" with id
        /// "start" gives "menu.start".
        /// </summary>
        public override IList<string> GetKeys() {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, LocaGroup> entry in locaGroups) {
                LocaGroup g = entry.Value;
                IList<string> groupKeys = g.GetIDs();
                foreach(string id in groupKeys) {
                    keys.Add( entry.Key+"."+id);
                }
            }
            return keys;
        }
        /// <summary>
        /// Returns null, not an empty list, for an unknown group name.
        /// </summary>
        public override IList<string> GetKeys(string group) {
            LocaGroup gr = null;
            if (locaGroups.TryGetValue(group, out gr)) {
                return gr.GetIDs();
            }
            return null;
        }

        /// <summary>
        /// Only the first two dot-separated parts are used: "menu.start.x" reads id "start" in
        /// group "menu". A key without a dot, an unknown group or an unknown id yields null.
        /// </summary>
        private string GetLocaString( string key ) {

            string[] keys = key.Split(KeySplitter);
            if (keys != null && keys.Length >= 2) {
                LocaGroup group = null;
                if (!locaGroups.TryGetValue(keys[0], out group)) {
                    return null;
                }
                if (group != null) {
                    return group[keys[1]];
                }
            }
            return null;
        }

        /// <summary>
        /// For an existing group, a key with no id or an empty id ("menu" or "menu.") removes the
        /// whole group whatever the value is; a valid id sets the text, or removes it when the
        /// value is null or empty. For a new group, both names must be valid element names and the
        /// value must be non-empty; otherwise nothing changes and false is returned. Any success
        /// drops the cached character set.
        /// </summary>
        public bool Set(string key, string value) {
            bool ok = false;
            string[] keys = key.Split(KeySplitter);
            // Split always yields at least one part, so keys[0] exists; an empty first part, as in
            // ".start", is rejected.
            if (keys != null && keys[0].Length > 0) {
                LocaGroup group = null;
                if (locaGroups.ContainsKey(keys[0])) {
                    group = locaGroups[keys[0]];
                }
                if (group != null) {
                    if (keys.Length == 1 || keys[1] == null ||  keys[1].Length==0) {
                        // Useless.. , so delete it...
                        locaGroups.Remove(keys[0]);
                        ok = true;
                    } else if (IsElementName(keys[1])) {
                        group.Set(keys[1], value);
                        ok = true;
                    }
                } else {
                    // can only create valid entries, so check...
                    if (keys.Length > 1 && IsElementName(keys[0]) && IsElementName(keys[1]) && value != null && value.Length>0) {
                        group = new LocaGroup(keys[0]);
                        group.Set(keys[1], value);
                        locaGroups.Add(keys[0], group);
                        ok = true;
                    }
                }
            }
            if (ok) {
                this.usedCharacters = null;
            }
            return ok;
        }

        // Group and id are saved as element names, which take no prefix (colon) here.
        private static bool IsElementName(string name) {
            return XmlReader.IsName(name) && name.IndexOf(':') < 0;
        }

        // ******************************* Editor Implementation ***********************

        public void InitNewLocaTable(string locale) {
            // Switches to an empty table for the given locale, dropping all groups and the cached
            // character set.
            currentLocale = locale;
            locaGroups.Clear();
            this.usedCharacters = null;
        }

        public IList<string> GetLocaGroupNames() {
            List<string> grpNames = new List<string>();
            foreach (KeyValuePair<string, LocaGroup> entry in locaGroups) {
                grpNames.Add(entry.Key);
            }
            return grpNames;
        }
        /// <summary>
        /// Returns null for an unknown group, as GetKeys(string) does.
        /// </summary>
        public IList<string> GetLocaIDs(string groupName) {
            if (!locaGroups.ContainsKey(groupName)) {
                return null;
            }
            return locaGroups[groupName].GetIDs();
        }

        /// <summary>
        /// Counts ids across all groups; a group emptied by Set still exists but adds zero.
        /// </summary>
        public override int NumEntries {
            get {
                int count = 0;
                foreach (KeyValuePair<string, LocaGroup> entry in locaGroups) {
                    count += entry.Value.NumEntries;
                }
                return count;
            }
        }

        // used to collect and sort for each (snap) export
        private string CollectUniqueCharacters() {
            // Only text values feed the set, not group names or ids. The result is sorted by char
            // code, so "ba" becomes "ab".
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, LocaGroup> entry in locaGroups) {
                entry.Value.CollectUniqueCharacters(sb);
            }

            string all = sb.ToString();
            char[] chars = all.ToCharArray();
            Array.Sort(chars);
            return new string(chars);
        }
    }
}
