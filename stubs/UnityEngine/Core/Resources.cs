// Stand-in for UnityEngine.Resources (not Unity's code): written from the project's calls.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Reads the Resources folder next to the program.</summary>
    public static class Resources
    {
        /// <summary>The file at path (without extension) below Resources: a .txt, .xml or .bytes file gives a
        /// TextAsset, a .wav file (plain PCM) an AudioClip of its length; anything else, or nothing, gives null.</summary>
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
                if (Path.GetFileNameWithoutExtension(file) == stem && extension == ".wav")
                {
                    // The byte rate stands at offset 28 of the header, the samples after its 44 bytes.
                    byte[] wave = File.ReadAllBytes(file);
                    return new AudioClip((wave.Length - 44) / (float)BitConverter.ToInt32(wave, 28)) { name = stem };
                }
            }
            return null;
        }
    }
}
