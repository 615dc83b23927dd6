// Stand-in for UnityEngine.Resources (not Unity's code): written from the project's calls.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Reads the Resources folder next to the program.</summary>
    public static class Resources
    {
        /// <summary>The file at path (without extension) below Resources: a .txt, .xml or .bytes file gives a
        /// TextAsset; anything else, or nothing, gives null.</summary>
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string[] files = Directory.GetFiles(folder, stem + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (Path.GetFileNameWithoutExtension(file) == stem
                    && (extension == ".txt" || extension == ".xml" || extension == ".bytes"))
                {
                    return new TextAsset(stem, File.ReadAllText(file));
                }
            }
            return null;
        }
    }
}
