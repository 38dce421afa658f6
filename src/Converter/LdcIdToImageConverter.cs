/*
 * Renders the polar LDC diagram of an article as a WPF ImageSource for data binding. Convert reads
 * the LDC file bytes from the article's database through the shared DatabaseAccess singleton and
 * parses them into photometry. It builds a polar chart with settings from GetSettings, renders it
 * to PNG bytes and decodes those into an image. The converter parameter sets the size of a square
 * canvas, and at 500 or more the legends, angles, intensities and frame are drawn. A missing LDC
 * or any failure while loading or rendering returns null, so the bound image stays empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Resources;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.Module;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.Converter
{
    /// <summary>
    /// Der Converter wandelt die LDC eines Artikels in ein Bild des polaren LDC-Diagramms um.
    /// Über den Parameter kann die Auflösung angegeben werden, ab einer Auflösung von 500 werden Details angezeigt.
    /// </summary>
    public class LdcIdToImageConverter : IValueConverter
    {
        /// <summary>
        /// Fetched once per converter instance; GetDba is only called inside the try below, so an
        /// exception from an unprepared repository also ends in null.
        /// </summary>
        private readonly DatabaseAccess _databaseAccess = DatabaseAccess.GetInstance();
        private readonly GfxFactory _gfxFactory = new GfxFactory(GfxFormat.Png);
        private readonly ImageSourceConverter _converter = new ImageSourceConverter();

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var article = value as Article;
            // A value that is not an Article and an article whose Ldc is 0 both give 0, which
            // means there is no diagram to draw.
            var ldcId = article?.Ldc ?? 0;
            if (ldcId == 0)
            {
                return null;
            }

            var resolution = 218;
            if (parameter != null)
            {
                // XAML passes ConverterParameter as a string, so "600" becomes 600 here and turns
                // details on.
                resolution = System.Convert.ToInt32(parameter);
            }

            // Without a parameter, 218 < 500 gives a bare curve; a parameter of 500 is the first
            // size with details.
            var details = resolution >= 500;
            try
            {
                IPolarLdcChart ldcChart;
                // An empty database label makes GetDba fall back to the first repository entry.
                using (var ms = new MemoryStream(_databaseAccess.GetDba(article.Database.Label).GetFile(ldcId, true, false).BinaryContent))
                {
                    var parser = PhotometrySuite.Import.Module.CreatePhotometryParser(PhotometrySuite.Core.Public.LorReturnMode.ReturnLorInNormalPlane);
                    var polarSetting = GetSettings(resolution, details);
                    ldcChart = PhotometrySuite.Charts.Module.Charts.CreatePolarLdcChart(parser.Parse(ms, false), polarSetting);
                }
                // The chart was built from already parsed data, so it can be rendered after the
                // stream is closed.
                var ldcBytes = _gfxFactory.SaveToByteArray(ldcChart.Create(GfxFormat.Png));
                return (ImageSource)_converter.ConvertFrom(ldcBytes);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Every display flag follows the single showDetails switch, and the canvas is resolution
        /// by resolution pixels.
        /// </summary>
        private IPolarLdcSettings GetSettings(int resolution, bool showDetails)
        {
            var polarLdcSettings = ChartSettings.CreateForPolarLdc();
            polarLdcSettings.ShowPlanesLegend = showDetails;
            polarLdcSettings.ShowEfficacy = showDetails;
            polarLdcSettings.ShowEfficiency = showDetails;
            polarLdcSettings.ShowAngles = showDetails;
            polarLdcSettings.ShowIntensities = showDetails;
            polarLdcSettings.ShowLegend = showDetails;
            polarLdcSettings.DrawFrame = showDetails;
            polarLdcSettings.Dimensions = new CanvasSize(resolution, resolution);
            return polarLdcSettings;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
