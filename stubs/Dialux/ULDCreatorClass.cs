// Stand-in for the planning program's luminaire-data interface. The planning program is a host
// and is not rebuilt: SendToProject drops the luminaire file into the folder InboxFolder names
// (PlanningProjectInbox in the temp folder), where the program would pick it up.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dial.Dialux.LuminaireDataTools
{
    public class ULDCreatorClass
    {
        private static readonly string InboxFolder = Path.Combine(Path.GetTempPath(), "PlanningProjectInbox");

        private byte[] _content;
        private string _name;

        /// <summary>Takes a luminaire file as the stand-in's ULD engine writes it.</summary>
        public void CreateFromSafearray(byte[] content)
        {
            using (var stream = new MemoryStream(content))
            {
                var root = XDocument.Load(stream).Root;
                _name = string.Concat(((string)root.Attribute("Name") + "_" + (string)root.Attribute("Number"))
                    .Where(c => !Path.GetInvalidFileNameChars().Contains(c)));
            }
            _content = content;
        }

        public void SendToProject()
        {
            Directory.CreateDirectory(InboxFolder);
            File.WriteAllBytes(Path.Combine(InboxFolder, $"{_name}_{DateTime.Now:yyyyMMddHHmmssfff}.uld"), _content);
        }
    }
}
