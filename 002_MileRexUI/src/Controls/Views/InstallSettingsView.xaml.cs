using System.Windows;
using System.Windows.Controls;
using MileRex.UI.Views;

namespace MileRex.UI.Controls.Views
{
    /// <summary>
    /// installSettingsView.xaml の相互作用ロジック
    /// </summary>
	public partial class InstallSettingsView
	{
        #region コンストラクタ
        // --------------------------------------------------
        // コンストラクタ
        // --------------------------------------------------

        /// <summary>
        /// 初期化処理
        /// </summary>
        public InstallSettingsView()
		{
			// コンポーネントの初期化メソッド
			InitializeComponent();
		}
		#endregion
	}
}
