using System;
using System.Collections.Generic;
using GarvoMex;

/// <summary>
/// Loads a loca table, prints its locale, texts and character set, then sets one text and saves
/// the table to a second file.
/// </summary>
class Program {
    static int Main(string[] args) {
        if (args.Length < 2) {
            Console.WriteLine("usage: GarvoMexExample <table.xml> <edited.xml>");
            return 1;
        }
        ILocaManager loca = ILocaManager.Instance();
        if (!loca.Load(args[0])) {
            Console.WriteLine(args[0] + ": not a loca table (root must be <language id=\"..\">)");
            return 1;
        }
        Console.WriteLine("locale: " + loca.CurrentLocale);
        IList<string> keys = loca.GetKeys();
        foreach (string key in keys) {
            Console.WriteLine(key + " = " + loca[key]);
        }
        Console.WriteLine("characters: " + loca.GetUsedCharacterSet());

        ILocaEdit editor = ILocaManager.GetEditor();
        string edited = keys.Count > 0 ? keys[0] : "Example.Text";
        editor.Set(edited, "Edited by the example");
        string characters = editor.Save(args[1]);
        Console.WriteLine("set " + edited + " = " + loca[edited]);
        Console.WriteLine("saved " + args[1] + ", characters: " + characters);
        return 0;
    }
}
