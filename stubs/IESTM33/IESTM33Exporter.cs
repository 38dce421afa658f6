// Stand-in for the maker's IES TM-33 export (Dial.IESTM33.Parsing): one TM-33 style XML file per
// lamp, with the manufacturer, the luminaire, the lamp and its light distribution in candela.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.IESTM33.Parsing
{
    public class IESTM33Exporter
    {
        private readonly Structure.DBA _dba;

        public IESTM33Exporter(Structure.DBA dba)
        {
            _dba = dba;
        }

        /// <summary>
        /// The file name is the pattern with &lt;Article_Name&gt;, &lt;Article_Number&gt; and
        /// &lt;Lamp_Name&gt; filled in; a lamp without photometry gets a file without intensities.
        /// </summary>
        public void ExportIESTM33s(Structure.Article luminaire, string exportPath, string filenamePattern)
        {
            var manufacturer = _dba.GetManufacturerInfoList(false).FirstOrDefault()?.Name;
            var parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.ReturnLorInNormalPlane);
            foreach (var lamp in luminaire.Lamps)
            {
                var name = filenamePattern.Replace("<Article_Name>", luminaire.Name)
                    .Replace("<Article_Number>", luminaire.Number)
                    .Replace("<Lamp_Name>", lamp.Name);
                name = string.Concat(name.Where(c => !Path.GetInvalidFileNameChars().Contains(c)));

                var emitter = new XElement("Emitter",
                    new XElement("Quantity", 1),
                    new XElement("Description", lamp.Name),
                    new XElement("RatedLumens", lamp.Flux),
                    new XElement("InputWattage", lamp.Power),
                    new XElement("CCT", lamp.ColorTemperature));
                if (lamp.Photometry != null)
                    emitter.Add(LuminousData(parser.Parse(new MemoryStream(lamp.Photometry.BinaryContent), false), lamp.Flux));

                new XElement("IESTM33-22",
                    new XElement("Version", "1.1"),
                    new XElement("Header",
                        new XElement("Manufacturer", manufacturer),
                        new XElement("CatalogNumber", luminaire.Number),
                        new XElement("Description", luminaire.Name),
                        new XElement("Comments", luminaire.Description)),
                    new XElement("Luminaire", new XElement("InputWattage", luminaire.Power)),
                    emitter)
                    .Save(Path.Combine(exportPath, name + ".xml"));
            }
        }

        private static XElement LuminousData(Photometry photometry, double lampFlux)
        {
            string Join(double[] values) => string.Join(" ", values.Select(v => v.ToString("0.###", CultureInfo.InvariantCulture)));
            var factor = lampFlux / 1000 * photometry.ConversionFactor;
            return new XElement("LuminousData",
                new XElement("PhotometryType", "CIE-C"),
                new XElement("Metric", "Luminous"),
                new XElement("NumberHorz", photometry.CAngles.Length),
                new XElement("NumberVert", photometry.GammaAngles.Length),
                new XElement("HorzAngles", Join(photometry.CAngles)),
                new XElement("VertAngles", Join(photometry.GammaAngles)),
                photometry.CAngles.Select(c => new XElement("IntData",
                    new XAttribute("h", c), Join(photometry.GetIntensities(c).Select(i => i * factor).ToArray()))));
        }
    }
}
