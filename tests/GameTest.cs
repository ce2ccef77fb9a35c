using System;
using System.IO;
using DigitalColoring;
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

    // A launch on a day after the first launch's, when the ads are asked for.
    protected void StartOnALaterDay()
    {
        PlayerPrefs.SetString("ApplicationFirstLaunchDate", DateTime.Today.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Start();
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

    // Whether the last object of the path is active itself; its parents must be.
    protected static bool IsActive(string path)
    {
        int slash = path.LastIndexOf('/');
        return Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1)).gameObject.activeSelf;
    }

    protected static int ActiveChildren(string path)
    {
        Transform t = Find(path).transform;
        int count = 0;
        for (int i = 0; i < t.childCount; i++) count += t.GetChild(i).gameObject.activeSelf ? 1 : 0;
        return count;
    }

    // The pixels of a raw image's texture that are not transparent.
    protected static int Painted(string path)
    {
        var texture = (Texture2D)Find(path).GetComponent<RawImage>().texture;
        int count = 0;
        foreach (Color32 pixel in texture.GetPixels32()) count += pixel.a > 0 ? 1 : 0;
        return count;
    }

    // A saved work as GamePanel writes it, through the game's own HistoricalManager.
    protected static void SaveWork(string album, string folder, string name, string progress, string time, params int[] parts)
    {
        GlobalControl.Instance.SaveHistoricalObject(name, "{\"AlbumName\":\"" + album + "\",\"TextureInfoName\":\"" + name + "\",\"TextureInfoFolderName\":\"" + folder + "\",\"ColoringProgress\":\"" + progress + "\",\"NumberOfPrompts\":3,\"StorageTime\":\"" + time + "\",\"List_HistoricalColoring\":[" + string.Join(",", parts) + "],\"IsPureVector\":false,\"IsColorful\":false}");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Directory.Delete(dataPath, true);
        Assert.DoesNotContain("Exception:", log.ToString());
    }
}
