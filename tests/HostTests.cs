using System;
using GUIEx;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The start through the host's scenes: the main menu, New Game on a first start, the welcome
/// window closed, then the HUD. LocaMgr uses the shared ILocaManager, hence the collection.
/// </summary>
[Collection("Loca")]
public class HostTests : IDisposable {
    public void Dispose() {
        End();
    }

    [Fact]
    public void NewGame_FromMenu_DrawsHudWithDateAndCash() {
        Start();
        IGameInterface game = NewGame();

        Assert.False(string.IsNullOrEmpty(game.Date));
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == game.Date);
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == "$500,000");
        Assert.Empty(Failures);
    }
}
