/*
 * Declares the editing side of a locale table: reading texts by key, changing them, listing groups
 * and ids, and saving to a file or a string.
 */
using System.Collections.Generic;

namespace GarvoMex {
    public interface ILocaEdit {
        string Save(string filename);
        string SaveToText();
        bool Set(string key, string value);
        void InitNewLocaTable(string locale);
        string this[string key] { get; }
        IList<string> GetLocaGroupNames();
        IList<string> GetLocaIDs(string groupName);
    }
}
