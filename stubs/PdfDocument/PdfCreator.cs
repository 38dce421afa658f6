// Stand-in for the maker's datasheet library (PdfDocument): a one-page PDF datasheet of a
// luminaire, drawn with PDFsharp: logo and manufacturer details, name, number, description,
// picture, light distribution and lamps.
using System;
using System.IO;
using System.Linq;
using Dial.Infrastructure.Logging;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using PdfDocument.Model;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace PdfDocument.Model
{
    public class PdfManufacturerInfo
    {
        public string ManufacturerName { get; set; }
        public string ManufacturerAddress { get; set; }
        public string ManufacturerMail { get; set; }
        public string ManufacturerPhone { get; set; }
        public string ManufacturerUrl { get; set; }
        /// <summary>The logo as a base64 PNG.</summary>
        public string PdfLogo { get; set; }
    }
}

namespace PdfDocument.StructureArticle
{
    public class PdfCreator
    {
        private readonly Structure.DBA _dba;
        private readonly PdfManufacturerInfo _manufacturerInfo;
        private readonly ILogger _logger;

        public PdfCreator(Structure.DBA dba, PdfManufacturerInfo manufacturerInfo, ILogger logger)
        {
            _dba = dba;
            _manufacturerInfo = manufacturerInfo;
            _logger = logger;
        }

        /// <summary>
        /// The catalogue of the stand-in holds one language, and the datasheet has no day texts,
        /// so languageId, arrowDayText and lightOffDayText change nothing.
        /// </summary>
        public void CreatePdf(Structure.Article luminaire, int languageId, string path, bool arrowDayText, bool lightOffDayText)
        {
            var document = new PdfSharp.Pdf.PdfDocument();
            document.Info.Title = luminaire.Name + " " + luminaire.Number;
            var page = document.AddPage();
            using (var gfx = XGraphics.FromPdfPage(page))
            {
                var text = new XFont("Arial", 10);
                var title = new XFont("Arial", 18, XFontStyleEx.Bold);
                var formatter = new XTextFormatter(gfx);

                DrawImage(gfx, Convert.FromBase64String(_manufacturerInfo.PdfLogo), 40, 40, 150);
                var manufacturer = string.Join(Environment.NewLine, new[]
                {
                    _manufacturerInfo.ManufacturerName, _manufacturerInfo.ManufacturerAddress, _manufacturerInfo.ManufacturerPhone,
                    _manufacturerInfo.ManufacturerMail, _manufacturerInfo.ManufacturerUrl
                }.Where(s => !string.IsNullOrWhiteSpace(s)));
                formatter.DrawString(manufacturer, text, XBrushes.Black, new XRect(330, 40, 230, 90));

                gfx.DrawString(luminaire.Name, title, XBrushes.Black, new XPoint(40, 170));
                gfx.DrawString(luminaire.Number, text, XBrushes.Black, new XPoint(40, 190));
                formatter.DrawString(luminaire.Description ?? "", text, XBrushes.Black, new XRect(40, 205, 515, 60));

                var picture = _dba.GetFile(luminaire.Picture, true, true);
                if (picture != null)
                    DrawImage(gfx, picture.BinaryContent, 40, 280, 240);
                var ldt = luminaire.Lamps.FirstOrDefault(l => l.Photometry != null)?.Photometry;
                if (ldt != null)
                    DrawImage(gfx, Ldc(ldt.BinaryContent), 315, 280, 240);

                var y = 560;
                gfx.DrawString($"Power: {luminaire.Power} W", text, XBrushes.Black, new XPoint(40, y));
                foreach (var lamp in luminaire.Lamps)
                {
                    gfx.DrawString($"{lamp.Name}: {lamp.ColorTemperature} K, {lamp.Flux} lm, {lamp.Power} W", text, XBrushes.Black, new XPoint(40, y += 16));
                }
            }
            document.Save(path);
        }

        private void DrawImage(XGraphics gfx, byte[] content, double x, double y, double width)
        {
            try
            {
                using (var image = XImage.FromStream(new MemoryStream(content)))
                {
                    gfx.DrawImage(image, x, y, width, width * image.PixelHeight / image.PixelWidth);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't draw an image into the datasheet.");
            }
        }

        private static byte[] Ldc(byte[] ldt)
        {
            var parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.ReturnLorInNormalPlane);
            var settings = ChartSettings.CreateForPolarLdc();
            settings.Dimensions = new CanvasSize(500, 500);
            settings.ShowAngles = settings.ShowIntensities = settings.ShowPlanesLegend = true;
            var chart = Dial.PhotometrySuite.Charts.Module.Charts.CreatePolarLdcChart(parser.Parse(new MemoryStream(ldt), false), settings);
            return new GfxFactory(GfxFormat.Png).SaveToByteArray(chart.Create(GfxFormat.Png));
        }
    }
}
