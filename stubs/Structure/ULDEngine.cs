// Stand-in for the maker's luminaire-file engine (Structure.ULDEngine). The stand-in's luminaire
// file is XML: root Luminaire (Name, Number, Description, Power) with one Lamp per light source
// (Name, ColorTemperature, Flux, Power) holding its EULUMDAT photometry in base64.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dial.Dialux.LuminaireDataTools;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Import;

namespace Structure
{
    public static class ULDEngine
    {
        /// <summary>True when the luminaire has no lamp, or a lamp's photometry is missing, unreadable or dark.</summary>
        public static bool HasArticleInvalidPhotometries(Article article)
        {
            if (!article.Lamps.Any())
                return true;

            var parser = Module.CreatePhotometryParser(LorReturnMode.ReturnLorInNormalPlane);
            foreach (var lamp in article.Lamps)
            {
                if (lamp.Photometry?.BinaryContent == null)
                    return true;
                try
                {
                    var photometry = parser.Parse(new MemoryStream(lamp.Photometry.BinaryContent), false);
                    if (!photometry.Intensities.SelectMany(i => i).Any(i => i > 0))
                        return true;
                }
                catch (Exception)
                {
                    return true;
                }
            }
            return false;
        }

        public static void CreateULDAndSaveToFile(Article article, string path, bool indent)
        {
            CreateUld(article).Save(path, indent ? SaveOptions.None : SaveOptions.DisableFormatting);
        }

        /// <summary>Hands the luminaire file to the planning program.</summary>
        public static void CreateULDAndSendToProject(Article article, bool indent)
        {
            using (var stream = new MemoryStream())
            {
                CreateUld(article).Save(stream, indent ? SaveOptions.None : SaveOptions.DisableFormatting);
                var creator = new ULDCreatorClass();
                creator.CreateFromSafearray(stream.ToArray());
                creator.SendToProject();
            }
        }

        private static XElement CreateUld(Article article)
        {
            return new XElement("Luminaire",
                new XAttribute("Name", article.Name ?? ""),
                new XAttribute("Number", article.Number ?? ""),
                new XAttribute("Description", article.Description ?? ""),
                new XAttribute("Power", article.Power),
                article.Lamps.Select(l => new XElement("Lamp",
                    new XAttribute("Name", l.Name ?? ""),
                    new XAttribute("ColorTemperature", l.ColorTemperature ?? ""),
                    new XAttribute("Flux", l.Flux),
                    new XAttribute("Power", l.Power),
                    new XElement("Photometry", new XAttribute("Name", l.Photometry.Name), Convert.ToBase64String(l.Photometry.BinaryContent)))));
        }
    }
}
