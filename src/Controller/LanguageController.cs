using System.Globalization;

namespace Dial.PlugIns.Gold.Offline.Controller
{
    /// <summary>
    /// The language in which the catalogue is read: the culture id of the user interface.
    /// </summary>
    public class LanguageController
    {
        public int LanguageId { get; private set; }

        public LanguageController()
        {
            LanguageId = CultureInfo.CurrentUICulture.LCID;
        }
    }
}
