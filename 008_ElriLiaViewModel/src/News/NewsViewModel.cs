using System;
using System.Globalization;
using System.IO;
using System.Text;
using MileRex.Model.Shared;
using MileRex.Model.Shared.UIInteraction;
using Ralvenor.UI.Common.ViewModels;

namespace ElriLia.ViewModel.News {
    /// <summary>
    /// The news or error report window: shows an HTML file; links in it go to the host's
    /// show-document callback.
    /// </summary>
    public class NewsViewModel : ViewModelExt, INewsFileViewModel {
        private ShowDocumentCallbackDelegate _showDocCallback;

        public NewsViewModel() {
            ViewData.Width = 800;
            ViewData.Height = 600;
            ViewData.CloseByEscape = true;
        }

        /// <summary>
        /// A file written in the OEM code page (oemToAnsi) is shown from a copy in UTF-8.
        /// </summary>
        public void Prepare(UIInteractionClass uiInteraction, string fileName, string caption, bool oemToAnsi, IntPtr pHideMessage, ShowDocumentCallbackDelegate showDocCallback) {
            ViewData.Title = caption;
            _showDocCallback = showDocCallback;
            FileName = fileName;

            if (oemToAnsi) {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                Encoding oem = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
                FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(fileName));
                File.WriteAllText(FileName, File.ReadAllText(fileName, oem), Encoding.UTF8);
            }
        }

        public string FileName { get; private set; }

        public void ShowDocument(string fileName) => _showDocCallback?.Invoke(fileName);
    }
}
