/*
 * Shows a PDF from the view model's URL in a Syncfusion viewer and keeps a copy on the device. The
 * file is named by a hash of the URL and stored under a PDFView folder in the documents directory.
 * If that file exists it is loaded directly; otherwise a WebClient downloads it asynchronously.
 * The download handler writes the bytes to that path and then loads the file. A
 * BackgroundActivityMessage is published to mark the download as active, and again to mark it as
 * finished.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using System;
using MvvmCross.ViewModels;
using Java.Util;
using Syncfusion.SfPdfViewer.Android;
using System.Net;
using Java.IO;
using Calnetro.Core.Core;
using Calnetro.Core.Messages;
using Android.Runtime;
using System.IO;
using Environment = System.Environment;

namespace MelneTix.Droid.Views.Common
{
    [Activity(Label = " ")]
    public class PdfContentView : BaseActivity<MelneTix.Core.ViewModels.Common.PdfContentViewModel>
    {
        #region Methods
        private Android.Widget.LinearLayout _llMain;
        private Syncfusion.SfPdfViewer.Android.SfPdfViewer _pdfViewer;
        MvvmCross.WeakSubscription.MvxNotifyPropertyChangedEventSubscription _token;
        string uriString;

        private MvvmCross.Plugin.Messenger.IMvxMessenger Messenger { get => Resolver.CurrentResolver.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>(); }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //  Register license
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense((MelneTix.Droid.Utilities.Helper.SyncfusionKey));

            SetContentView(Resource.Layout.PdfContentLayout);

            // Cache file name is the hash of the whole URL, so different URLs ending in the same
            // name keep a cached file each.
            String fileName = Resolver.CurrentResolver.Resolve<Calnetro.Core.Security.ICryptoProvider>().ComputeHash(ViewModel.Url) + ".pdf";
            // Produces a path such as <documents>/PDFView/<hash>.pdf; the folder part matches
            // _pdfPath, which is created on the first download.
            _pdfFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/PDFView", fileName);
            GetReferences();
            uriString = ViewModel.Url;
            DownloadPdfDocument(uriString);
        }

        private void GetReferences()
        {
            _llMain = FindViewById<LinearLayout>(Resource.Id.llMain);
            _pdfViewer = FindViewById<SfPdfViewer>(Resource.Id.pdfviewer);
        }

        private void DownloadPdfDocument(string Url)
        {
            // Without a viewer in the layout there is nothing to load into, so neither the cached
            // file nor the network is touched.
            if (_pdfViewer == null)
            {
                return;
            }

            //  If the pdf file is exist (pdf file name), then don't download
            if (System.IO.File.Exists(_pdfFilePath))
            {
                // A cached file is loaded with no download and no busy message.
                using (System.IO.FileStream stream = new System.IO.FileStream(_pdfFilePath, FileMode.Open))
                {
                    //  Load the PDF document into the viewer
                    _pdfViewer.LoadDocument(stream);
                }
            }
            else
            {
                // The handler is attached before the download starts, so the completion event is
                // not missed.
                _webClient.DownloadDataCompleted += OnPdfDownloadCompleted;

                System.Uri uri = new System.Uri(Url);
                // Marks background activity as active; OnPdfDownloadCompleted publishes the
                // matching inactive message.
                Messenger.Publish<BackgroundActivityMessage>(new BackgroundActivityMessage(this) { IsActive = true });
                _webClient.DownloadDataAsync(uri);
            }
        }

        private void OnPdfDownloadCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                // On a download error nothing is written or loaded, and the error is shown.
                if (e.Error == null)
                {
                    // If directory is not present then create directory
                    if (!System.IO.Directory.Exists(_pdfPath))
                    {
                        System.IO.Directory.CreateDirectory(_pdfPath);
                    }

                    //  Acquires the stream from the event
                    byte[] bytes = e.Result;
                    // FileMode.Create creates the file or truncates an existing one, so any
                    // earlier content is replaced.
                    using (System.IO.FileStream stream = new System.IO.FileStream(_pdfFilePath, FileMode.Create))
                    {
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            stream.WriteByte(bytes[i]);
                        }
                        stream.Seek(0, System.IO.SeekOrigin.Begin);
                    }


                    // The file is reopened for reading only after the write stream has closed, so
                    // the viewer reads the complete saved bytes.
                    using (System.IO.FileStream stream = new System.IO.FileStream(_pdfFilePath, FileMode.Open))
                    {
                        //  Load the PDF document into the viewer
                        _pdfViewer.LoadDocument(stream);
                    }
                }
                else
                {
                    Calnetro.Core.ExceptionHandling.ExceptionHandler.HandleException(e.Error);
                }

            }
            catch (System.Exception ex)
            {
                Calnetro.Core.ExceptionHandling.ExceptionHandler.HandleException(ex);
            }
            // This runs after a success, a reported download error or a caught exception alike, so
            // the busy state is cleared in each of these cases.
            Messenger.Publish<BackgroundActivityMessage>(new BackgroundActivityMessage(this) { IsActive = false });
        }

        /// <summary>
        /// _pdfFilePath is filled in OnCreate before any download starts; _pdfPath is the folder
        /// that the download handler creates when it is missing.
        /// </summary>
        WebClient _webClient = new System.Net.WebClient();
        string _pdfFilePath = "";
        string _pdfPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/PDFView";
        #endregion
    }
}
