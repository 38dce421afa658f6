/*
 * Loads the picture of an Article or a PictureSearchItem from its database and decodes it into an
 * ImageSource for binding. Both cases pass a file node id and a database label to
 * DatabaseAccess.LoadImageFile. That method returns null for id 0 and prefers the reduced image
 * when the database provides them. Any other value type, a missing file or an exception during
 * loading or decoding returns null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Resources;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Model;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.Converter
{
    /// <summary>
    /// Lädt das Bild für einen Artikel oder ein Bild-Suchelement anhand der File-NodeId aus der Datenbank.
    /// </summary>
    public class PictureIdToImageConverter : IValueConverter
    {
        private readonly DatabaseAccess _databaseAccess = DatabaseAccess.GetInstance();
        private readonly ImageSourceConverter _converter = new ImageSourceConverter();

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is Article article)
                {
                    // Article.Picture holds the file node id; an empty label selects the first
                    // database.
                    var file = _databaseAccess.LoadImageFile(article.Picture, article.Database.Label);
                    if (file == null)
                    {
                        return null;
                    }

                    // Decoding errors from unreadable bytes are caught below and also give null.
                    return (ImageSource)_converter.ConvertFrom(file.BinaryContent);
                }

                if (value is PictureSearchItem pictureSearchItem)
                {
                    var file = _databaseAccess.LoadImageFile(pictureSearchItem.PictureId, pictureSearchItem.DatabaseLabel);
                    if (file == null)
                    {
                        return null;
                    }

                    return (ImageSource) _converter.ConvertFrom(file.BinaryContent);
                }

                // Values of any other type, including null, have no picture.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
