// Stand-in for the maker's chart renderer (Dial.PhotometrySuite charts and graphics). A renderer
// is not rebuilt: this plain stand-in draws the C0-C180 and C90-C270 intensity curves of a
// parsed photometry into a bitmap of the asked size with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;

namespace Dial.PhotometrySuite.Charts.DataInterface
{
    public interface IPolarLdcSettings
    {
        bool ShowPlanesLegend { get; set; }
        bool ShowEfficacy { get; set; }
        bool ShowEfficiency { get; set; }
        bool ShowAngles { get; set; }
        bool ShowIntensities { get; set; }
        bool ShowLegend { get; set; }
        bool DrawFrame { get; set; }
        CanvasSize Dimensions { get; set; }
    }

    public interface IPolarLdcChart
    {
        Bitmap Create(GfxFormat format);
    }
}

namespace Dial.PhotometrySuite.Charts.Public
{
    public class CanvasSize
    {
        public int Width { get; }
        public int Height { get; }

        public CanvasSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class ChartSettings : IPolarLdcSettings
    {
        public bool ShowPlanesLegend { get; set; }
        public bool ShowEfficacy { get; set; }
        public bool ShowEfficiency { get; set; }
        public bool ShowAngles { get; set; }
        public bool ShowIntensities { get; set; }
        public bool ShowLegend { get; set; }
        public bool DrawFrame { get; set; }
        public CanvasSize Dimensions { get; set; } = new CanvasSize(218, 218);

        public static IPolarLdcSettings CreateForPolarLdc()
        {
            return new ChartSettings();
        }
    }
}

namespace Dial.PhotometrySuite.Charts.Module
{
    public static class Charts
    {
        public static IPolarLdcChart CreatePolarLdcChart(Photometry photometry, IPolarLdcSettings settings)
        {
            return new PolarLdcChart(photometry, settings);
        }

        private class PolarLdcChart : IPolarLdcChart
        {
            private readonly Photometry _photometry;
            private readonly IPolarLdcSettings _settings;

            public PolarLdcChart(Photometry photometry, IPolarLdcSettings settings)
            {
                _photometry = photometry;
                _settings = settings;
            }

            /// <summary>Gamma 0 points down; C0 and C90 are drawn to the right, C180 and C270 to the left.</summary>
            public Bitmap Create(GfxFormat format)
            {
                int width = _settings.Dimensions.Width, height = _settings.Dimensions.Height;
                var bitmap = new Bitmap(width, height);
                using (var g = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(6f, width / 50f)))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.Clear(Color.White);
                    var center = new PointF(width / 2f, height / 2f);
                    var radius = Math.Min(width, height) * 0.42f;
                    var planes = new[] { 0.0, 180, 90, 270 }.Select(_photometry.GetIntensities).ToArray();
                    var max = (float)Math.Max(1, planes.SelectMany(p => p).Max());

                    for (var ring = 1; ring <= 4; ring++)
                    {
                        var r = radius * ring / 4;
                        g.DrawEllipse(Pens.LightGray, center.X - r, center.Y - r, 2 * r, 2 * r);
                        if (_settings.ShowIntensities)
                            g.DrawString($"{Math.Round(max * ring / 4)}", font, Brushes.Gray, center.X + 2, center.Y + r - font.Height);
                    }
                    for (var angle = 0; angle < 360; angle += 30)
                    {
                        var end = Point(center, radius, angle, 1);
                        g.DrawLine(Pens.LightGray, center, end);
                        if (_settings.ShowAngles && angle <= 180)
                            g.DrawString($"{angle}°", font, Brushes.Gray, Point(center, radius + font.Height, angle, 1).X - font.Height / 2f, end.Y);
                    }

                    using (var c0 = new Pen(Color.Red, 2))
                    using (var c90 = new Pen(Color.Blue, 2) { DashStyle = DashStyle.Dash })
                    {
                        DrawPlane(g, c0, center, radius / max, planes[0], planes[1]);
                        DrawPlane(g, c90, center, radius / max, planes[2], planes[3]);
                        var y = 2f;
                        if (_settings.ShowPlanesLegend)
                        {
                            g.DrawString("C0 - C180", font, Brushes.Red, 2, y);
                            g.DrawString("C90 - C270", font, Brushes.Blue, 2, y += font.Height);
                        }
                        if (_settings.ShowLegend)
                            g.DrawString("cd/klm", font, Brushes.Black, 2, y += font.Height);
                        if (_settings.ShowEfficiency)
                            g.DrawString($"LOR = {_photometry.Lor:0.#} %", font, Brushes.Black, 2, y += font.Height);
                        if (_settings.ShowEfficacy && _photometry.LampPower > 0)
                            g.DrawString($"{_photometry.LampFlux * _photometry.Lor / 100 / _photometry.LampPower:0.#} lm/W", font, Brushes.Black, 2, y + font.Height);
                    }

                    if (_settings.DrawFrame)
                        g.DrawRectangle(Pens.Black, 0, 0, width - 1, height - 1);
                }
                return bitmap;
            }

            private void DrawPlane(Graphics g, Pen pen, PointF center, float scale, double[] right, double[] left)
            {
                var gammas = _photometry.GammaAngles;
                var points = gammas.Select((gamma, i) => Point(center, (float)(right[i] * scale), gamma, 1))
                    .Concat(gammas.Select((gamma, i) => Point(center, (float)(left[i] * scale), gamma, -1)).Reverse())
                    .ToArray();
                if (points.Length > 1)
                    g.DrawPolygon(pen, points);
            }

            private static PointF Point(PointF center, float r, double gamma, int side)
            {
                var radians = gamma * Math.PI / 180;
                return new PointF(center.X + side * r * (float)Math.Sin(radians), center.Y + r * (float)Math.Cos(radians));
            }
        }
    }
}

namespace Dial.PhotometrySuite.Gfx.Factory
{
    public enum GfxFormat { Png }

    /// <summary>PNG is the one format there is.</summary>
    public class GfxFactory
    {
        public GfxFactory(GfxFormat format)
        {
        }

        public byte[] SaveToByteArray(Bitmap bitmap)
        {
            using (bitmap)
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
