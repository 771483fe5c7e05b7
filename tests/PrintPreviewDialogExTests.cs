/*
 * Checks that PrintPreviewDialogEx puts its Close button in a control on top at the bottom of the
 * dialog.
 */
namespace GridPrinterLib.Tests
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Xunit;

	public class PrintPreviewDialogExTests
	{
		[Fact]
		public void CloseButtonIsOnTopAtTheBottomAndClosesTheDialog()
		{
			using(PrintPreviewDialogEx dlg = new PrintPreviewDialogEx())
			{
				Control atBottom = null;
				Button close = (Button)dlg.Controls.Find("Close", true)[0];
				dlg.Shown += delegate
				{
					// Takes the child 20 pixels above the bottom centre, then clicks Close, which
					// must end ShowDialog with OK.
					atBottom = dlg.GetChildAtPoint(new Point(dlg.ClientSize.Width / 2, dlg.ClientSize.Height - 20));
					close.PerformClick();
				};
				Assert.Equal(DialogResult.OK, dlg.ShowDialog());
				Assert.Same(close.Parent, atBottom);
			}
		}
	}
}
