namespace GridPrinterLib.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using Xunit;

	/// <summary>
	/// Reaches the protected document so that a test can run the real PrintPage without a dialog.
	/// </summary>
	public class TestPrinter : DataGridPrinter
	{
		public Form Form;
		public List<Point> Cells = new List<Point>();

		/// <summary>
		/// A shown form with a DataGrid bound as the printer reads it: a DataSet and its table's name.
		/// </summary>
		public TestPrinter(int nCols, int nRows)
		{
			DataSet ds = new DataSet();
			DataTable t = ds.Tables.Add("Table");
			for(int c = 0; c < nCols; c++)
				t.Columns.Add("Col" + c);
			for(int r = 0; r < nRows; r++)
				t.Rows.Add(new object[nCols]);

			DataGrid grid = new DataGrid();
			grid.Dock = DockStyle.Fill;
			grid.DataSource = ds;
			grid.DataMember = "Table";
			grid.CaptionText = "Table";
			Form = new Form();
			Form.Controls.Add(grid);
			Form.Show();
			DataGrid = grid;

			prtDoc.PrintController = new PreviewPrintController();
			AfterPrintCell += delegate(object s, PrintStatusEventArgs e) { Cells.Add(e.Cell); };
		}

		public PrintDocument Document { get { return prtDoc; } }

		public int PagesPrinted { get { return ((PreviewPrintController)prtDoc.PrintController).GetPreviewPageInfo().Length; } }

		public void Run() { prtDoc.Print(); }

		public string Eval(string s) { return EvalPlaceholder(s); }

		protected override void Dispose(bool disposing)
		{
			Form.Dispose();
			base.Dispose(disposing);
		}
	}

	public class DataGridPrinterTests
	{
		[Fact]
		public void PrintsEveryCellOfASmallTableOnOnePage()
		{
			using(TestPrinter p = new TestPrinter(3, 4))
			{
				p.Run();
				Assert.Equal(1, p.PagesPrinted);
				Assert.Equal(1, p.Pages);
				Assert.Equal(12, p.Cells.Count);
				Assert.Equal(12, new HashSet<Point>(p.Cells).Count);
			}
		}

		[Fact]
		public void PrintsEveryCellOnceAndCountsThePagesWhenTheTableSpansPagesAcrossAndDown()
		{
			using(TestPrinter p = new TestPrinter(14, 112))
			{
				p.Run();
				Assert.Equal(14 * 112, p.Cells.Count);
				Assert.Equal(14 * 112, new HashSet<Point>(p.Cells).Count);
				Assert.True(p.PagesPrinted > 2);
				Assert.Equal(p.PagesPrinted, p.Pages);
			}
		}

		[Fact]
		public void CancelSetByAHandlerStopsPrinting()
		{
			using(TestPrinter p = new TestPrinter(4, 200))
			{
				p.BeforePrintPage += delegate(object s, PrintStatusEventArgs e) { e.Cancel = p.CurrentPage == 2; };
				p.Run();
				Assert.Equal(2, p.PagesPrinted);
				Assert.Equal(2, p.CurrentPage);
			}
		}
	}
}
