/*
 * Text box that stores extra display settings as dependency properties: left and right header
 * text, header font size and weight, corner radius, a required flag, a box height, an image path
 * and a command. The class runs no logic on these values; it only holds them with their defaults.
 * The one computed member, IsImageEmpty, compares the image path against a fixed placeholder path
 * that also serves as the image default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenor.UI.Wpf.Controls
{
    public class TextBoxRalvenorWithHeader : TextBox
    {
        /// <summary>
        /// Pack URI of the placeholder image, built from an assembly name constant. Static
        /// initializers run in text order, so this field must stay above ImageLinkProperty, whose
        /// default reads it; moved below, that default would be null.
        /// </summary>
        private static string EmptyImageLink = $"pack://application:,,,/{MileRex.Model.Shared.CommonInfo.VendorAssemblyNames.Ralvenor_UI_Wpf};component/Images/Empty.png";

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(new CornerRadius(0)));
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }


        /// <summary>
        /// Both header strings default to empty rather than null.
        /// </summary>
        public static readonly DependencyProperty HeaderLeftProperty =
            DependencyProperty.Register("HeaderLeft", typeof(string), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(""));
        public string HeaderLeft
        {
            get { return (string)GetValue(HeaderLeftProperty); }
            set { SetValue(HeaderLeftProperty, value); }
        }
        
        public static readonly DependencyProperty HeaderRightProperty =
            DependencyProperty.Register("HeaderRight", typeof(string), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(""));
        public string HeaderRight
        {
            get { return (string)GetValue(HeaderRightProperty); }
            set { SetValue(HeaderRightProperty, value); }
        }


        public static readonly DependencyProperty ImageLinkProperty =
            DependencyProperty.Register("ImageLink", typeof(string), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(EmptyImageLink));
        public string ImageLink
        {
            get { return (string)GetValue(ImageLinkProperty); }
            set { SetValue(ImageLinkProperty, value); }
        }

        public static readonly DependencyProperty ImageButtonCommandProperty =
            DependencyProperty.Register("ImageButtonCommand", typeof(ICommand), typeof(TextBoxRalvenorWithHeader), new PropertyMetadata(null));
        public ICommand ImageButtonCommand
        {
            get { return (ICommand)GetValue((ImageButtonCommandProperty)); }
            set { SetValue(ImageButtonCommandProperty, value); }
        }


        /// <summary>
        /// Defaults here and in HeaderLeftFontSize are written 0.0 because
        /// DependencyProperty.Register checks the default against the property type; an int literal
        /// 0 would be rejected as not a double when the class is loaded.
        /// </summary>
        public static readonly DependencyProperty TextBoxHeightProperty =
            DependencyProperty.Register("TextBoxHeight", typeof(double), typeof(TextBoxRalvenorWithHeader), new PropertyMetadata(0.0));
        public double TextBoxHeight
        {
            get { return (double)(GetValue(TextBoxHeightProperty)); }
            set { SetValue(TextBoxHeightProperty, value); }
        }

        /// <summary>
        /// Recomputed on each read, case-insensitively, so a path differing from the placeholder
        /// only in letter case still counts as empty. As a plain property it raises no change
        /// notice when ImageLink changes.
        /// </summary>
        public bool IsImageEmpty
        {
            get => string.Equals(ImageLink, EmptyImageLink, StringComparison.OrdinalIgnoreCase);
        }

        public static readonly DependencyProperty HeaderLeftFontWeightProperty =
            DependencyProperty.Register("HeaderLeftFontWeight", typeof(FontWeight), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(default(FontWeight)));
        public FontWeight HeaderLeftFontWeight
        {
            get { return (FontWeight)GetValue(HeaderLeftFontWeightProperty); }
            set { SetValue(HeaderLeftFontWeightProperty, value); }
        }


        /// <summary>
        /// Only stored; nothing in this class checks Text against IsRequired.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(bool), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(false));
        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }


        public static readonly DependencyProperty HeaderLeftFontSizeProperty =
            DependencyProperty.Register("HeaderLeftFontSize", typeof(double), typeof(TextBoxRalvenorWithHeader)
            , new PropertyMetadata(0.0));
        public double HeaderLeftFontSize
        {
            get { return (double)GetValue(HeaderLeftFontSizeProperty); }
            set { SetValue(HeaderLeftFontSizeProperty, value); }
        }
    }
}
