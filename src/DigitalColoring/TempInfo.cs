/*
 * Plain holder of public fields for a point, color texts, a number size and min/max bounds, with
 * no logic.
 */
using UnityEngine;

namespace DigitalColoring
{
    public class TempInfo
    {
        public int X;
        public int Y;
        public string color;
        public string colorFamily;
        public int numberSize;
        public int XMin;
        public int XMax;
        public int YMin;
        public int YMax;
    }
}
