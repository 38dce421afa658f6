// Stand-in for the maker's catalogue updater program: it reads the update XML it is given with
// -xml and reports what it would update, without downloading anything.
using System;
using System.Linq;
using System.Xml.Linq;

namespace CatalogueUpdater
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var index = Array.IndexOf(args, "-xml");
            var information = XDocument.Load(args[index + 1]).Root;
            Console.WriteLine($"Update information: {(string)information.Element("CatalogueUpdateInformationUrl")}");
            foreach (var database in information.Elements("DatabaseUpdateInformation"))
            {
                Console.WriteLine($"Would update {(string)database.Element("UpdateLabel")}: {(string)database.Element("DatabasePath")}" +
                    $" from {(string)database.Element("CatalogueDatabaseUpdateIndexUrl")} via {(string)database.Element("UpdateFolderPath")}");
            }
            Console.WriteLine($"Then restart: {(string)information.Element("CatalogueExecutablePath")} {(string)information.Element("CatalogueStartupArguments")}");
            Console.WriteLine("Press Enter to close.");
            Console.ReadLine();
            return 0;
        }
    }
}
