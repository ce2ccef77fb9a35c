using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds one scene a process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host example does, with its own persistent data folder and the content server's files.
public abstract class GameTest : IDisposable
{
    protected const string Selection = "Canvas/SelectionPanel(Clone)";
    protected const string Rows = Selection + "/panel_Main/scroll_AlbumParent/viewport/content";
    protected const string Hud = "GamePanelCanvas/GamePanel";
    protected const string Board = "Canvas/GamePanel(Clone)/mask_ColoringBoard/ColoringBoard";
    protected readonly string dataPath = Directory.CreateTempSubdirectory("coloring").FullName;
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", WebRoot);
        Console.SetOut(log);
        Start();
    }

    protected static string WebRoot
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "cdn"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "cdn");
        }
    }

    protected string Log { get { return log.ToString(); } }

    // A fresh launch on the same data, after ten frames.
    protected void Start()
    {
        Host.Start();
        Engine.RunFrames(10);
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands) Assert.Equal(string.Empty, Host.Execute(command));
    }

    protected static GameObject Find(string path)
    {
        return Host.Find(path);
    }

    protected static string TextOf(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    // Thumbnail t of album row r on the albums page, both counted from 1 in the order they were spawned.
    protected static string Tile(int row, int tile)
    {
        return Rows + "/item_AlbumObject(Clone)[" + row + "]/scroll_Children/viewport/content/item_Texture(Clone)[" + tile + "]";
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Directory.Delete(dataPath, true);
        Assert.DoesNotContain("Exception:", log.ToString());
    }
}
