using System.Windows;
using System.Windows.Controls;
using MileRex.UI.Views;

namespace MileRex.UI.Controls.Views
{
	/// <summary>
	/// checkAgreementView.xaml の相互作用ロジック
	/// </summary>
	public partial class CheckAgreementView
	{
		#region コンストラクタ
		// --------------------------------------------------
		// コンストラクタ
		// --------------------------------------------------

		/// <summary>
		/// 初期化処理
		/// </summary>
		public CheckAgreementView()
		{
			// コンポーネントの初期化メソッド
			InitializeComponent();
		}
		#endregion
	}
}
