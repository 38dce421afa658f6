// Stand-in for the maker's photometry export library (Dial.PhotometryExport): Importer turns
// luminaires into one export model per light source, PhotometryExporter writes the LDT as stored
// and an IES LM-63-2002 file computed from the same parsed values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Dial.FilepathGenerator.GenerationPattern;
using Dial.PhotometryExport.Import.Structure;
using Dial.PhotometryExport.Model;
using Dial.PhotometryExport.Model.Enumerations;
using Dial.PhotometryExport.PhotometrySuiteWrapping.Abstractions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometryExport.Model.Enumerations
{
    [Flags]
    public enum FileType { Ldt = 1, Ies = 2, LdtAndIes = Ldt | Ies }
}

namespace Dial.PhotometryExport.Model
{
    public class PhotometryModel
    {
        public byte[] Ldt { get; set; }
        /// <summary>The target file without its extension.</summary>
        public string TargetPath { get; set; }
        public FileType FileTypes { get; set; }
        /// <summary>Degrees by which the IES file turns the C-planes.</summary>
        public int RotationAngle { get; set; }
    }
}

namespace Dial.PhotometryExport.Import.Structure
{
    /// <summary>One lamp of a luminaire with its position, from 1.</summary>
    public class LightSource
    {
        public global::Structure.Article Luminaire { get; set; }
        public global::Structure.Lamp Lamp { get; set; }
        public int Index { get; set; }
    }
}

namespace Dial.PhotometryExport.Import
{
    public class Importer
    {
        /// <summary>
        /// One model per light source, named by the pattern, in exportPath or, with
        /// createSubFolders, in a folder per article. A lamp without photometry is skipped when
        /// skipMissingPhotometries, else it throws.
        /// </summary>
        public List<PhotometryModel> Parse(List<global::Structure.Article> luminaires, FileType fileTypes, FilenamePattern pattern,
            string exportPath, int rotationAngle, bool createSubFolders, bool skipMissingPhotometries)
        {
            var lightSources = luminaires.SelectMany(l => l.Lamps.Select((lamp, i) => new LightSource { Luminaire = l, Lamp = lamp, Index = i + 1 }));
            var models = new List<PhotometryModel>();
            foreach (var lightSource in lightSources)
            {
                if (lightSource.Lamp.Photometry == null)
                {
                    if (skipMissingPhotometries)
                        continue;
                    throw new InvalidDataException($"{lightSource.Luminaire.Name} has no photometry for lamp {lightSource.Index}.");
                }

                var folder = createSubFolders ? Path.Combine(exportPath, pattern.Generate(lightSource.Luminaire, 0)) : exportPath;
                Directory.CreateDirectory(folder);
                models.Add(new PhotometryModel
                {
                    Ldt = lightSource.Lamp.Photometry.BinaryContent,
                    TargetPath = Path.Combine(folder, pattern.Generate(lightSource.Luminaire, lightSource.Index)),
                    FileTypes = fileTypes,
                    RotationAngle = rotationAngle
                });
            }
            return models;
        }
    }
}

namespace Dial.PhotometryExport.PhotometrySuiteWrapping.Abstractions
{
    public interface IPhotometrySuiteWrapper
    {
        Photometry Parse(byte[] ldt);
    }
}

namespace Dial.PhotometryExport.PhotometrySuiteWrapping
{
    public class PhotometrySuiteWrapper : IPhotometrySuiteWrapper
    {
        public Photometry Parse(byte[] ldt)
        {
            var parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.ReturnLorInNormalPlane);
            return parser.Parse(new MemoryStream(ldt), false);
        }
    }
}

namespace Dial.PhotometryExport.Export
{
    public class PhotometryExporter
    {
        private readonly IPhotometrySuiteWrapper _wrapper;

        public PhotometryExporter(IPhotometrySuiteWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public void ExportFiles(List<PhotometryModel> models)
        {
            foreach (var model in models)
            {
                if (model.FileTypes.HasFlag(FileType.Ldt))
                    File.WriteAllBytes(model.TargetPath + ".ldt", model.Ldt);
                if (model.FileTypes.HasFlag(FileType.Ies))
                    File.WriteAllText(model.TargetPath + ".ies", CreateIes(_wrapper.Parse(model.Ldt), model.RotationAngle), Encoding.ASCII);
            }
        }

        /// <summary>
        /// Absolute candela (cd/klm times the lamps' flux) over every C-plane from 0 to 360, the
        /// planes turned by rotationAngle.
        /// </summary>
        private static string CreateIes(Photometry photometry, int rotationAngle)
        {
            string Values(IEnumerable<double> values) => string.Join(Environment.NewLine, values
                .Select((v, i) => new { v, i }).GroupBy(x => x.i / 10)
                .Select(row => string.Join(" ", row.Select(x => x.v.ToString("0.###", CultureInfo.InvariantCulture)))));

            var horizontalAngles = photometry.CAngles.Concat(new[] { 360.0 }).ToList();
            var factor = photometry.LampFlux / 1000 * photometry.ConversionFactor;
            var lampCount = Math.Max(1, photometry.LampCount);
            // A luminous width of 0 means a round opening, which IES gives as a negative diameter.
            var width = photometry.LuminousWidth > 0 ? photometry.LuminousWidth : -photometry.LuminousLength;
            var length = photometry.LuminousWidth > 0 ? photometry.LuminousLength : -photometry.LuminousLength;

            var ies = new StringBuilder();
            ies.AppendLine("IESNA:LM-63-2002");
            ies.AppendLine("[TEST] " + photometry.ReportNumber);
            ies.AppendLine("[TESTLAB] " + photometry.Company);
            ies.AppendLine("[ISSUEDATE] " + photometry.Date);
            ies.AppendLine("[MANUFAC] " + photometry.Company);
            ies.AppendLine("[LUMCAT] " + photometry.LuminaireNumber);
            ies.AppendLine("[LUMINAIRE] " + photometry.LuminaireName);
            ies.AppendLine("[LAMP] " + photometry.LampType);
            ies.AppendLine("TILT=NONE");
            ies.AppendLine(string.Join(" ", lampCount, Values(new[] { photometry.LampFlux / lampCount }), 1,
                photometry.GammaAngles.Length, horizontalAngles.Count, 1, 2,
                Values(new[] { width / 1000, length / 1000, 0.0 })));
            ies.AppendLine("1 1 " + Values(new[] { photometry.LampPower }));
            ies.AppendLine(Values(photometry.GammaAngles));
            ies.AppendLine(Values(horizontalAngles));
            foreach (var angle in horizontalAngles)
            {
                ies.AppendLine(Values(photometry.GetIntensities(angle - rotationAngle).Select(i => i * factor)));
            }
            return ies.ToString();
        }
    }
}
