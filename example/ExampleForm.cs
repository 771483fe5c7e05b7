namespace GridPrinterLib.Example
{
	using System;
	using System.Data;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// Shows a table read from an XML file in a DataGrid and prints it with a DataGridPrinter.
	/// </summary>
	public class ExampleForm : Form
	{
		#region Members
		protected DataGrid m_grid = new DataGrid();
		protected DataGridPrinter m_printer;
		private System.ComponentModel.Container components = new System.ComponentModel.Container();
		#endregion

		#region Constructors
		/// <summary>
		/// Binds the grid as DataGridPrinter reads it: DataSource a DataSet, DataMember its table's name.
		/// </summary>
		/// <param name="ds">The DataSet whose first table is shown and printed.</param>
		public ExampleForm(DataSet ds)
		{
			Text = "GridPrinterLib Example";
			ClientSize = new System.Drawing.Size(600, 400);

			m_grid.Dock = DockStyle.Fill;
			m_grid.DataSource = ds;
			// Tables[0] throws when the XML yielded no table.
			m_grid.DataMember = ds.Tables[0].TableName;
			m_grid.CaptionText = ds.Tables[0].TableName;

			// Owned by components, so the printer is disposed along with the form.
			m_printer = new DataGridPrinter(components);
			m_printer.DataGrid = m_grid;
			m_printer.NullText = "(none)";
			m_printer.HeaderMode = m_printer.FooterMode = HeaderFooterMode.Always;
			m_printer.SetHeaderString(0, 0, ds.Tables[0].TableName);
			m_printer.SetHeaderString(0, 2, "{$PD}");
			m_printer.SetFooterString(0, 1, "Page {$PG} of {$PS}");

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Top;
			buttons.Height = 32;
			AddButton(buttons, "Preview", delegate { m_printer.Preview(this); });
			AddButton(buttons, "Print", delegate { m_printer.Print(this); });
			AddButton(buttons, "Page Setup", delegate { m_printer.Setup(this); });

			// Added before the button panel: docking lays out the last added control first, so the
			// panel takes the top and the filled grid gets only the space below it.
			Controls.Add(m_grid);
			Controls.Add(buttons);
		}
		#endregion

		#region Helper Methods
		private static void AddButton(Control parent, string text, EventHandler click)
		{
			Button b = new Button();
			b.Text = text;
			b.Click += click;
			parent.Controls.Add(b);
		}

		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose, not from a finalizer.
			if(disposing)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Reads the XML file named on the command line, else Customers.xml beside the program.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			DataSet ds = new DataSet();
			ds.ReadXml(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Customers.xml"));
			Application.Run(new ExampleForm(ds));
		}
	}
}
