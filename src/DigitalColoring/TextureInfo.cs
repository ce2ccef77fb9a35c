/*
 * Holds one colouring image's data: its parts, read from JSON, plus the SVG text and recolour PNG
 * bytes passed in. The constructor builds the part list and numbers the parts by colour.
 * ParseParts and ClearParts build and free each part's pixel data, and IsParseParts stops a second
 * parse. SetSVGGeometry takes the parsed SVG shapes. A raster image just keeps them. A pure vector
 * image first gives every filled shape a unique colour, binds each part to its shape, then whitens
 * the shapes and groups them in tens.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Geometry = Unity.VectorGraphics.VectorUtils.Geometry;

namespace DigitalColoring
{
    public class TextureInfo
    {
        public TextureInfo()
        {

        }
        public TextureInfo(string name, string json, string svgstr, byte[] recolor,bool isPureVector)
        {
            Name = name;
            // Each JSON record with numberSize 0 is dropped. Part ids come from the record index
            // i, so kept parts can have gaps such as 0, 2, 3.
            var tempList = JsonMapper.ToObject<List<TempInfo>>(json);
            PartsList = new List<Part>();
            for (int i = 0; i < tempList.Count; i++)
            {
                if (tempList[i].numberSize.Equals(0)) continue;
                // color and colorFamily are read as "#RRGGBB" hex, two characters per channel
                // after the "#", with alpha forced to 255. For example, "#FF8000" becomes (255,
                // 128, 0, 255).
                var partColor = new Color32((byte)Convert.ToInt32(tempList[i].color.Substring(1, 2), 16), (byte)Convert.ToInt32(tempList[i].color.Substring(3, 2), 16), (byte)Convert.ToInt32(tempList[i].color.Substring(5, 2), 16), 255);
                var partFamilyColor = new Color32((byte)Convert.ToInt32(tempList[i].colorFamily.Substring(1, 2), 16), (byte)Convert.ToInt32(tempList[i].colorFamily.Substring(3, 2), 16), (byte)Convert.ToInt32(tempList[i].colorFamily.Substring(5, 2), 16), 255);
                var part = new Part(i, new Vec2(tempList[i].X, tempList[i].Y), partColor, partFamilyColor, tempList[i].numberSize, tempList[i].XMin, tempList[i].XMax, tempList[i].YMin, tempList[i].YMax);
                PartsList.Add(part);
            }
            // Colour ids start at 1 and follow first appearance in part order. Part colours A, B,
            // A, C get ids 1, 2, 1, 3, so equal colours share an id.
            Dictionary<Color32, int> tempDict = new Dictionary<Color32, int>();
            var colorIdCount = 0;
            foreach (var item in PartsList)
            {
                var itemColor = item.PartColor;
                if (tempDict.ContainsKey(itemColor))
                {
                    item.SetColorId(tempDict[itemColor]);
                }
                else
                {
                    colorIdCount++;
                    tempDict.Add(itemColor, colorIdCount);
                    item.SetColorId(colorIdCount);
                }
            }

            SVGStr = svgstr;
            RecolorPng = recolor;

            IsPureVector = isPureVector;
        }
        public string Name { get; private set; }
        public int TexWidth { get; private set; }
        public int TexHeight { get; private set; }
        public string SVGStr { get; private set; }
        public bool IsPureVector { get; private set; }
        public int SVGWidth { get; private set; }
        public int SVGHeight { get; private set; }
        public List<Part> PartsList { get; private set; }
        public byte[] RecolorPng { get; private set; }
        public bool IsColorful { get; private set; }
        public byte[] ColorfulPng { get; private set; }
        public bool IsParseParts { get; private set; }
        public List<Geometry> SVGGeometry { get; private set; }
        public List<List<Geometry>> List_PureVectorGeometrys { get; private set; }
        /// <summary>
        /// 解析每个Part的数据，每次启动游戏只需要解析一次即可
        /// </summary>
        public void ParseParts()
        {
            // Repeat calls return at once. ClearParts resets the flag, so the next call parses
            // again.
            if (IsParseParts) return;
            foreach (var item in PartsList)
            {
                item.ParsePixelsVectors();
            }
            IsParseParts = true;
        }
        public void ClearParts()
        {
            foreach (var item in PartsList)
            {
                item.ClearPixelsVectors();
            }
            IsParseParts = false;
        }

        /// <summary>
        /// Only the isColored marks are reset; parsed data and IsParseParts stay as they are.
        /// </summary>
        public void ClearHistoricalColored()
        {
            foreach (var item in PartsList)
            {
                item.isColored = false;
            }
        }

        /// <summary>
        /// Linear scan by PartId. It returns false for an empty list or for an id whose record was
        /// skipped.
        /// </summary>
        public bool ContainsPartId(int id)
        {
            bool value = false;
            foreach (var item in PartsList)
            {
                if (item.PartId.Equals(id))
                {
                    value = true;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// svg图片的数据
        /// 每次选择图片，把svg数据设置到对应的part上
        /// </summary>
        public void SetSVGGeometry(List<Geometry> geometry)
        {
            if (!IsPureVector)
            {
                SVGGeometry = geometry;
            }
            else
            {
                // GeoDict and GeoIndexDict give, for each unique colour, the shape and its index
                // in geometry. tempColorDict lists the colours derived from a base colour.
                // trueColorDict maps every claimed colour back to its base colour, and each new
                // colour is checked against it.
                Dictionary<Color, List<Color>> tempColorDict = new Dictionary<Color, List<Color>>();
                Dictionary<Color32, Geometry> GeoDict = new Dictionary<Color32, Geometry>();
                Dictionary<Color32, int> GeoIndexDict = new Dictionary<Color32, int>();
                Dictionary<Color, Color> trueColorDict = new Dictionary<Color, Color>();
                for (int i = 0; i < geometry.Count; i++)
                {
                    var item = geometry[i];
                    // Unfilled and black shapes are never matched to parts; they keep their colour
                    // and only take part in the grouping below.
                    if (item.Fill == null || item.Color == Color.black) continue;
                    if (!GeoDict.ContainsKey(item.Color))
                    {
                        GeoDict.Add(item.Color, item);
                        GeoIndexDict.Add(item.Color, i);
                        var colorlist = new List<Color>() { item.Color };
                        tempColorDict.Add(item.Color, colorlist);
                        trueColorDict.Add(item.Color, item.Color);
                    }
                    else
                    {

                        var colorCover = (Color32)item.Color;
                        var colorIsContained = colorCover;
                        // tempColorDict is looked up by the shape's current colour. A colour that
                        // was itself produced by an earlier shift and never seen as a base colour
                        // starts a list of its own, and is shifted on from there.
                        if (!tempColorDict.ContainsKey(item.Color))
                        {
                            tempColorDict.Add(item.Color, new List<Color>() { item.Color });
                        }
                        // The shift starts from how many colours the base already has, so
                        // successive clashes try new offsets. The loop runs until the shifted
                        // colour is unclaimed.
                        int colorsIndex = tempColorDict[item.Color].Count;
                        while (trueColorDict.ContainsKey(colorIsContained))
                        {
                            // The bits of colorsIndex are dealt round-robin: bit 0 to red, 1 to
                            // green, 2 to blue, 3 to red again. Each channel gets five bits, so
                            // each offset is 0 to 31. Example: index 1 gives offsets (1, 0, 0), 3
                            // gives (1, 1, 0) and 8 gives (2, 0, 0).
                            var one = ((colorsIndex >> 12) & 1) * 16 + ((colorsIndex >> 9) & 1) * 8 + ((colorsIndex >> 6) & 1) * 4 + ((colorsIndex >> 3) & 1) * 2 + (colorsIndex & 1);
                            var two = ((colorsIndex >> 13) & 1) * 16 + ((colorsIndex >> 10) & 1) * 8 + ((colorsIndex >> 7) & 1) * 4 + ((colorsIndex >> 4) & 1) * 2 + ((colorsIndex >> 1) & 1);
                            var three = ((colorsIndex >> 14) & 1) * 16 + ((colorsIndex >> 11) & 1) * 8 + ((colorsIndex >> 8) & 1) * 4 + ((colorsIndex >> 5) & 1) * 2 + ((colorsIndex >> 2) & 1);
                            // Channels at or below 128 move up and the rest move down, so with
                            // offsets up to 31 the result stays within 0 to 255. A second (200,
                            // 50, 50) shape with index 1 becomes (199, 50, 50).
                            var r = colorCover.r <= 128 ? colorCover.r + one : colorCover.r - one;
                            var g = colorCover.g <= 128 ? colorCover.g + two : colorCover.g - two;
                            var b = colorCover.b <= 128 ? colorCover.b + three : colorCover.b - three;
                            var a = 255;
                            colorIsContained = new Color32((byte)r, (byte)g, (byte)b, (byte)a);
                            colorsIndex++;
                        }
                        // The shape's own colour becomes the unique one, and it is stored in
                        // GeoDict under that colour.
                        item.Color = colorIsContained;
                        GeoDict.Add(item.Color, item);
                        GeoIndexDict.Add(item.Color, i);
                        tempColorDict[colorCover].Add(colorIsContained);
                        trueColorDict.Add(colorIsContained, colorCover);
                    }
                }
                foreach (var item in PartsList)
                {
                    // Each part finds its shape by ColorIndex; a missing key is logged before the
                    // lookup.
                    if (!GeoDict.ContainsKey(item.ColorIndex))
                    {
                        Debug.LogError("!GeoDict.ContainsKey(item.ColorIndex)");
                    }
                    item.SetGeometry(GeoDict[item.ColorIndex], GeoIndexDict[item.ColorIndex]);
                }
                tempColorDict = null;
                GeoDict = null;
                GeoIndexDict = null;
                trueColorDict = null;
                List_PureVectorGeometrys = new List<List<Geometry>>();
                // Shapes are split into groups of ten in list order. 23 shapes give 3 groups of
                // 10, 10 and 3, and shape i goes to group i / 10.
                var count = Mathf.CeilToInt(geometry.Count / 10f);
                for (int i = 0; i < count; i++)
                {
                    var pureList = new List<Geometry>();
                    List_PureVectorGeometrys.Add(pureList);
                }
                for (int i = 0; i < geometry.Count; i++)
                {
                    // Filled, non-black shapes in the list passed in are painted white; black and
                    // unfilled ones keep their colour.
                    if (geometry[i].Fill != null && !geometry[i].Color.Equals(Color.black))
                    {
                        geometry[i].Color = Color.white;
                    }
                    var index = Mathf.FloorToInt(i / 10f);
                    List_PureVectorGeometrys[index].Add(geometry[i]);
                }
            }
        }

        public void SetColorfulPng(byte[] colorfulPng)
        {
            ColorfulPng = colorfulPng;
        }

        public void SetIsColorful(bool value)
        {
            IsColorful = value;
        }
    }
}
