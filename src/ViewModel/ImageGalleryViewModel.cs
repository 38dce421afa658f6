/*
 * Shows one article's main picture and up to three additional pictures as thumbnails, and lets the
 * user pick which one appears large. LoadArticlePictures must run before the commands are used. It
 * stores the article, puts the main picture into slot 1, collects extra picture ids from the
 * article's AdditionalInfos, and fills slots 2 to 4 in order, collapsing the slots it leaves
 * empty. Each picture is fetched by id from the database named by the article's label and turned
 * into an ImageSource; any failure is logged and gives null. A thumbnail click copies that slot's
 * image into ArticlePicture, while a click on the main picture raises ShowImage with the whole
 * article.
 */
namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Dial.Infrastructure.Logging;
    using Dial.PlugIns.Gold.Offline.Controller;
    using Dial.PlugIns.Gold.Offline.DataAccess;
    using Dial.PlugInComponents.Model;

    public class ImageGalleryViewModel : ViewModelBase
    {
        private ILogger _logger;

        private readonly DatabaseAccess _databaseAccess;

        private readonly ImageSourceConverter _converter;

        /// <summary>
        /// Set by LoadArticlePictures. LoadPicture reads its Database.Label, so it must be assigned
        /// before any picture is loaded.
        /// </summary>
        private Article _article;

        private ImageSource _articlePicture;

        /// <summary>
        /// Ids behind the four thumbnail slots. The click commands pass them to ShowPicture
        /// together with the slot's image.
        /// </summary>
        private int _picture1Id;

        private int _picture2Id;

        private int _picture3Id;

        private int _picture4Id;

        private int _selectedPictureId;

        public ImageSource ArticlePicture
        {
            get
            {
                return _articlePicture;
            }

            set
            {
                _articlePicture = value;
                // Only this property notifies the view; the slot images and visibilities are plain
                // auto-properties.
                RaisePropertyChanged(() => ArticlePicture);
            }
        }

        public Visibility Picture2Visibility { get; set; }

        public Visibility Picture3Visibility { get; set; }

        public Visibility Picture4Visibility { get; set; }

        /// <summary>
        /// Visible only when at least one additional picture id was found, so an article with just
        /// a main picture shows no thumbnail strip.
        /// </summary>
        public Visibility ThumbnailVisibility { get; set; }

        public ImageSource Picture1 { get; set; }

        public ImageSource Picture2 { get; set; }

        public ImageSource Picture3 { get; set; }

        public ImageSource Picture4 { get; set; }

        public ICommand Picture1ClickCommand { get; set; }

        public ICommand Picture2ClickCommand { get; set; }

        public ICommand Picture3ClickCommand { get; set; }

        public ICommand Picture4ClickCommand { get; set; }

        public ICommand PictureClickCommand { get; set; }

        public event Action<Article> ShowImage;

        public ImageGalleryViewModel(DatabaseAccess databaseAccess, LoggingController loggingController)
        {
            _databaseAccess = databaseAccess;
            _logger = loggingController.Factory.CreateForType<ImageGalleryViewModel>();

            _converter = new ImageSourceConverter();

            // The lambdas read the slot images and ids when the command runs, not when it is
            // created, so they follow later calls to LoadArticlePictures.
            Picture1ClickCommand = new RelayCommand(x => ShowPicture(Picture1, _picture1Id));
            Picture2ClickCommand = new RelayCommand(x => ShowPicture(Picture2, _picture2Id));
            Picture3ClickCommand = new RelayCommand(x => ShowPicture(Picture3, _picture3Id));
            Picture4ClickCommand = new RelayCommand(x => ShowPicture(Picture4, _picture4Id));
            // Passes whatever _article holds at click time, which is null until
            // LoadArticlePictures has run.
            PictureClickCommand = new RelayCommand(x => InvokeShowImage(_article));
        }

        public void LoadArticlePictures(Article article)
        {
            // Stored first because LoadPicture, called on the next line, reads _article.
            _article = article;

            ArticlePicture = LoadPicture(article.Picture);
            _picture1Id = _selectedPictureId = article.Picture;
            Picture1 = ArticlePicture;

            // Ids come back in AdditionalPicture1..3 order, skipping missing or "0" entries. For
            // example, if only AdditionalPicture2 = "17" is present, the list is [17], so slot 2
            // shows picture 17 and slots 3 and 4 stay collapsed.
            var pictures = LoadAdditionalPictures(article);

            ThumbnailVisibility = pictures.Any() ? Visibility.Visible : Visibility.Collapsed;
            // Slots that get no picture below stay collapsed.
            Picture2Visibility = Picture3Visibility = Picture4Visibility = Visibility.Collapsed;

            LoadSecondPicture(pictures);
            LoadThirdPicture(pictures);
            LoadFourthPicture(pictures);

        }

        /// <summary>
        /// Slot 2 takes the first collected id, which is not necessarily AdditionalPicture1.
        /// </summary>
        private void LoadSecondPicture(List<int> pictures)
        {
            if (pictures.Count > 0)
            {
                _picture2Id = pictures[0];
                Picture2 = LoadPicture(pictures[0]);
                Picture2Visibility = Visibility.Visible;
            }
        }

        private void LoadThirdPicture(List<int> pictures)
        {
            if (pictures.Count > 1)
            {
                _picture3Id = pictures[1];
                Picture3 = LoadPicture(pictures[1]);
                Picture3Visibility = Visibility.Visible;
            }
        }

        private void LoadFourthPicture(List<int> pictures)
        {
            if (pictures.Count > 2)
            {
                _picture4Id = pictures[2];
                Picture4 = LoadPicture(pictures[2]);
                Picture4Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Convert.ToInt32 throws on a non-numeric value, and nothing here catches it, so the
        /// exception reaches LoadArticlePictures' caller.
        /// </summary>
        private List<int> LoadAdditionalPictures(Article article)
        {
            var pictures = new List<int>();

            var addition = "AdditionalPicture1";

            if (article.AdditionalInfos.ContainsKey(addition) && !article.AdditionalInfos[addition].Equals("0"))
            {
                // These field writes can be overwritten by LoadSecondPicture and the methods after
                // it, which reassign ids by list position. With only AdditionalPicture2 = "17",
                // _picture3Id becomes 17 here and _picture2Id becomes 17 later. Picture3 then
                // stays unloaded, so its click is ignored.
                _picture2Id = Convert.ToInt32(article.AdditionalInfos[addition]);
                pictures.Add(_picture2Id);
            }

            addition = "AdditionalPicture2";

            if (article.AdditionalInfos.ContainsKey(addition) && !article.AdditionalInfos[addition].Equals("0"))
            {
                _picture3Id = Convert.ToInt32(article.AdditionalInfos[addition]);
                pictures.Add(_picture3Id);
            }

            addition = "AdditionalPicture3";

            if (article.AdditionalInfos.ContainsKey(addition) && !article.AdditionalInfos[addition].Equals("0"))
            {
                _picture4Id = Convert.ToInt32(article.AdditionalInfos[addition]);
                pictures.Add(_picture4Id);
            }

            return pictures;
        }

        /// <summary>
        /// Returns null when the id is 0 or negative, when no file is found, when conversion gives
        /// nothing, or when any exception occurs.
        /// </summary>
        private ImageSource LoadPicture(int pictureId)
        {
            if (pictureId > 0)
            {
                try
                {
                    var file = _databaseAccess.GetDba(_article.Database.Label).GetFile(pictureId, true, false);
                    if (file != null)
                    {
                        // ImageSourceConverter decodes the stored bytes into an image.
                        var image = (ImageSource)_converter.ConvertFrom(file.BinaryContent);
                        if (image != null)
                        {
                            return image;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error($"Can't load picture: {ex.Message}");
                }
            }

            return null;
        }


        private void ShowPicture(ImageSource picture, int id)
        {
            // A click on an empty slot leaves the current picture and selection unchanged.
            if (picture == null)
            {
                return;
            }

            ArticlePicture = picture;
            _selectedPictureId = id;
        }

        private void InvokeShowImage(Article article)
        {
            ShowImage?.Invoke(article);
        }
    }
}
