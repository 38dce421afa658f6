/*
 * Supplies the start page image. In demo mode it is a PNG from the Config folder beside the
 * executing assembly. Otherwise it is the manufacturer's first picture from the database, falling
 * back to the embedded StartPage bitmap when that picture is missing or cannot be decoded.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using Dial.Infrastructure.Logging;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Resources;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    internal class StartPageViewModel : ViewModelBase
    {
        private readonly ILogger _logger;

        public ImageSource ManufacturerPicture { get; set; }

        public StartPageViewModel(DatabaseAccess databaseAccess, LoggingController loggingController, bool demoMode)
        {
            _logger = loggingController.Factory.CreateForType<StartPageViewModel>();

            if (demoMode)
            {
                // The path comes from the executing assembly's location, so the Config folder has
                // to sit next to that assembly file.
                var startPageImageUri = new Uri(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Config/StartPage.png"));

                ManufacturerPicture = new System.Windows.Media.Imaging.BitmapImage(startPageImageUri);

                // Returning here means demo mode never reads the database.
                return;
            }

            LoadManufacturerImage(databaseAccess);
        }

        private void LoadManufacturerImage(DatabaseAccess databaseAccess)
        {
            var manufacturerInfo = databaseAccess.GetManufacturerInfo();
            if (manufacturerInfo != null && manufacturerInfo.GetPicture(0) != null)
            {
                ManufacturerPicture = GetImageSourceFromFile(manufacturerInfo.GetPicture(0).BinaryContent);
            }

            // Also reached when the database picture exists but its bytes failed to convert,
            // because GetImageSourceFromFile returns null then.
            if (ManufacturerPicture == null)
            {
                using (var stream = new MemoryStream())
                {
                    Resource.StartPage.Save(stream, ImageFormat.Png);
                    ManufacturerPicture = GetImageSourceFromFile(stream.GetBuffer());
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing for null bytes, a null conversion result or a
        /// conversion exception; the exception is logged by its message only.
        /// </summary>
        private ImageSource GetImageSourceFromFile(byte[] file)
        {
            try
            {
                if (file != null)
                {
                    var converter = new ImageSourceConverter();
                    var image = (ImageSource) converter.ConvertFrom(file);
                    if (image != null)
                    {
                        return image;
                    }
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error("GetImageSourceFromFile: " + exception.Message);
            }

            return null;
        }
    }
}
