// Stand-in for the maker's photometry library (Dial.PhotometrySuite): the EULUMDAT parser and
// the parsed light distribution that the chart stand-in and the export stand-ins read.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Public
{
    public enum LorReturnMode { ReturnLorInNormalPlane }

    /// <summary>A light distribution as an EULUMDAT file gives it; intensities in cd/klm.</summary>
    public class Photometry
    {
        public string Company { get; set; }
        public string ReportNumber { get; set; }
        public string LuminaireName { get; set; }
        public string LuminaireNumber { get; set; }
        public string Date { get; set; }
        public int Symmetry { get; set; }
        public double[] CAngles { get; set; }
        public double[] GammaAngles { get; set; }
        /// <summary>The stored C-planes, as the symmetry says, each with one value per gamma angle.</summary>
        public double[][] Intensities { get; set; }
        public double[] StoredCAngles { get; set; }
        public double LuminousLength { get; set; }
        public double LuminousWidth { get; set; }
        public double Lor { get; set; }
        public double ConversionFactor { get; set; }
        public int LampCount { get; set; }
        public string LampType { get; set; }
        public double LampFlux { get; set; }
        public double LampPower { get; set; }

        /// <summary>The intensities of the stored C-plane nearest to cAngle, after the symmetry.</summary>
        public double[] GetIntensities(double cAngle)
        {
            var c = ((cAngle % 360) + 360) % 360;
            switch (Symmetry)
            {
                case 2:
                    if (c > 180) c = 360 - c;
                    break;
                case 3:
                    if (c > 90 && c < 270) c = (540 - c) % 360;
                    break;
                case 4:
                    if (c > 180) c = 360 - c;
                    if (c > 90) c = 180 - c;
                    break;
            }
            var nearest = Enumerable.Range(0, StoredCAngles.Length)
                .OrderBy(i => Math.Min(Math.Abs(StoredCAngles[i] - c), 360 - Math.Abs(StoredCAngles[i] - c)))
                .First();
            return Intensities[nearest];
        }
    }
}

namespace Dial.PhotometrySuite.Import
{
    public static class Module
    {
        public static PhotometryParser CreatePhotometryParser(LorReturnMode lorReturnMode)
        {
            return new PhotometryParser();
        }
    }

    /// <summary>Reads EULUMDAT (LDT) files.</summary>
    public class PhotometryParser
    {
        public Photometry Parse(Stream stream, bool leaveOpen)
        {
            string[] lines;
            using (var reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1"), false, 1024, leaveOpen))
            {
                lines = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).ToArray();
            }

            double Number(int line) => double.Parse(lines[line].Replace(',', '.'), CultureInfo.InvariantCulture);

            var symmetry = (int)Number(2);
            var mc = (int)Number(3);
            var ng = (int)Number(5);
            var sets = (int)Number(25);
            var photometry = new Photometry
            {
                Company = lines[0],
                ReportNumber = lines[7],
                LuminaireName = lines[8],
                LuminaireNumber = lines[9],
                Date = lines[11],
                Symmetry = symmetry,
                LuminousLength = Number(15),
                LuminousWidth = Number(16),
                Lor = Number(22),
                ConversionFactor = Number(23),
                LampType = lines[27]
            };
            for (var set = 0; set < sets; set++)
            {
                photometry.LampCount += Math.Abs((int)Number(26 + 6 * set));
                photometry.LampFlux += Number(28 + 6 * set);
                photometry.LampPower += Number(31 + 6 * set);
            }

            // Ten direct ratios follow the lamp sets, then the C angles, the gamma angles and the intensities.
            var cStart = 26 + 6 * sets + 10;
            photometry.CAngles = Enumerable.Range(cStart, mc).Select(Number).ToArray();
            photometry.GammaAngles = Enumerable.Range(cStart + mc, ng).Select(Number).ToArray();

            int first, count;
            switch (symmetry)
            {
                case 1: first = 0; count = 1; break;
                case 2: first = 0; count = mc / 2 + 1; break;
                case 3: first = 3 * mc / 4; count = mc / 2 + 1; break;
                case 4: first = 0; count = mc / 4 + 1; break;
                default: first = 0; count = mc; break;
            }
            var intensityStart = cStart + mc + ng;
            photometry.StoredCAngles = Enumerable.Range(0, count).Select(i => photometry.CAngles[(first + i) % mc]).ToArray();
            photometry.Intensities = Enumerable.Range(0, count)
                .Select(plane => Enumerable.Range(intensityStart + plane * ng, ng).Select(Number).ToArray())
                .ToArray();
            return photometry;
        }
    }
}
