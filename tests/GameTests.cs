using System;
using System.IO;
using System.Linq;
using DigitalColoring;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : GameTest
{
    // The board is 1024 x 1024 in the middle of the 1080 x 1920 screen: board pixel (x, y) is screen (28 + x, 448 + y).
    // cat and star: two parts of colour 1 at (250, 750) and (750, 750), one of colour 2 at (500, 300); rose: colour 1 at
    // (512, 680), colour 2 at (512, 290) and (660, 290).
    private const string Buttons = Hud + "/scroll_ColorBtn/content";
    private const string Labels = Hud + "/mask_ColoringBoard/ColoringBoard/container_text_Digital";

    private static string[] ButtonIds()
    {
        Transform content = Find(Buttons).transform;
        return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(b => b.gameObject.activeSelf).Select(b => b.Find("text_ColorId").GetComponent<Text>().text).ToArray();
    }

    private static int PixelsOf(int partId)
    {
        return GlobalControl.Instance.GetSelectedTextureInfo().PartsList[partId].PixelsVectors.Count;
    }

    // J8: the colour buttons come in ascending order with the smallest selected and its parts hinted in grey; a tap
    // on another colour's part does nothing; a tap on a part colours it, takes its label, counts down and shows the
    // progress; when the colour is done its button goes and the next colour is selected. A failed download of the
    // picture's data takes the loading screen away.
    [Fact]
    public void PlainRasterGame()
    {
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", null);
        Run("click " + Tile(1, 1), "frames 10");
        Assert.False(Find("GamePanelCanvas").transform.Find("item_Loading").gameObject.activeSelf);
        Environment.SetEnvironmentVariable("UNITY_WEB_ROOT", WebRoot);
        Run("click " + Tile(1, 1), "frames 10");
        Assert.Equal(new[] { "1", "2" }, ButtonIds());
        Assert.Equal(1.3f, Find(Buttons + "/btn_Color(Clone)[1]").transform.localScale.x, 3);
        Assert.Equal(PixelsOf(0) + PixelsOf(1), Painted(Board + "/rawImg_Prompt"));
        Run("tap 528 748");
        Assert.Equal(0, Painted(Board + "/rawImg_Coloring"));
        Run("tap 278 1198");
        Assert.Equal(PixelsOf(0), Painted(Board + "/rawImg_Coloring"));
        Assert.Equal(2, ActiveChildren(Labels));
        Assert.Equal("1", TextOf(Hud + "/img_RemainingPartBg/text_RemaingPart"));
        Assert.Equal("33%", TextOf(Hud + "/img_ColoringProgressBg/text_ColoringProgress"));
        Run("tap 778 1198");
        Assert.Equal(new[] { "2" }, ButtonIds());
        Assert.Equal(1.3f, Find(Buttons + "/btn_Color(Clone)[1]").transform.localScale.x, 3);
        Assert.Equal(PixelsOf(2), Painted(Board + "/rawImg_Prompt"));
        Assert.Equal("66%", TextOf(Hud + "/img_ColoringProgressBg/text_ColoringProgress"));
    }

    // J9: a colourful picture colours a mask over its colour artwork; finished, the Completed panel shows the whole
    // artwork without the line draft.
    [Fact]
    public void ColourfulGame()
    {
        Run("click " + Tile(2, 1), "frames 10");
        Assert.False(IsActive(Board + "/rawImg_Coloring"));
        Assert.True(Find(Board + "/rawImg_ColorfulColoring").GetComponent<Mask>().enabled);
        Assert.Equal(1024 * 1024, Painted(Board + "/rawImg_ColorfulColoring/rawImg_Colorful"));
        Run("tap 540 1128");
        Assert.Equal(PixelsOf(0), Painted(Board + "/rawImg_ColorfulColoring"));
        Run("tap 540 738", "tap 688 738", "frames 150");
        Assert.False(Find("Canvas/CompletedPanel(Clone)/Picture/rawImg_ColorfulColoring").GetComponent<Mask>().enabled);
        Assert.False(IsActive("Canvas/CompletedPanel(Clone)/Picture/rawImg_LineDraft"));
        Assert.Equal("100%", GlobalControl.Instance.GetSelectedHistoricalObject().ColoringProgress);
    }

    // J10: a pure-vector picture is drawn by its SVG shapes, ten to a mesh: white areas, the selected colour's in
    // grey, black outlines. A tap finds the part by the recolour map, where a repeated fill colour has its shifted key,
    // and fills its shape; the Completed panel replays the shapes' colours. star: colour 1 at (200, 824), (500, 824),
    // colour 2 at (800, 824) and (200, 324), the repeated fill, colour 3 at (500, 324) and (800, 324).
    [Fact]
    public void PureVectorGame()
    {
        const string meshes = "/container_MeshFilter_LineDraft/";
        Func<string, string> colours = path => string.Join(" ", Find(path).GetComponent<MeshFilter>().mesh.colors.Select(c => c.ToString()));
        Run("click " + Tile(3, 1), "frames 10");
        Assert.False(IsActive(Board + "/rawImg_LineDraft"));
        Assert.Equal("#646464FF #646464FF #FFFFFFFF #FFFFFFFF #FFFFFFFF #FFFFFFFF #000000FF #000000FF #000000FF #000000FF", colours(Board + meshes + "meshFilter_LineDraft"));
        Assert.Equal("#000000FF #000000FF", colours(Board + meshes + "meshFilter_LineDraft(Clone)"));
        Run("tap 528 1272", "tap 228 1272", "tap 228 772");
        Assert.Equal("#FFC107FF #FFC107FF #646464FF #4CAF50FF #FFFFFFFF", string.Join(" ", colours(Board + meshes + "meshFilter_LineDraft").Split(' ').Take(5)));
        Assert.Equal(3, ActiveChildren(Labels));
        Assert.Equal("50%", TextOf(Hud + "/img_ColoringProgressBg/text_ColoringProgress"));
        Run("tap 828 1272", "tap 528 772", "tap 828 772");
        while (GameObject.Find("CompletedPanel(Clone)") == null) Engine.RunFrames(1);
        Run("frames 20");
        string picture = "Canvas/CompletedPanel(Clone)/Picture" + meshes;
        Assert.Equal("#FFC107FF #FFC107FF #4CAF50FF #4CAF50FF #29B6F6FF #29B6F6FF #000000FF", string.Join(" ", colours(picture + "meshFilter_LineDraft").Split(' ').Take(7)));
        Assert.Equal("#000000FF #000000FF", colours(picture + "meshFilter_LineDraft(Clone)"));
    }

    // J11: two fingers spreading zoom the board, one finger pans it without colouring the part it starts and ends on,
    // and the HUD's board with the labels follows. Zoomed three times, screen (984, 1704) is board pixel (660, 760),
    // inside the selected colour's part around (750, 750).
    [Fact]
    public void PanAndPinchTheBoard()
    {
        Run("click " + Tile(1, 1), "frames 10", "pinch 540 960 200");
        Transform board = Find(Board).transform;
        Assert.Equal(3f, board.localScale.x, 3);
        Run("pan 984 1704 100 50", "frames 1");
        Assert.Equal(new Vector2(100, 50), ((RectTransform)board).anchoredPosition);
        Assert.Equal(0, Painted(Board + "/rawImg_Coloring"));
        Transform mirror = Find(Hud + "/mask_ColoringBoard/ColoringBoard").transform;
        Assert.Equal(3f, mirror.localScale.x, 3);
        Assert.Equal(new Vector2(100, 50), ((RectTransform)mirror).anchoredPosition);
    }

    // J12: a hint spends a prompt and zooms to an unfilled part of the selected colour; with none left the native
    // dialog offers a video, and the host's reward adds a prompt, saved at once.
    [Fact]
    public void HintsAndTheirVideo()
    {
        string hint = "click " + Hud + "/btn_FindPart";
        StartOnALaterDay();
        Run("click " + Tile(1, 1), "frames 10", "tap 278 1198", hint, "frames 40");
        Assert.Equal("2", TextOf(Hud + "/btn_FindPart/img_NumberOfPromptsBg/text_NumberOfPrompts"));
        Assert.Equal(1920 * 0.8f / 281, Find(Board).transform.localScale.x, 3);
        Assert.True(Find("Canvas/GamePanel(Clone)").GetComponent<CanvasGroup>().blocksRaycasts);
        Run(hint, "frames 40", hint, "frames 40");
        Assert.Equal("+", TextOf(Hud + "/btn_FindPart/img_NumberOfPromptsBg/text_NumberOfPrompts"));
        Run(hint);
        Assert.Contains("Dialog: 提示 / 提示已用完，看一段视频获得一次提示？ [看视频] [取消]", Log);
        Run("dialog accept");
        Assert.Contains("Android: currentActivity.showRewardVideo(4)", Log);
        Run("reward prompt");
        Assert.Equal("1", TextOf(Hud + "/btn_FindPart/img_NumberOfPromptsBg/text_NumberOfPrompts"));
        Assert.Contains("\"NumberOfPrompts\":1", File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "Historical", "Json")).Single()));
    }

    // J13: leaving a game saves its progress as JSON and a half-size PNG, each named by the MD5 of its path; the
    // thumbnail then shows it, and so does the game after a restart.
    [Fact]
    public void BackSavesProgress()
    {
        Run("click " + Tile(1, 1), "frames 10", "tap 278 1198", "click " + Hud + "/btn_GoBack", "frames 10");
        string json = Path.Combine(dataPath, "Historical", "Json", Md5(dataPath + "/Historical/Json/cat"));
        Assert.Contains("\"ColoringProgress\":\"33%\"", File.ReadAllText(json));
        var picture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        Assert.True(picture.LoadImage(File.ReadAllBytes(Path.Combine(dataPath, "Historical", "Picture", Md5(dataPath + "/Historical/Picture/cat")))));
        Assert.Equal(512, picture.width);
        Assert.Equal("33%", TextOf(Tile(1, 1) + "/img_ColoringProgressBg/text_ColoringProgress"));
        Assert.NotNull(Find(Tile(1, 1) + "/rawImg_HistoricalColoring").GetComponent<RawImage>().texture);
        Start();
        Assert.Equal("33%", TextOf(Tile(1, 1) + "/img_ColoringProgressBg/text_ColoringProgress"));
        Run("frames 10", "click " + Tile(1, 1), "frames 10");
        Assert.Equal(PixelsOf(0), Painted(Board + "/rawImg_Coloring"));
        Assert.Equal(new[] { "1", "2" }, ButtonIds());
        Assert.Equal("1", TextOf(Hud + "/img_RemainingPartBg/text_RemaingPart"));
    }

    private static string Md5(string text)
    {
        return string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    }

    // J14: the last part plays the completion effects, saves the work as finished and opens the Completed panel,
    // which replays the colouring part by part.
    [Fact]
    public void CompletionReplaysTheColouring()
    {
        Run("click " + Tile(1, 1), "frames 10", "tap 278 1198", "tap 778 1198", "tap 528 748", "frames 10");
        Assert.True(Find(Hud + "/effects_Completed/ effects").GetComponent<ParticleSystem>().isPlaying);
        while (GameObject.Find("CompletedPanel(Clone)") == null) Engine.RunFrames(1);
        Assert.Equal(0, Find("Canvas/GamePanel(Clone)").GetComponent<CanvasGroup>().alpha);
        Assert.Contains("\"ColoringProgress\":\"100%\"", File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "Historical", "Json")).Single()));
        const string replay = "Canvas/CompletedPanel(Clone)/Picture/rawImg_Coloring";
        Assert.Equal(0, Painted(replay));
        Run("frames 1");
        Assert.Equal(PixelsOf(0), Painted(replay));
        Run("frames 4");
        Assert.Equal(PixelsOf(0) + PixelsOf(1) + PixelsOf(2), Painted(replay));
    }

    // J15: the Completed panel saves the picture as a PNG with a message, shares it, goes back, and its next-picture
    // button opens the album's next unfinished, unlocked picture, or goes back when the album is gone.
    [Fact]
    public void CompletedPanelButtons()
    {
        const string Completed = "Canvas/CompletedPanel(Clone)";
        SaveWork("Animals", "animals", "cat", "100%", "2026-01-01 10:00:00", 0, 1, 2);
        Start();
        Run("frames 10", "click " + Tile(1, 1), "frames 20", "click " + Completed + "/btn_SaveAsPicture", "frames 3");
        Assert.Equal("已保存到相册", TextOf(Completed + "/text_Message"));
        Assert.Single(Directory.GetFiles(dataPath, "2*_*.png"));
        Run("frames 40");
        Assert.False(IsActive(Completed + "/text_Message"));
        Run("click " + Completed + "/btn_Share", "frames 3");
        Assert.True(File.Exists(Path.Combine(dataPath, "shareImage.png")));
        Run("click " + Completed + "/btn_GoBack", "frames 10");
        Assert.Equal(0, Find(Completed).GetComponent<CanvasGroup>().alpha);
        Assert.True(Find(Selection).GetComponent<CanvasGroup>().blocksRaycasts);
        Run("click " + Tile(1, 1), "frames 20", "click " + Completed + "/btn_NextPicture", "frames 30");
        Assert.Equal(1, Find("Canvas/GamePanel(Clone)").GetComponent<CanvasGroup>().alpha);
        Assert.Equal("fox", GlobalControl.Instance.GetSelectedHistoricalObject().TextureInfoName);
        Assert.Equal("0%", TextOf(Hud + "/img_ColoringProgressBg/text_ColoringProgress"));
        SaveWork("Gone", "animals", "owl", "100%", "2099-01-01 10:00:00", 0, 1, 2);
        Run("back", "frames 10", "click " + Selection + "/panel_Main/btn_Container/btn_HistoricalAlbum", "frames 5", "click " + Selection + "/panel_Main/scroll_HistoricalAlbum/viewport/content/item_Texture(Clone)[1]", "frames 5");
        Run("click " + Selection + "/panel_Main/panel_SelectedHistorical/btn_Share", "frames 20", "click " + Completed + "/btn_NextPicture", "frames 5");
        Assert.Equal(0, Find(Completed).GetComponent<CanvasGroup>().alpha);
        Assert.True(Find(Selection).GetComponent<CanvasGroup>().blocksRaycasts);
    }

    // J19: on the day of the first launch no ad is asked for; on a later day entering a game asks the activity for
    // a banner and an interstitial, and leaving it removes the banner and shows the interstitial.
    [Fact]
    public void AdsAroundAGame()
    {
        Run("click " + Tile(1, 1), "frames 10", "back", "frames 10");
        Assert.DoesNotContain("Android:", Log);
        StartOnALaterDay();
        Run("frames 10", "click " + Tile(1, 1), "frames 10");
        Assert.Contains("Android: currentActivity.AddBannerAds(1)\nAndroid: currentActivity.InitIntAds(1)", Log);
        Run("back");
        Assert.Contains("Android: currentActivity.DestoryAds(1)\nUmeng: Event ShowIntlAds DigitalColoring\nAndroid: currentActivity.ShowInt(1)", Log);
    }

    // J21: the help panel shows on the first game only, and a drag of more than a fifth of a page turns its page; its
    // last page's button closes it, and the help button shows it again from the first page.
    [Fact]
    public void HelpOnTheFirstGameOnly()
    {
        Run("click " + Tile(1, 1), "frames 10");
        Assert.True(IsActive(Hud + "/panel_Help"));
        var help = Find(Hud + "/panel_Help/HelpScroll").GetComponent<HelpScroll>();
        Run("drag " + Hud + "/panel_Help/HelpScroll -300 0", "frames 60");
        Assert.Equal(1, help.CurrentPage);
        Assert.Equal(0.5f, help.horizontalNormalizedPosition, 3);
        Run("drag " + Hud + "/panel_Help/HelpScroll 100 0", "frames 60");
        Assert.Equal(1, help.CurrentPage);
        Run("click " + Hud + "/panel_Help/HelpScroll/viewport/content/page3/btn_Close");
        Assert.False(IsActive(Hud + "/panel_Help"));
        Run("click " + Hud + "/btn_Help");
        Assert.True(IsActive(Hud + "/panel_Help"));
        Assert.Equal(0, help.CurrentPage);
        Assert.Equal(0f, help.horizontalNormalizedPosition, 3);
        Start();
        Run("click " + Tile(1, 1), "frames 10");
        Assert.False(IsActive(Hud + "/panel_Help"));
    }

    // J22: quitting in the middle of a game saves it.
    [Fact]
    public void QuittingSavesTheGame()
    {
        Run("click " + Tile(1, 1), "frames 10", "tap 278 1198", "quit");
        Assert.True(Engine.HasQuit);
        Assert.Contains("\"ColoringProgress\":\"33%\"", File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "Historical", "Json")).Single()));
    }
}
