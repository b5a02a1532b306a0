using System;
using Ralvenor.UI.Common.ViewModels;

namespace ElriLia.ViewModel.ImageBased {
    /// <summary>
    /// A window drawn from an SVG image whose texts the view fills from this view model. The image
    /// type picks the layout: 1 the splash with its status panel, 2 the splash without it, 3 the
    /// about box.
    /// </summary>
    public abstract class ImageBasedViewModelBase : ViewModelExt {
        private const string ImagesUri = "pack://application:,,,/ElriLia.UI.Wpf;component/Images/";

        protected int ImageType { get; set; }

        public bool IsType1 => ImageType == 1;
        public bool IsType2 => ImageType == 2;
        public bool IsType3 => ImageType == 3;

        /// <summary> Absolute URI of the SVG the view loads. </summary>
        public string ImageSource => $"{ImagesUri}Type{ImageType}.svg";

        public string ProgramName { get; protected set; }

        /// <summary> Set by the view: redraws the image with the current texts. </summary>
        public Action<ImageBasedViewModelBase> RefreshImage { get; set; }

        /// <summary> A language switch also redraws the texts inside the image. </summary>
        public override void RefreshAll() {
            base.RefreshAll();
            RefreshImage?.Invoke(this);
        }
    }
}
