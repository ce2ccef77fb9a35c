using System.Collections.Generic;
using System.Linq;
using DigitalColoring;
using Unity.VectorGraphics;
using UnityEngine;
using Xunit;
using Geometry = Unity.VectorGraphics.VectorUtils.Geometry;

// The rules the jobs rest on, through the game's own classes.
public class RuleTests
{
    private static string Part(string color, string family, int numberSize)
    {
        return "{\"X\":50,\"Y\":60,\"color\":\"" + color + "\",\"colorFamily\":\"" + family + "\",\"numberSize\":" + numberSize + ",\"XMin\":10,\"XMax\":90,\"YMin\":20,\"YMax\":300}";
    }

    private static Geometry Shape(Color32 color)
    {
        return new Geometry { Fill = new SolidFill(), Color = color };
    }

    // Pure-vector parts: those without a number are dropped though their index stays the part id, colour ids follow
    // the display colours' first appearance, and boxes turn from top-left into bottom-left coordinates.
    [Fact]
    public void VectorPartsTakeIdsAndColourIds()
    {
        string json = "[" + string.Join(",", Part("#0A0A0A", "#FF0000", 40), Part("#141414", "#00FF00", 0), Part("#1E1E1E", "#00FF00", 40), Part("#282828", "#FF0000", 40)) + "]";
        var info = new TextureInfo("p", json, "<svg/>", null, true);
        Assert.Equal(new[] { 0, 2, 3 }, info.PartsList.Select(p => p.PartId));
        Assert.Equal(new[] { 1, 2, 1 }, info.PartsList.Select(p => p.ColorId));
        Assert.Equal(new Vec2(10, 724), info.PartsList[0].PartStartPoint);
        Assert.Equal(new Color32(30, 30, 30, 255), info.PartsList[1].ColorIndex);
    }

    // A repeated fill colour whose channels are at or under 128 is shifted up to a key of its own: (10, 10, 10) again
    // is the part coloured (11, 10, 10), and a shape that really is (11, 10, 10) then goes on to (12, 10, 10).
    [Fact]
    public void RepeatedDarkFillIsShiftedUp()
    {
        string json = "[" + string.Join(",", Part("#0A0A0A", "#FF0000", 40), Part("#0B0A0A", "#FF0000", 40), Part("#0C0A0A", "#FF0000", 40)) + "]";
        var info = new TextureInfo("p", json, "<svg/>", null, true);
        info.SetSVGGeometry(new List<Geometry> { Shape(new Color32(10, 10, 10, 255)), Shape(new Color32(10, 10, 10, 255)), Shape(new Color32(11, 10, 10, 255)) });
        Assert.Equal(1, info.PartsList[1].GeomIndex);
        Assert.Equal(2, info.PartsList[2].GeomIndex);
    }

    // A part's Base64 mask holds one bit a pixel, row by row from its start point, lowest bit first.
    [Fact]
    public void PartMaskBitsArePixels()
    {
        TextureInfo info = new JsonParserManager(null).ParseTextureInfo("{\"PartsList\":[{\"PartStartPoint\":{\"x\":100,\"y\":200},\"PartWidth\":3,\"PartHeight\":2,\"Base64Str\":\"JQ==\"}]}");
        info.ParseParts();
        Assert.Equal(new[] { new Vec2(100, 200), new Vec2(102, 200), new Vec2(102, 201) }, info.PartsList[0].PixelsVectors);
        info.ClearParts();
        Assert.Null(info.PartsList[0].PixelsVectors);
    }
}
