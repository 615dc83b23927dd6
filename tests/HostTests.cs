using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GUIEx;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The start through the host's scenes: the main menu, New Game on a first start, the welcome
/// window closed, then the HUD. LocaMgr uses the shared ILocaManager, hence the collection.
/// </summary>
[Collection("Loca")]
public class HostTests {
    [Fact]
    public void NewGame_FromMenu_DrawsHudWithDateAndCash() {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        EngineLoop.Reset();
        List<string> failures = new List<string>();
        EngineLoop.Log += (condition, stackTrace, type) => {
            if (type != LogType.Log) failures.Add(type + ": " + condition);
        };
        Scenes.Register();
        EngineLoop.LoadScene(Scenes.Menu);
        EngineLoop.Run(30);

        Click(c => c.Kind == "Button" && c.Text == "New game");
        EngineLoop.Run(60);
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Window" && c.Text == "Welcome");
        Click(c => c.Image == "btn_close");
        EngineLoop.Run(2);

        IGameInterface game = (IGameInterface)UnityEngine.Object.FindObjectOfType(typeof(Main));
        Assert.False(string.IsNullOrEmpty(game.Date));
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == game.Date);
        Assert.Contains(GUIRecorder.Controls, c => c.Kind == "Box" && c.Text == "$500,000");
        Assert.Empty(failures);
        Directory.Delete(folder, true);
    }

    static void Click(Func<GUIRecord, bool> match) {
        Vector2 center = GUIRecorder.Controls.First(match).Center;
        Input.SetMousePosition(center.x, center.y);
        Input.SetMouseButton(0, true);
        EngineLoop.Step();
        Input.SetMouseButton(0, false);
        EngineLoop.Step();
    }
}
