/*
 * Tests the localisation table behind ILocaManager: loading XML from a file or from bytes, looking
 * texts up by "Group.Id" keys, editing through the editor from GetEditor, and saving to a file or
 * to text. It also covers the character set made from the texts. Every test reloads the one shared
 * instance from Instance(), so earlier state is replaced rather than reset. Saved output is fed
 * straight back into a load to show that it round-trips.
 */
using System.IO;
using System.Text;
using GarvoMex;
using Xunit;

/// <summary>
/// GarvoMex: load, look up, edit, save and the character set, through the shared ILocaManager
/// instance (hence the collection: tests that use it must not run at the same time).
/// </summary>
[Collection("Loca")]
public class GarvoMexTests {
    const string Table = "<language id=\"en\"><Menu><Start>Start</Start><Quit>Quit</Quit></Menu>"
        + "<Hud><Money>Money: {0} €</Money></Hud></language>";

    /// <summary>
    /// Encodes the XML as UTF-8 bytes for LoadFromText and fails the test at once if the table is
    /// refused; it returns the shared instance, so any reference a test already holds sees the
    /// reload too.
    /// </summary>
    static ILocaManager LoadText(string xml) {
        ILocaManager loca = ILocaManager.Instance();
        Assert.True(loca.LoadFromText(Encoding.UTF8.GetBytes(xml)));
        return loca;
    }

    static string TempFile(string text) {
        // GetTempFileName creates an empty file with a unique name and WriteAllText overwrites it,
        // so the caller deletes it after loading.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void LoadFromFile_ReadsLocaleAndTexts() {
        string path = TempFile("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<language id=\"de\">\n  <Menu>\n"
            + "    <Quit>Beenden</Quit>\n  </Menu>\n</language>\n");
        ILocaManager loca = ILocaManager.Instance();
        Assert.True(loca.Load(path));
        File.Delete(path);
        Assert.Equal("de", loca.CurrentLocale);
        Assert.Equal("Beenden", loca["Menu.Quit"]);
        // The indentation between elements adds no entries; only the Quit text counts.
        Assert.Equal(1, loca.NumEntries);
        Assert.Equal(new[] { "Menu.Quit" }, loca.GetKeys());
    }

    [Fact]
    public void LoadWithComments_ReadsOnlyTheTexts_AndSavesBack() {
        ILocaManager loca = LoadText("<!-- texts --><language id=\"en\"><!-- menu --><Menu><!-- first -->"
            + "<Start>Start<!-- button --></Start><Quit>Quit</Quit></Menu></language>");
        // XML comments are skipped, even one inside a text element, and keys come out in document
        // order.
        Assert.Equal(new[] { "Menu.Start", "Menu.Quit" }, loca.GetKeys());
        Assert.Equal("Start", loca["Menu.Start"]);
        Assert.Equal(new[] { "Menu" }, ILocaManager.GetEditor().GetLocaGroupNames());

        // The saved text goes back into the same instance, so the earlier loca reference sees the
        // reloaded table.
        LoadText(ILocaManager.GetEditor().SaveToText());
        Assert.Equal(new[] { "Menu.Start", "Menu.Quit" }, loca.GetKeys());
    }

    [Fact]
    public void LoadFromBytes_WithByteOrderMark_ReadsTexts() {
        // UTF-8's preamble is the byte-order mark; prefixing it checks that the loader reads past
        // it.
        byte[] bom = Encoding.UTF8.GetPreamble();
        byte[] body = Encoding.UTF8.GetBytes(Table);
        byte[] bytes = new byte[bom.Length + body.Length];
        bom.CopyTo(bytes, 0);
        body.CopyTo(bytes, bom.Length);
        ILocaManager loca = ILocaManager.Instance();
        Assert.True(loca.LoadFromText(bytes));
        Assert.Equal("en", loca.CurrentLocale);
        Assert.Equal("Money: {0} €", loca["Hud.Money"]);
        Assert.Equal("Start", loca["Menu.Start"]);
        Assert.Equal(3, loca.NumEntries);
    }

    [Fact]
    public void EditAndSaveToFile_LoadsBackWithTheEdit() {
        ILocaManager loca = LoadText(Table);
        ILocaEdit editor = ILocaManager.GetEditor();
        // Set returns true both for changing an existing entry and for creating one in a new
        // group.
        Assert.True(editor.Set("Menu.Start", "Go"));
        Assert.True(editor.Set("Help.Title", "Help"));
        string path = Path.GetTempFileName();
        // Save returns the character set it wrote: the distinct characters of Go, Quit, Money: {0}
        // € and Help in ordinal order, so the space comes first, capitals before lower case and €
        // last.
        Assert.Equal(" 0:GHMQeilnoptuy{}€", editor.Save(path));

        Assert.True(loca.Load(path));
        File.Delete(path);
        Assert.Equal("en", loca.CurrentLocale);
        Assert.Equal("Go", loca["Menu.Start"]);
        Assert.Equal("Help", loca["Help.Title"]);
        Assert.Equal("Money: {0} €", loca["Hud.Money"]);
        // The three loaded entries plus the new Help.Title.
        Assert.Equal(4, loca.NumEntries);
    }

    [Fact]
    public void SaveToText_EmbedsCharacterSetAndLoadsBack() {
        ILocaManager loca = LoadText(Table);
        ILocaEdit editor = ILocaManager.GetEditor();
        editor.Set("Menu.Quit", "Exit");
        string xml = editor.SaveToText();
        // The declaration is written with no line break before the root, and the language id is
        // kept.
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><language id=\"en\">", xml);
        // The character set is written as the root's last child, after the text groups.
        Assert.EndsWith("<characterset> 0:EMSaeinortxy{}€</characterset></language>", xml);

