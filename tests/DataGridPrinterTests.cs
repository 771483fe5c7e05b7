/*
 * Tests drive DataGridPrinter through TestPrinter, a subclass that builds a shown form with a
 * bound DataGrid and prints into a PreviewPrintController, so pages are rendered in memory rather
 * than sent to a printer. Each test calls Run, or a dialog method, and checks the cells collected
 * from AfterPrintCell, the controller's page count and the printer's own Pages and CurrentPage.
 * ClosesADialog closes the modal dialog that a call opens, so that dialog tests return.
 */
namespace GridPrinterLib.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using Xunit;

	/// <summary>
	/// Reaches the protected document so that a test can run the real PrintPage without a dialog.
	/// </summary>
	public class TestPrinter : DataGridPrinter
	{
		/// <summary>
		/// Owner passed to the dialog methods; Dispose disposes it along with the grid it holds.
		/// </summary>
		public Form Form;
		/// <summary>
		/// Grows across every Run on this instance, in print order, since nothing clears it.
		/// </summary>
		public List<Point> Cells = new List<Point>();

		/// <summary>
		/// A shown form with a DataGrid bound as the printer reads it: a DataSet and its table's name.
		/// </summary>
		public TestPrinter(int nCols, int nRows)
		{
			// Each row is an object array of nCols nulls, so every cell value is null.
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

			// PreviewPrintController keeps each printed page as an image, which lets PagesPrinted
			// count pages with no printer or dialog.
			prtDoc.PrintController = new PreviewPrintController();
			AfterPrintCell += delegate(object s, PrintStatusEventArgs e) { Cells.Add(e.Cell); };
		}

		public PrintDocument Document { get { return prtDoc; } }

		/// <summary>
		/// The controller's page list holds only the latest print, which the page range test needs
		/// when it runs a second time.
		/// </summary>
		public int PagesPrinted { get { return ((PreviewPrintController)prtDoc.PrintController).GetPreviewPageInfo().Length; } }

		public void Run() { prtDoc.Print(); }

		public string Eval(string s) { return EvalPlaceholder(s); }

		/// <summary>
		/// Runs a call while a timer closes, with Cancel, the first modal dialog that it shows.
		/// </summary>
		/// <returns>Whether a dialog was shown.</returns>
		public static bool ClosesADialog(MethodInvoker call)
		{
			bool bShown = false;
			using(Timer t = new Timer())
			{
				// A Windows Forms timer ticks on the UI thread, so it fires only while the call
				// pumps messages inside a modal loop. If no dialog opens, the call returns before
				// any tick and the result stays false.
				t.Interval = 500;
				t.Tick += delegate
				{
					// ToList copies the forms first, because closing one changes
					// Application.OpenForms during the loop.
					foreach(Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
					{
						bShown = true;
						t.Stop();
						f.Close();
					}
				};
				t.Start();
				call();
			}
			return bShown;
		}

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
			// 3 columns by 4 rows gives 12 cells, and the HashSet count shows that none of them
			// printed twice.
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
			// 14 columns by 112 rows overflows a page both across and down.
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
				// The cancelling page still counts as printed, and printing stops after it,
				// leaving CurrentPage at 2.
				p.BeforePrintPage += delegate(object s, PrintStatusEventArgs e) { e.Cancel = p.CurrentPage == 2; };
				p.Run();
				Assert.Equal(2, p.PagesPrinted);
				Assert.Equal(2, p.CurrentPage);
			}
		}

		[Fact]
		public void PreviewShowsTheDialogOnTheGridsPages()
		{
			using(TestPrinter p = new TestPrinter(4, 100))
			{
				Assert.True(TestPrinter.ClosesADialog(delegate { p.Preview(p.Form); }));
				Assert.Equal(4 * 100, p.Cells.Count);
			}
		}

		[Fact]
		public void HeaderAndFooterFollowTheirModesAndFillThePlaceholders()
		{
			// 130 rows fill three pages. The header shows only on page 1 and the footer only on
			// pages 2 and 3, where {$PG} and {$PS} give the page number and the page count.
			using(TestPrinter p = new TestPrinter(4, 130))
			{
				List<string> log = new List<string>();
				p.HeaderMode = HeaderFooterMode.OnlyOnFirstPage;
				p.FooterMode = HeaderFooterMode.NotOnFirstPage;
				p.BeforePrintHeader += delegate { log.Add("header " + p.CurrentPage); };
				p.AfterPrintHeader += delegate { log.Add("/header"); };
				p.BeforePrintFooter += delegate { log.Add("footer " + p.Eval("{$PG} of {$PS}")); };
				p.AfterPrintFooter += delegate { log.Add("/footer"); };
				p.Run();
				Assert.Equal(3, p.Pages);
				Assert.Equal(new[] { "header 1", "/header", "footer 2 of 3", "/footer", "footer 3 of 3", "/footer" }, log);
			}
		}

		[Fact]
		public void PageRangePrintsOnlyTheRowsOfThosePages()
		{
			using(TestPrinter p = new TestPrinter(4, 200))
			{
				List<string> all = new List<string>(), range = new List<string>();
				// The handler captures the variable rather than the list, so after the
				// reassignment the second run logs into range.
				List<string> log = all;
				p.AfterPrintCell += delegate(object s, PrintStatusEventArgs e) { log.Add(p.CurrentPage + ":" + e.Cell); };
				p.Run();
				Assert.Equal(4, p.Pages);

				log = range;
				p.Document.PrinterSettings.PrintRange = PrintRange.SomePages;
				p.Document.PrinterSettings.FromPage = 2;
				p.Document.PrinterSettings.ToPage = 3;
				p.Run();
				// Cells printed from a range keep the page numbers and the order that they had in
				// the full run.
				Assert.Equal(all.Where(c => c.StartsWith("2:") || c.StartsWith("3:")), range);
				Assert.Equal(2, p.PagesPrinted);
			}
		}

		[Fact]
		public void EachEventFiresForItsPartWithItsCell()
		{
			using(TestPrinter p = new TestPrinter(2, 2))
			{
				List<string> log = new List<string>();
				p.HeaderMode = p.FooterMode = HeaderFooterMode.Always;
				// In the expected log, header cells have X of -1 and page-level events -1,-1, so X
				// is the row and Y the column, and cells print row by row.
				foreach(EventInfo ev in typeof(DataGridPrinter).GetEvents().Where(ev => ev.EventHandlerType == typeof(PrintStatusHandler)))
				{
					string name = ev.Name;
					ev.AddEventHandler(p, new PrintStatusHandler(delegate(object s, PrintStatusEventArgs e) { log.Add(name + " " + e.Cell.X + "," + e.Cell.Y); }));
				}
				p.QueryPageSettings += delegate { log.Add("QueryPageSettings"); };
				p.Run();
				Assert.Equal("QueryPageSettings BeforePrintPage -1,-1 BeforePrintHeader -1,-1 AfterPrintHeader -1,-1 "
					+ "BeforePrintHeaderCell -1,0 AfterPrintHeaderCell -1,0 BeforePrintHeaderCell -1,1 AfterPrintHeaderCell -1,1 "
					+ "BeforePrintCell 0,0 AfterPrintCell 0,0 BeforePrintCell 0,1 AfterPrintCell 0,1 "
					+ "BeforePrintCell 1,0 AfterPrintCell 1,0 BeforePrintCell 1,1 AfterPrintCell 1,1 "
					+ "BeforePrintCaption -1,-1 AfterPrintCaption -1,-1 BeforePrintFooter -1,-1 AfterPrintFooter -1,-1 AfterPrintPage -1,-1",
					string.Join(" ", log));
			}
		}

		[Fact]
		public void DialogsShowOnlyWhileADataGridIsSet()
		{
			using(DataGridPrinter none = new DataGridPrinter())
			using(TestPrinter p = new TestPrinter(2, 2))
			{
				// With no DataGrid set, none of the three calls opens a dialog.
				Assert.False(TestPrinter.ClosesADialog(delegate { none.Print(p.Form); none.Preview(p.Form); none.Setup(p.Form); }));

				Margins m = p.Document.DefaultPageSettings.Margins;
				Assert.True(TestPrinter.ClosesADialog(delegate { p.Print(p.Form); }));
				Assert.True(TestPrinter.ClosesADialog(delegate { p.Setup(p.Form); }));
				// Cancelling Setup leaves the margins unchanged, and cancelling Print prints no
				// cell.
				Assert.Equal(m, p.Document.DefaultPageSettings.Margins);
				Assert.Empty(p.Cells);
			}
		}
	}
}
