/*
 * Backs the page of one article. The constructor fixes the article, builds its details as text
 * pairs from the localized configuration, creates the picture gallery, loads the article's
 * pictures into it and binds every button to a RelayCommand. Sending and the four exports go
 * through the shared DatabaseAccess or an Exporter made here, and each then reports a statistic
 * entry with its own PlugInAction. Showing the light distribution, showing a picture and closing
 * are not handled here; they are raised as events for whatever hosts this view model, and the
 * gallery's picture requests are forwarded through ShowImage. The IES XML export button is visible
 * only when the configuration uses the UniXml export.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Dial.Css.Api.Client.PlugIns.Enums;
using Dial.PlugInComponents.Model;
using Dial.PlugIns.Backend.ArticleDetails;
using Dial.PlugIns.Gold.Offline.Controller;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Export;
using Dial.PlugIns.Models;

namespace Dial.PlugIns.Gold.Offline.ViewModel
{
    /// <summary>
    /// The article page: the article's details and pictures, its light distribution, sending and
    /// the exports of this one article.
    /// </summary>
    internal class ArticleDetailsViewModel : ViewModelBase
    {
        private readonly DatabaseAccess _databaseAccess;
        private readonly StatisticsController _statisticsController;
        private readonly Exporter _exporter;

        public Article Article { get; private set; }

        public Dictionary<string, string> Details { get; private set; }

        public ImageGalleryViewModel ImageGallery { get; private set; }

        public Visibility ExportIesXmlVisibility { get; private set; }

        public ICommand ShowLdcCommand { get; set; }
        public ICommand SendToDialuxCommand { get; set; }
        public ICommand ExportPhotometryCommand { get; set; }
        public ICommand ExportUldCommand { get; set; }
        public ICommand ExportDataSheetCommand { get; set; }
        public ICommand ExportIesXmlCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public ArticleDetailsViewModel(DatabaseAccess databaseAccess, Article article, LocalizedConfiguration config, LoggingController loggingController, StatisticsController statisticsController, bool demoMode)
        {
            _databaseAccess = databaseAccess;
            _statisticsController = statisticsController;
            // One Exporter is made per page with the demo mode flag, and all four export commands
            // share it.
            _exporter = new Exporter(databaseAccess, config, loggingController, demoMode);
            Article = article;
            // The details are computed once here, and nothing in this class computes them again
            // later.
            Details = new ArticleDetailsGenerator().GetArticleDetails(article, config);

            ImageGallery = new ImageGalleryViewModel(databaseAccess, loggingController);
            // This handler is attached before LoadArticlePictures, so any ShowImage the gallery
            // raises from then on reaches this class and is passed on.
            ImageGallery.ShowImage += InvokeShowImage;
            ImageGallery.LoadArticlePictures(article);

            // The setting is read only once. The IES XML command is created either way, so the
            // setting hides only its button.
            ExportIesXmlVisibility = config.IsUsingUniXmlExport ? Visibility.Visible : Visibility.Collapsed;

            // Every command ignores its parameter. Article is set only in the constructor, so
            // ShowLdc always carries this page's article.
            ShowLdcCommand = new RelayCommand(param => InvokeShowLdc(Article));
            SendToDialuxCommand = new RelayCommand(param => SendToDialux());
            ExportPhotometryCommand = new RelayCommand(param => ExportPhotometry());
            ExportUldCommand = new RelayCommand(param => ExportUld());
            ExportDataSheetCommand = new RelayCommand(param => ExportDataSheet());
            ExportIesXmlCommand = new RelayCommand(param => ExportIesXml());
            CloseCommand = new RelayCommand(param => InvokeClose());
        }

        /// <summary>
        /// As in the export handlers below, the action runs first and the statistic entry second,
        /// so an exception from the action means no entry is sent.
        /// </summary>
        private void SendToDialux()
        {
            _databaseAccess.SendToDialux(Article);
            _statisticsController.SendStatisticEntry(PlugInAction.SendToDIALUX, Article);
        }

        private void ExportPhotometry()
        {
            _exporter.ExportPhotometry(Article);
            _statisticsController.SendStatisticEntry(PlugInAction.PhotometryExported, Article);
        }

        private void ExportUld()
        {
            _exporter.ExportUld(Article);
            _statisticsController.SendStatisticEntry(PlugInAction.UldExported, Article);
        }

        private void ExportDataSheet()
        {
            _exporter.ExportDatasheet(Article);
            _statisticsController.SendStatisticEntry(PlugInAction.TechnicalDataSheetExported, Article);
        }

        private void ExportIesXml()
        {
            _exporter.ExportIesXml(Article);
            _statisticsController.SendStatisticEntry(PlugInAction.UniXmlDataSheetExported, Article);
        }

        public event Action Close;
        private void InvokeClose()
        {
            Close?.Invoke();
        }

        public event Action<Article> ShowLdc;
        private void InvokeShowLdc(Article article)
        {
            ShowLdc?.Invoke(article);
        }

        public event Action<Article> ShowImage;
        private void InvokeShowImage(Article article)
        {
            ShowImage?.Invoke(article);
        }
    }
}
