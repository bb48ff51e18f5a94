/*
 * Builds the title bar from the designer layout, docks it to the top and passes TitelText straight
 * through to the title label.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Brivevik.TELIS.Controls {
	public partial class TitleBar : UserControl {

		public TitleBar() {
			InitializeComponent();
			this.Dock = DockStyle.Top;
		}


		[Description("Text für die Titelleiste(Designer)")]
		public string TitelText {
			get {
				return this.lbl_DialogTitel.Text;
			}
			set {
				this.lbl_DialogTitel.Text = value;
			}
		}
		/// <summary>
		/// Every bounds change keeps the requested position and width but forces the height to 36,
		/// overriding the designer's 35.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			base.SetBoundsCore(x, y, width, 36, specified);
		}
	}
}
