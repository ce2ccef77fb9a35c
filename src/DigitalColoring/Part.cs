/*
 * Holds one colorable region of a picture: its id, colors, number size and the bounding rectangle
 * it covers, and can expand a packed bitmask into the pixel coordinates it fills. The constructor
 * derives the rectangle's origin and size from the min/max bounds. ParsePixelsVectors decodes
 * Base64Str into PixelsVectors, and ClearPixelsVectors drops that list again, so the two bracket
 * any use of the pixel list. SetGeometry ties the region to a VectorUtils geometry and its index.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.VectorGraphics;
using UnityEngine;
namespace DigitalColoring
{
    public class Part
    {
        public bool isColored;
        public Part()
        {

        }
        public Part(int partid, Vec2 centerPoint, Color32 colorIndex, Color32 partColor, int numberSize, int xmin, int xmax, int ymin, int ymax)
        {
            PartId = partid;
            CenterPoint = centerPoint;
            ColorIndex = colorIndex;
            PartColor = partColor;
            MaxR = numberSize;
            // Flips y so the rectangle is anchored at its lower-left corner in the UI system
            // described below: with xmin=100, xmax=150, ymin=200 and ymax=260 the start point is
            // (100, 764), the width is 50 and the height is 60.
            PartStartPoint = new Vec2(xmin, 1024 - ymax);
            PartWidth = xmax - xmin;
            PartHeight = ymax - ymin;
            PosXMin = xmin;
            PosXMax = xmax;
            PosYMin = ymin;
            PosYMax = ymax;
        }
        /// <summary>
        /// PART的Id
        /// </summary>
        public int PartId { get; private set; }
        /// <summary>
        /// 部分中心距离边界的最大半径
        /// </summary>
        public int MaxR { get; private set; }

        /// <summary>
        /// PART的中心点
        /// </summary>
        public Vec2 CenterPoint { get; private set; }
        /// <summary>
        /// PART数据对应的ColorId
        /// </summary>
        public int ColorId { get; private set; }
        /// <summary>
        /// PART数据对应的颜色
        /// </summary>
        public Color32 PartColor { get; private set; }
        /// <summary>
        ///在UI 坐标系中
        ///PART的小矩形区域的二维数组左下角起始点坐标
        /// </summary>
        public Vec2 PartStartPoint { get; private set; }
        /// <summary>
        ///PART的小矩形区域的宽度,作为一个二维数组的时候的长度
        /// </summary>
        public int PartWidth { get; private set; }
        /// <summary>
        /// PART的小矩形区域的高度，作为一个二维数组的时候的宽度
        /// </summary>
        public int PartHeight { get; private set; }
        /// <summary>
        /// PART的小矩形区域的左外边界
        /// </summary>
        public int PosXMin { get; private set; }
        /// <summary>
        /// PART的小矩形区域的右外边界
        /// </summary>
        public int PosXMax { get; private set; }
        /// <summary>
        /// PART的小矩形区域的上外边界
        /// </summary>
        public int PosYMin { get; private set; }
        /// <summary>
        /// PART的小矩形区域的下外边界
        /// </summary>
        public int PosYMax { get; private set; }
        /// <summary>
        /// PART对应的编码字符串
        /// </summary>
        public string Base64Str { get; private set; }
        /// <summary>
        /// PART里的像素矩阵
        /// </summary>
        public List<Vec2> PixelsVectors { get; private set; }
        /// <summary>
        /// 数字大小调整
        /// </summary>
        public int NumberSize { get; private set; }
        /// <summary>
        /// Part的颜色用于颜色填充
        /// </summary>
        public Color32 ColorIndex { get; private set; }
        /// <summary>
        /// Part的填充部分
        /// </summary>
        public VectorUtils.Geometry Geom { get; private set; }
        /// <summary>
        /// Part的填充部分的索引
        /// </summary>
        public int GeomIndex { get; private set; }
        #region 属性更改
        /// <summary>
        /// 更改PART的ColorId
        /// </summary>
        public void SetColorId(int id)
        {
            ColorId = id;
        }
        public void SetGeometry(VectorUtils.Geometry geom, int index)
        {
            Geom = geom;
            GeomIndex = index;
        }
        #endregion

        #region 计算像素坐标
        /// <summary>
        /// 解析字符串,并设置PART里的像素矩阵
        /// </summary>
        public void ParsePixelsVectors()
        {
            // A fresh list is made on each call, so parsing again never duplicates pixels.
            PixelsVectors = new List<Vec2>();
            //从base64还原bits数组
            byte[] bytesFromStr = System.Convert.FromBase64String(Base64Str);
            // BitArray takes the bits of each byte lowest bit first, so bit index 0 is the lowest
            // bit of the first decoded byte.
            System.Collections.BitArray bits = new System.Collections.BitArray(bytesFromStr);
            for (int y = 0; y < PartHeight; y++)
            {
                for (int x = 0; x < PartWidth; x++)
                {

                    // Bits are in row-major order over the rectangle: with width 50, local pixel
                    // (3, 2) reads bit 103. The decoded data must hold at least
                    // PartWidth*PartHeight bits, or Get throws. Each set bit becomes an absolute
                    // coordinate by adding PartStartPoint.
                    int bitIndex = y * PartWidth + x;
                    if (!bits.Get(bitIndex))
                        continue;
                    Vec2 pixelVector = new Vec2(x + PartStartPoint.x, y + PartStartPoint.y);
                    PixelsVectors.Add(pixelVector);
                }

            }
        }
        /// <summary>
        /// 清除PART里的像素矩阵
        /// </summary>
        public void ClearPixelsVectors()
        {
            // Throws if called before ParsePixelsVectors. Afterwards PixelsVectors stays null
            // until it is parsed again.
            PixelsVectors.Clear();
            PixelsVectors = null;
        }
        #endregion
    }

}
