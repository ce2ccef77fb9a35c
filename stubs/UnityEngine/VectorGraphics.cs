// Stand-in for Unity's Vector Graphics package (a renderer: not rebuilt). ImportSVG reads the SVG's shapes with
// their fill (none when fill="none") or else stroke colour; TessellateScene gives one Geometry a shape, in document
// order, without triangles; FillMesh records the geometries' colours on the mesh.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Unity.VectorGraphics
{
    public interface IFill
    {
    }

    public class SolidFill : IFill
    {
    }

    public class Scene
    {
        internal readonly List<VectorUtils.Geometry> shapes = new List<VectorUtils.Geometry>();
    }

    public static class SVGParser
    {
        private static readonly string[] shapeElements = { "rect", "circle", "ellipse", "polygon", "polyline", "path", "line" };

        public struct SceneInfo
        {
            public Scene Scene { get; internal set; }
        }

        public static SceneInfo ImportSVG(TextReader textReader)
        {
            var scene = new Scene();
            foreach (XElement element in XDocument.Load(textReader).Descendants())
            {
                if (!shapeElements.Contains(element.Name.LocalName)) continue;
                string fill = (string)element.Attribute("fill") ?? "#000000";
                bool filled = fill != "none";
                Color color = ParseColor(filled ? fill : (string)element.Attribute("stroke") ?? "#000000");
                scene.shapes.Add(new VectorUtils.Geometry { Fill = filled ? new SolidFill() : null, Color = color });
            }
            return new SceneInfo { Scene = scene };
        }

        private static Color ParseColor(string hex)
        {
            // Only #rrggbb hex is read, while Unity's importer also takes colour names and short
            // #rgb; a name throws here.
            int rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        }
    }

    public static class VectorUtils
    {
        public struct TessellationOptions
        {
            public float StepDistance { get; set; }
            public float SamplingStepSize { get; set; }
        }

        public class Geometry
        {
            public IFill Fill;
            public Color Color;
        }

        public static List<Geometry> TessellateScene(Scene scene, TessellationOptions tessellationOptions)
        {
            return scene.shapes.Select(shape => new Geometry { Fill = shape.Fill, Color = shape.Color }).ToList();
        }

        public static void FillMesh(Mesh mesh, List<Geometry> geoms, float svgPixelsPerUnit = 1f)
        {
            // svgPixelsPerUnit is ignored, and the mesh gets one colour per geometry and no
            // vertices.
            mesh.colors = geoms.Select(geometry => geometry.Color).ToArray();
        }
    }
}