        LoadText(xml);
        Assert.Equal("Exit", loca["Menu.Quit"]);
        Assert.Equal("Start", loca["Menu.Start"]);
        Assert.Equal(3, loca.NumEntries);
        Assert.Equal(" 0:EMSaeinortxy{}€", loca.GetUsedCharacterSet());
    }

    [Fact]
    public void CharacterSet_IsCollectedSortedAndDistinct_UnlessStoredInTheTable() {
        ILocaManager loca = LoadText("<language id=\"en\"><A><x>cab</x></A><B><y>bad</y></B></language>");
        // Without a stored set, the set is collected from all texts: c, a and b from cab plus d
        // from bad, sorted and without duplicates.
        Assert.Equal("abcd", loca.GetUsedCharacterSet());
        LoadText("<language id=\"en\"><A><x>cab</x></A><characterset>xyz</characterset></language>");
        // A stored characterset element is used as it is, even though the text cab doesn't match
        // it, and it is not counted as an entry.
        Assert.Equal("xyz", loca.GetUsedCharacterSet());
        Assert.Equal(1, loca.NumEntries);
    }

    [Fact]
    public void CharacterSet_FollowsTheEditsAndANewTable() {
        ILocaManager loca = LoadText("<language id=\"en\"><A><x>cab</x></A><characterset>abc</characterset></language>");
        ILocaEdit editor = ILocaManager.GetEditor();
        Assert.True(editor.Set("A.y", "dog"));
        // An edit merges its new characters into the stored set: d, g and o from dog join abc.
        Assert.Equal("abcdgo", loca.GetUsedCharacterSet());
        editor.InitNewLocaTable("de");
        // A new table has no texts and so an empty set.
        Assert.Equal("", loca.GetUsedCharacterSet());
        Assert.True(editor.Set("B.z", "xyz"));
        Assert.Equal("xyz", loca.GetUsedCharacterSet());
    }

    [Fact]
    public void Lookup_OnlyGroupAndIdCount_MissingOrMalformedKeysGiveNull() {
        ILocaManager loca = LoadText(Table);
        // Only the first two dot-separated parts are used, so a trailing .extra still finds
        // Menu.Quit.
        Assert.Equal("Quit", loca["Menu.Quit.extra"]);
        Assert.Null(loca["Menu"]);
        Assert.Null(loca["Options.Quit"]);
        Assert.Null(loca["Menu.Options"]);
        Assert.Null(loca["menu.quit"]);
        // An unknown group gives null from GetKeys and GetLocaIDs rather than an empty list.
        Assert.Null(loca.GetKeys("Options"));
        Assert.Null(ILocaManager.GetEditor().GetLocaIDs("Options"));
    }

    [Fact]
    public void Load_RootOtherThanLanguage_IsRefused() {
        ILocaManager loca = ILocaManager.Instance();
        Assert.False(loca.LoadFromText(Encoding.UTF8.GetBytes("<table id=\"en\"><Menu><Quit>Quit</Quit></Menu></table>")));
        // A refused load leaves no entries behind.
        Assert.Equal(0, loca.NumEntries);
    }

    [Fact]
    public void Set_EmptyValueDeletesTheEntry_AndCreatesOnlyValidEntries() {
        ILocaManager loca = LoadText(Table);
        ILocaEdit editor = ILocaManager.GetEditor();
        // An empty or null value removes the entry and still reports success.
        Assert.True(editor.Set("Menu.Start", ""));
        Assert.Null(loca["Menu.Start"]);
        Assert.True(editor.Set("Hud.Money", null));
        // An emptied group keeps its name but has no ids.
        Assert.Equal(new[] { "Menu", "Hud" }, editor.GetLocaGroupNames());
        Assert.Empty(editor.GetLocaIDs("Hud"));
        Assert.Equal(1, loca.NumEntries);

        // Deleting in a group that doesn't exist, or using a key with an empty group or id part,
        // returns false and creates nothing.
        Assert.False(editor.Set("Options.Sound", ""));
        Assert.False(editor.Set("Options.", "Sound"));
        Assert.False(editor.Set(".Sound", "Sound"));
        Assert.Equal(2, editor.GetLocaGroupNames().Count);
    }

    [Fact]
    public void Set_GroupOrIdThatIsNoXmlName_IsRefused_SoTheTableStillSaves() {
        ILocaManager loca = LoadText(Table);
        ILocaEdit editor = ILocaManager.GetEditor();
        // A space, a leading digit or a colon can't be part of an XML element name, so Set refuses
        // these keys and the table keeps its three entries.
        Assert.False(editor.Set("Menu.Start game", "Go"));
        Assert.False(editor.Set("Main menu.Start", "Go"));
        Assert.False(editor.Set("Menu.1st", "Go"));
        Assert.False(editor.Set("My:Menu.Start", "Go"));
        Assert.Equal(3, loca.NumEntries);
        LoadText(editor.SaveToText());
        Assert.Equal(3, loca.NumEntries);
    }

    [Fact]
    public void Set_GroupNameWithoutId_RemovesTheWholeGroup() {
        ILocaManager loca = LoadText(Table);
        ILocaEdit editor = ILocaManager.GetEditor();
        // A key with no id part removes its whole group, and the value is ignored.
        Assert.True(editor.Set("Menu", "ignored"));
        Assert.Null(loca["Menu.Quit"]);
        Assert.Equal(new[] { "Hud.Money" }, loca.GetKeys());
        // A trailing dot counts the same as no id.
        Assert.True(editor.Set("Hud.", null));
        Assert.Empty(editor.GetLocaGroupNames());
        Assert.Equal(0, loca.NumEntries);
    }
}
