/*
 * A UserControl whose only logic is building its XAML-defined layout when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views.RenewSettings
{
    /// <summary>
    /// RenewSettingsOffView.xaml の相互作用ロジック
    /// </summary>
    public partial class RenewSettingsOffView : UserControl
    {
        public RenewSettingsOffView()
        {
            // Named XAML elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
