namespace GridPrinterLib
{
	using System;
	using System.Drawing;
	using System.Drawing.Printing;
    using System.Windows.Forms;
    using System.Text;
    using System.ComponentModel;
	

	public class DataGridPrinter : System.ComponentModel.Component
	{
        #region Printout

        // The DataGrid that will be printed.  Set the
        // DataGrid property before calling the Print or
        // Preview methods. 
        protected DataGrid        m_grid = null;
        
        // Some bookkeeping variables.
        protected int             m_nPage = 0;
        protected int             m_nPages = 0;
        /// <summary>
        /// m_nStartCol and m_nStartRow are the first column and first row of the next page to
        /// print.
        /// </summary>
        protected int             m_nStartCol = 0;
        protected int             m_nStartRow = 0;
        
        // Members needed to display the printed output of the DataGrid
        // since the there is no such thing as PRINT_* Windows messages
        // to render the DataGrid for printing.
        protected StringFormat m_sf = new StringFormat();
        /// <summary>
        /// These are created in BeginPrint and disposed in EndPrint, so they are null outside a
        /// print job.
        /// </summary>
        protected Pen              m_GridLinePen = null;
        protected Brush            m_CellTextBrush = null;
        protected Brush            m_ColHeaderTextBrush = null;
        protected Brush            m_ColHeaderBackBrush = null;
        protected Brush            m_CellBrush = null;
        protected Brush            m_CellAltBrush = null;

        // Header and footer settings.
        protected Font             m_fntFooter = new Font("Microsoft Sans Serif", 7.8f);
        protected Color            m_colFooter = SystemColors.ControlText;
        protected Font             m_fntHeader = new Font("Microsoft Sans Serif", 7.8f);
        protected Color            m_colHeader = SystemColors.ControlText;
        /// <summary>
        /// These are indexed [row, column], with 3 rows and 3 slots. Header row 2 and footer row 0
        /// lie nearest their separator lines.
        /// </summary>
        protected string[,]        m_footerStrings = new string[3, 3];
        protected string[,]        m_headerStrings = new string[3, 3];
        protected PrintStatusEventArgs pseaData = null;
        protected HeaderFooterMode m_hdrMode = HeaderFooterMode.None;
        protected HeaderFooterMode m_ftrMode = HeaderFooterMode.None;
        protected string           m_NullText = null;

        private PrintStatusHandler BeforePrintPageHandler;

        private PrintStatusHandler AfterPrintPageHandler;

        private PrintStatusHandler BeforePrintCaptionHandler;
        
        private PrintStatusHandler AfterPrintCaptionHandler;
        
        private PrintStatusHandler BeforePrintHeaderHandler;

        private PrintStatusHandler AfterPrintHeaderHandler;

        private PrintStatusHandler BeforePrintFooterHandler;

        private PrintStatusHandler AfterPrintFooterHandler;

        private PrintStatusHandler BeforePrintCellHandler;

        private PrintStatusHandler AfterPrintCellHandler;

        private PrintStatusHandler BeforePrintHeaderCellHandler;

        private PrintStatusHandler AfterPrintHeaderCellHandler;

        private QueryPageSettingsEventHandler QueryPageSettingsHandler;

        #endregion
		protected System.Windows.Forms.PrintDialog prtDlg;
		protected System.Drawing.Printing.PrintDocument prtDoc;
		protected System.Windows.Forms.PageSetupDialog prtSetup;
		protected PrintPreviewDialogEx prtPreview;
		#region Component Designer generated code
        private System.ComponentModel.Container components = null;
		#endregion
		
		#region Constructors
        /// <summary>
        /// Adding the component to the container lets the designer dispose it together with the
        /// form.
        /// </summary>
        public DataGridPrinter(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();

            Init();
        }
		public DataGridPrinter()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();
            Init();
		}	
    
        private void Init()
        {
            try
            {
                // Always set the left and right margins to .39 inches so that when a
                // printer specific default margin is uses it will not be any smaller
                // than the PageBounds.Width because there is no way for a column to be
                // truncated because it is in the unprintable region of the page.
                prtDoc.DefaultPageSettings.Margins.Left = prtDoc.DefaultPageSettings.Margins.Right = 39;
                
                // Here the DefaultPageSettings.Margins.Top and Bottom should be set so that
                // the header and footer strings, the caption text, the column headers, and
                // at least one row are able to fit on a page.  If the font sizes specified
                // by ColumnHeaderFont, CaptionFont, HeaderFont, and FooterFont are too
                // big, and the margins are too small there may not be enough room to print
                // everything.
                prtDoc.DefaultPageSettings.Margins.Top = prtDoc.DefaultPageSettings.Margins.Bottom = 98;
            }
            catch(Exception Ex){ System.Windows.Forms.MessageBox.Show(Ex.ToString()); }
    
        }
		#endregion
        
        #region Cleanup
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
        #region Designer generated code
        /// <summary>

		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataGridPrinter));
            this.prtDlg = new System.Windows.Forms.PrintDialog();
            this.prtDoc = new System.Drawing.Printing.PrintDocument();
            this.prtSetup = new System.Windows.Forms.PageSetupDialog();
            this.prtPreview = new PrintPreviewDialogEx();
            // 
            // prtDlg
            // 
            this.prtDlg.AllowSomePages = true;
            this.prtDlg.Document = this.prtDoc;
            // 
            // prtDoc
            // 
            this.prtDoc.DocumentName = "DataGrid Printer";
			this.prtDoc.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.prtDoc_BeginPrint);
			this.prtDoc.EndPrint += new System.Drawing.Printing.PrintEventHandler(this.prtDoc_EndPrint);
            this.prtDoc.QueryPageSettings += new System.Drawing.Printing.QueryPageSettingsEventHandler(this.prtDoc_QueryPageSettings);
            this.prtDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.prtDoc_PrintPage);
            // 
            // prtSetup
            // 
            this.prtSetup.Document = this.prtDoc;
            // 
            // prtPreview
            // 
            this.prtPreview.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.prtPreview.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.prtPreview.ClientSize = new System.Drawing.Size(400, 300);
            this.prtPreview.Document = this.prtDoc;
            this.prtPreview.Enabled = true;
            this.prtPreview.Icon = ((System.Drawing.Icon)(resources.GetObject("prtPreview.Icon")));
            this.prtPreview.Location = new System.Drawing.Point(108, 17);
            this.prtPreview.MinimumSize = new System.Drawing.Size(375, 250);
            this.prtPreview.Name = "prtPreview";
            this.prtPreview.TransparencyKey = System.Drawing.Color.Empty;
            this.prtPreview.UseAntiAlias = true;
            this.prtPreview.Visible = false;
        }
		#endregion

        #region Event Handlers
        /// <summary>
        /// Called once per print or preview run, before the first page. Page numbering is
        /// one-based.
        /// </summary>
        protected virtual void BeginPrint(System.Drawing.Printing.PrintEventArgs e)
        {
            // Initialize the data members used during the printing
            // operation.
            
            m_nPage                 = 1;
            m_nStartCol             = 0;
            m_nStartRow             = 0;
            // Pens and brushes are built from the grid's colours at the start of the job, so
            // colour changes made during a job are not seen until the next one.
            m_GridLinePen			= new Pen(m_grid.GridLineColor);
            m_CellTextBrush			= new SolidBrush(m_grid.ForeColor);
            m_ColHeaderTextBrush	= new SolidBrush(m_grid.HeaderForeColor);
            m_ColHeaderBackBrush	= new SolidBrush(m_grid.HeaderBackColor);
            m_CellBrush				= new SolidBrush(m_grid.BackColor);
            m_CellAltBrush			= new SolidBrush(m_grid.AlternatingBackColor);

            m_sf.LineAlignment      = StringAlignment.Near;
            m_sf.Alignment			= StringAlignment.Near;
            m_sf.FormatFlags        = StringFormatFlags.NoWrap;
            
            // -1 marks the count as not yet computed. The first PrintPage call replaces it, so
            // {$PS} is never -1 when a header or footer is drawn.
            m_nPages				= -1;

            pseaData                = new PrintStatusEventArgs();
        }

        protected virtual void EndPrint(System.Drawing.Printing.PrintEventArgs e)
        {
            // Clean up
            if(m_GridLinePen != null) m_GridLinePen.Dispose();
            if(m_CellTextBrush != null) m_CellTextBrush.Dispose();
            if(m_ColHeaderTextBrush != null) m_ColHeaderTextBrush.Dispose();
            if(m_CellBrush != null) m_CellBrush.Dispose();
            if(m_CellAltBrush	!= null) m_CellAltBrush.Dispose();
            if(m_ColHeaderBackBrush	!=null) m_ColHeaderBackBrush.Dispose();
            // The fields are nulled so that a later job never finds disposed objects. BeginPrint
            // recreates them.
            m_GridLinePen = null;
            m_CellTextBrush = m_ColHeaderTextBrush = m_CellBrush = m_CellAltBrush = m_ColHeaderBackBrush = null;
            pseaData = null;
        }

        protected virtual void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            RectangleF bounds = e.MarginBounds;

            try
            {
                // pseaData is a single args object that every callback in the job shares. Cell is
                // (-1,-1) for page-level events, (-1, col) for header cells and (row, col) for
                // data cells.
                pseaData.Cell = new Point(-1, -1);
                pseaData.CellBound = bounds;
                pseaData.PrintData = e;

                // The page count needs the printer's Graphics and margin bounds, which exist only
                // here. So it is computed once on the first page and kept until BeginPrint resets
                // the -1 marker.
                if (m_nPages == -1)
                {
                    // The total is computed before any pages are skipped, so {$PS} always counts
                    // the whole document.
                    m_nPages = CalcPageCount(e.Graphics, bounds);

                    // No point in starting the document from the beginning if it
                    // will just go to where it is in the below if statement.
                    if ( e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages &&
                        e.PageSettings.PrinterSettings.FromPage > m_nPage )
                        AdvanceToPage(e.Graphics, e.PageSettings.PrinterSettings.FromPage, bounds);
                }

                if (BeforePrintPageHandler != null && !pseaData.Cancel)
                    BeforePrintPageHandler(this, pseaData);

                // Print the header and the footer.
                if( m_hdrMode == HeaderFooterMode.Always ||
                    (m_hdrMode == HeaderFooterMode.OnlyOnFirstPage && m_nPage ==1) ||
                    (m_hdrMode == HeaderFooterMode.NotOnFirstPage && m_nPage != 1) )
                PrintHeader(e.Graphics, bounds);

                Graphics printGraphics = e.Graphics;
                int      col = 0,
                         row;
                // Bounds are truncated to whole units. MarginBounds is integral, so this matches
                // GetCellWidth's clamp exactly.
                int      nMax = (int)bounds.Width;
                int      nRowBottom = (int)bounds.Bottom;
                int      nColRight = (int)bounds.Right;
                PointF   ptText = new PointF(bounds.Left, bounds.Top);
                // The initial height is the column header height. The row loop overwrites it for
                // each row.
                RectangleF cellBound = new RectangleF(ptText.X, ptText.Y, m_grid.PreferredColumnWidth, GetColHeaderHeight(printGraphics));

                // Reserve room for the caption if required. 
                if(m_grid.CaptionVisible && m_nStartRow == 0)
                    ptText.Y += GetCaptionHeight(printGraphics);

                // Print the column headers if required.
                if ( m_grid.ColumnHeadersVisible )
                {
                    col = m_nStartCol;
                    cellBound.Y = ptText.Y;

                    while ((col < GridColCount) && ((ptText.X+GetCellWidth(col, nMax)) <= nColRight))
                    {
                        cellBound.X = ptText.X;
                        cellBound.Width = GetCellWidth(col, nMax);
                        ptText.X += PrintColHeaderCell(printGraphics, col, cellBound);
                        col++;
                    }

                    ptText.Y += GetColHeaderHeight(printGraphics);
                }

                // Print out as many row/column pairs as can fit on the page
                for (row = m_nStartRow; (row < GridRowCount) && ((ptText.Y + GetCellHeight(row)) <= nRowBottom); row++)
                {
                    col = m_nStartCol;
                    ptText.X	= bounds.Left;
                    cellBound.Y = ptText.Y;
                    cellBound.Height = GetCellHeight(row);
                    
                    while ((col < GridColCount) && ((ptText.X+GetCellWidth(col, nMax)) <= nColRight))
                    {
                        cellBound.X = ptText.X;
                        cellBound.Width = GetCellWidth(col, nMax);
                        ptText.X += PrintCell(printGraphics, row, col, cellBound);
                        col++;
                    }

                    ptText.Y += GetCellHeight(row);
                }
            
                // The caption is drawn after the cells because its width is ptText.X -
                // bounds.Left, which is the extent of the columns actually printed on this page.
                // Later column slices of the first row band reserve the caption space but leave it
                // blank.
                if (m_grid.CaptionVisible && m_nPage == 1)
                    PrintCaption(printGraphics, new RectangleF(bounds.Left, bounds.Top, ptText.X - bounds.Left, GetCaptionHeight(printGraphics)));

                if( m_ftrMode == HeaderFooterMode.Always ||
                    (m_ftrMode == HeaderFooterMode.OnlyOnFirstPage && m_nPage ==1) ||
                    (m_ftrMode == HeaderFooterMode.NotOnFirstPage && m_nPage != 1 ) )
                    PrintFooter(printGraphics, bounds);

                pseaData.Cell = new Point(-1, -1);
                pseaData.CellBound = bounds;
                if(AfterPrintPageHandler != null && !pseaData.Cancel)
                    AfterPrintPageHandler(this, pseaData);

                // Save place
                m_nStartCol = col;
                if(col >= GridColCount)
                {
                    m_nStartCol = 0;
                    m_nStartRow = row;
                }

                // A handler that set Cancel stops printing.
                e.Cancel = pseaData.Cancel;
                // Printing continues while columns or rows remain and, for any range other than
                // AllPages, only until m_nPage reaches ToPage. With FromPage 3 and ToPage 4,
                // AdvanceToPage moves to page 3, page 3 sets HasMorePages because 3 < 4, and page
                // 4 stops because 4 < 4 is false.
                e.HasMorePages = !e.Cancel && (col < GridColCount || row < GridRowCount) && (e.PageSettings.PrinterSettings.PrintRange == PrintRange.AllPages || m_nPage < e.PageSettings.PrinterSettings.ToPage);

                if(e.HasMorePages) m_nPage++;
            }
            catch(Exception Ex) { System.Windows.Forms.MessageBox.Show(Ex.ToString()); }
        }

        protected virtual float PrintCaption(System.Drawing.Graphics g, RectangleF bounds)
        {

			pseaData.Cell = new Point(-1, -1);
			pseaData.CellBound = bounds;
            if(BeforePrintCaptionHandler != null && !pseaData.Cancel)
                BeforePrintCaptionHandler(this, pseaData);

			String   sCaption = m_grid.CaptionText;
			Brush    captionBrush = new SolidBrush(m_grid.CaptionBackColor);
			Brush    captionTextBrush = new SolidBrush(m_grid.CaptionForeColor);
			
			try
			{
				// Print the caption with its own brush
				g.FillRectangle(captionBrush, bounds);
	            
				if(m_grid.GridLineStyle != DataGridLineStyle.None)
				{
					g.DrawRectangle(m_GridLinePen, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					// The caption text is inset by the pen width in the same way as the cells.
					bounds.Size = new SizeF(bounds.Width - 2 * m_GridLinePen.Width, bounds.Height - 2 * m_GridLinePen.Width);
					bounds.Location = new PointF(bounds.Left + m_GridLinePen.Width, bounds.Top + m_GridLinePen.Width);
				}
				
				g.DrawString(sCaption, m_grid.CaptionFont, captionTextBrush, bounds, m_sf);

				if(AfterPrintCaptionHandler != null && !pseaData.Cancel)
					AfterPrintCaptionHandler(this, pseaData);

				return GetCaptionHeight(g); 
			}
			finally
			{
				// The caption brushes belong to this call and are released even if drawing throws.
				if(captionBrush != null) captionBrush.Dispose();
				if(captionTextBrush != null) captionTextBrush.Dispose();
			}
			
			
        }

        protected virtual float PrintCell(System.Drawing.Graphics g, int nRow, int nCol, RectangleF bounds)
        {
            pseaData.CellBound = bounds;
			pseaData.Cell = new Point(nRow, nCol);
            if(BeforePrintCellHandler != null && !pseaData.Cancel)
                BeforePrintCellHandler(this, pseaData);

			// The width is captured before the inset so that the caller advances by the full cell
			// width.
			float nCellWidth = bounds.Width;

			// Print the cell in its own brush
			g.FillRectangle((nRow % 2 == 0) ? m_CellBrush : m_CellAltBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				
			if(m_grid.GridLineStyle != DataGridLineStyle.None)
			{
				g.DrawRectangle(m_GridLinePen, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				// The text rectangle is inset by the pen width on each side so that text does not
				// run over the grid line. With a 1-unit pen, a 100x20 cell gives a 98x18 text area
				// at (+1, +1).
				bounds.Size = new SizeF(bounds.Width - 2 * m_GridLinePen.Width, bounds.Height - 2 * m_GridLinePen.Width);
				bounds.Location = new PointF(bounds.Left + m_GridLinePen.Width, bounds.Top + m_GridLinePen.Width);
			}
			
			Object   obj = GridTable.Rows[nRow][nCol];

			// DBNull cells print NullText, or nothing when NullText is null.
			if(obj != System.DBNull.Value)
				g.DrawString(obj.ToString(),
							m_grid.Font,
							m_CellTextBrush,
							bounds,
							m_sf);
			else
				if(m_NullText != null)
					g.DrawString(m_NullText,
						m_grid.Font,
						m_CellTextBrush,
						bounds,
						m_sf);				
				
			if(AfterPrintCellHandler != null && !pseaData.Cancel)
				AfterPrintCellHandler(this, pseaData);

			return nCellWidth;
        }

        protected virtual float PrintColHeaderCell(System.Drawing.Graphics g, int nCol, RectangleF bounds)
        {
            pseaData.CellBound = bounds;
			pseaData.Cell = new Point(-1, nCol);
            if(BeforePrintHeaderCellHandler != null && !pseaData.Cancel)
                BeforePrintHeaderCellHandler(this, pseaData);

			String txt = GridTable.Columns[nCol].Caption;
			float nCellWidth = bounds.Width;

			// Print the column header in its own brush
			g.FillRectangle(m_ColHeaderBackBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				
			if(m_grid.GridLineStyle != DataGridLineStyle.None)
			{
				g.DrawRectangle(m_GridLinePen, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				bounds.Size = new SizeF(bounds.Width - 2 * m_GridLinePen.Width, bounds.Height - 2 * m_GridLinePen.Width);
				bounds.Location = new PointF(bounds.Left + m_GridLinePen.Width, bounds.Top + m_GridLinePen.Width);
			}
			
			g.DrawString(txt,
						m_grid.HeaderFont,
						m_ColHeaderTextBrush,
						bounds,
						m_sf);

			if(AfterPrintHeaderCellHandler != null && !pseaData.Cancel)
				AfterPrintHeaderCellHandler(this, pseaData);

			return nCellWidth;
        }
        #endregion
        
        #region Helper Methods

        /// <summary>
        /// Maps the header and footer slot column to its alignment: 0 is left, 1 is centre and 2 is
        /// right.
        /// </summary>
        protected StringAlignment GetColAlignment(int col)
        {
            switch(col)
            {
                case 0:
                    return StringAlignment.Near;
                case 1:
                    return StringAlignment.Center;
                case 2:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }

        protected virtual void PrintHeader(Graphics g, RectangleF Bounds)
        {

            if(BeforePrintHeaderHandler != null && !pseaData.Cancel)
                BeforePrintHeaderHandler(this, pseaData);

            Pen sepLine = new Pen(m_colHeader, .5f);
            Brush brHdr = new SolidBrush(m_colHeader);
            // The header is drawn above the top margin, which is why Init reserves a large top
            // margin. With Top at 98 and a 0.5 pen, the separator sits at 96.5 and the text ends
            // at 95.
            float nSLoc = Bounds.Top - 3 * sepLine.Width;
            try
            {
    
                g.DrawLine(sepLine, Bounds.Left, nSLoc, Bounds.Right, nSLoc);
                nSLoc -= 3 * sepLine.Width;
    
                StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
    
                // The rectangle's bottom is placed at nSLoc. Its height is that of header row 2,
                // which is drawn nearest the separator, and rows 1 and 0 then stack upward above
                // it.
                RectangleF r = new RectangleF(Bounds.Left, nSLoc - g.MeasureString(m_headerStrings[2, 0] + m_headerStrings[2, 1] + m_headerStrings[2, 2],  m_fntHeader, (int)Bounds.Width).Height, Bounds.Width, 100);
                r.Height = nSLoc - r.Top;

                sf.LineAlignment = StringAlignment.Near;

                // The three slots of a row share one rectangle. Slot 0 is left-aligned, slot 1
                // centred and slot 2 right-aligned.
                for(int i = 2; i >= 0; i --)
                {
                    for(int j = 0; j < 3; j ++)
                    {
                            
                        sf.Alignment = GetColAlignment(j);
                        
                        g.DrawString(EvalPlaceholder(m_headerStrings[i, j]),
                                     m_fntHeader,
                                     brHdr,
                                     r,
                                     sf);
                    }

                    if(i > 0)
                    {
                        r.Y = r.Y - g.MeasureString(m_headerStrings[i - 1, 0] + m_headerStrings[i - 1, 1] + m_headerStrings[i - 1, 2], m_fntHeader, (int)Bounds.Width).Height;
                        r.Height = nSLoc - r.Top;
                    }
                }

                if(AfterPrintHeaderHandler != null && !pseaData.Cancel)
                    AfterPrintHeaderHandler(this, pseaData);
            }
            finally
            {
                if(brHdr != null) brHdr.Dispose();
            }
        }

        protected virtual void PrintFooter(Graphics g, RectangleF Bounds)
        {

            if(BeforePrintFooterHandler != null && !pseaData.Cancel)
                BeforePrintFooterHandler(this, pseaData);
            // The footer hangs below the bottom margin. Row 0 is drawn nearest the separator and
            // each following row is placed lower by the measured height of the row before it.
            float nSLoc = Bounds.Bottom;
            Pen sepLine = new Pen(m_colFooter, .5f);
            Brush brFtr = new SolidBrush(m_colFooter);
            try
            {

                g.DrawLine(sepLine, Bounds.Left, nSLoc, Bounds.Right, nSLoc);
                nSLoc += 2 * sepLine.Width;

                StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);

                RectangleF r = new RectangleF(Bounds.Left, nSLoc, Bounds.Width, nSLoc + 100);

                sf.LineAlignment = StringAlignment.Near;

                for(int i = 0; i < 3; i ++)
                {
                    for(int j = 0; j < 3; j ++)
                    {
                        
                        sf.Alignment = GetColAlignment(j);
                        
                        g.DrawString(EvalPlaceholder(m_footerStrings[i, j]),
                                     m_fntFooter,
                                     brFtr,
                                     r,
                                     sf);
                    }

                    r.Y = r.Y + g.MeasureString(m_footerStrings[i, 0] + m_footerStrings[i, 1] + m_footerStrings[i, 2], m_fntFooter, (int)Bounds.Width).Height;
                }

                if(AfterPrintFooterHandler != null && !pseaData.Cancel)
                    AfterPrintFooterHandler(this, pseaData);
            }
            finally
            {
                if(brFtr != null) brFtr.Dispose();
            }
        }

        protected virtual string EvalPlaceholder(string sIn)
        {
            // A null slot gives an empty builder, so unset header and footer slots print nothing.
            StringBuilder s = new StringBuilder(sIn);

            // No token is contained in another, so the order of the replacements does not matter.
            // The clock is read again for every slot on every page.
            s.Replace("{$PG}", m_nPage.ToString());
            s.Replace("{$PS}", m_nPages.ToString());
            s.Replace("{$PD}", DateTime.Now.ToShortDateString());
            s.Replace("{$PT}", DateTime.Now.ToShortTimeString());
            s.Replace("{$PDL}", DateTime.Now.ToLongDateString());
            s.Replace("{$PTL}", DateTime.Now.ToLongTimeString());
            s.Replace("{$DT}", DateTime.Now.ToString());

            return s.ToString();
        }

        /// <summary>
        /// The grid's DataSource must be a DataSet and DataMember must name one of its tables.
        /// Otherwise this returns null.
        /// </summary>
        protected virtual System.Data.DataTable GridTable 
        {
            get
            {
                System.Data.DataSet  ds;

                if(m_grid == null) return null;
                ds = m_grid.DataSource as System.Data.DataSet;
                if(ds == null || m_grid.DataMember == null) return null;

                return ds.Tables[m_grid.DataMember];
            }
        }

        protected int GridRowCount
        {
            get
            {
                if(m_grid == null) return 0;
                return GridTable.Rows.Count;
            }
        }

        protected int GridColCount
        {
            get
            {
                if(m_grid == null) return 0;
                return GridTable.Columns.Count;
            }
        }

        /// <summary>
        /// This repeats PrintPage's layout exactly, minus the drawing, so that skipped pages leave
        /// m_nStartRow, m_nStartCol and m_nPage where printing them would have. Any change to the
        /// layout in PrintPage must be made here too, or a page range starts at the wrong cells.
        /// </summary>
        protected virtual void AdvanceToPage(Graphics g, int nToPage, RectangleF bounds)
        {
            while(m_nPage < nToPage)
            {
                int col = 0,
                    row;
                int nMax = (int)bounds.Width;
                int nRowBottom = (int)bounds.Bottom;
                int nColRight = (int)bounds.Right;
                PointF ptText = new PointF(bounds.Left, bounds.Top);
                RectangleF cellBound = new RectangleF(ptText.X, ptText.Y, m_grid.PreferredColumnWidth, GetColHeaderHeight(g));

                // Reserve room for the caption if required. 
                if(m_grid.CaptionVisible && m_nStartRow == 0)
                    ptText.Y += GetCaptionHeight(g);

                // Skip the column headers if required.
                if ( m_grid.ColumnHeadersVisible )
                {
                    col = m_nStartCol;
                    cellBound.Y = ptText.Y;

                    while ((col < GridColCount) && ((ptText.X+GetCellWidth(col, nMax)) <= nColRight))
                    {
                        cellBound.X = ptText.X;
                        cellBound.Width = GetCellWidth(col, nMax);

                        ptText.X += cellBound.Width;
                        col++;
                    }

                    ptText.Y += GetColHeaderHeight(g);
                }

                for (row = m_nStartRow; (row < GridRowCount) && ((ptText.Y + GetCellHeight(row)) <= nRowBottom); row++)
                {
                    col = m_nStartCol;
                    ptText.X	= bounds.Left;
                    cellBound.Y = ptText.Y;
                    cellBound.Height = GetCellHeight(row);
                    
                    while ((col < GridColCount) && ((ptText.X+GetCellWidth(col, nMax)) <= nColRight))
                    {
                        cellBound.X = ptText.X;
                        cellBound.Width = GetCellWidth(col, nMax);
                        
                        ptText.X += cellBound.Width;
                        col++;
                    }

                    ptText.Y += GetCellHeight(row);
                }

                // Save place
                m_nStartCol = col;
                if( col >= GridColCount )
                {
                    m_nStartCol = 0;
                    m_nStartRow = row;
                }
            
                m_nPage++;
            }
        }

        /// <summary>
        /// Returns the number of column slices times the number of row bands. With a printable
        /// width of 700 and columns 300, 300 and 300, the first two fit (600) and the third starts
        /// a new slice, giving 2. Later row bands do not reserve the caption, which matches
        /// PrintPage, where the caption is only reserved while m_nStartRow is 0.
        /// </summary>
        protected virtual int CalcPageCount(Graphics g, RectangleF bounds)
        {
            int    nHBlocks = 1,
                   nVBlocks = 1;
            float  nPos = bounds.Left;
            float  nSize = 0;

            for (int col = 0; col < GridColCount; col++)
            {
                nSize = GetCellWidth(col, (int)bounds.Width);
                if ((nPos + nSize) <= bounds.Right)
                    nPos += nSize;
                else
                {
                    nHBlocks++;
                    nPos = bounds.Left+nSize;                    
                }
            }

            nPos = bounds.Top;
            if(m_grid.CaptionVisible)
                nPos += GetCaptionHeight(g);
            if( m_grid.ColumnHeadersVisible )
                nPos += GetColHeaderHeight(g);

            for (int row = 0; row < GridRowCount; row++)
            {
                nSize = GetCellHeight(row);
                if ((nPos + nSize) <= bounds.Bottom)
                    nPos += nSize;
                else
                {
                    nVBlocks++;
                    nPos = bounds.Top+nSize;                    
                    if( m_grid.ColumnHeadersVisible )
                        nPos += GetColHeaderHeight(g);
                }
            }

            return (nHBlocks * nVBlocks);
        }

        /// <summary>
        /// The caption height is one line of CaptionFont, plus the two grid-line insets when grid
        /// lines are drawn.
        /// </summary>
        protected virtual float GetCaptionHeight(Graphics g)
        {
            if( m_grid.GridLineStyle != DataGridLineStyle.None )
                return g.MeasureString(m_grid.CaptionText,
                                       m_grid.CaptionFont,
                                       0,
                                       m_sf).Height + 2 * m_GridLinePen.Width;
            else
                return g.MeasureString(m_grid.CaptionText,
                                       m_grid.CaptionFont,
                                       0,
                                       m_sf).Height;
        }

        /// <summary>
        /// All captions are joined and measured with no width limit under NoWrap, so the result is
        /// one line of HeaderFont. Twice the pen width is added when grid lines are drawn, matching
        /// the inset in PrintColHeaderCell.
        /// </summary>
        protected virtual float GetColHeaderHeight(Graphics g)
        {
            String sCaptions = "";
            for (int col = 0; col < GridTable.Columns.Count; col++)
                sCaptions += GridTable.Columns[col].Caption;

            if( m_grid.GridLineStyle != DataGridLineStyle.None )
                return g.MeasureString(sCaptions,
                                       m_grid.HeaderFont,
                                       0,
                                       m_sf).Height + 2 * m_GridLinePen.Width;
            else
                return g.MeasureString(sCaptions,
                                       m_grid.HeaderFont,
                                       0,
                                       m_sf).Height;
        }

		/// <summary>
		/// Row heights come from column 0 of the on-screen grid, so the printout uses the displayed
		/// row heights.
		/// </summary>
		protected virtual float GetCellHeight(int nRow)
        {
			return m_grid.GetCellBounds(nRow, 0).Height;
        }

        /// <summary>
        /// Widths come from row 0 of the on-screen grid, so each column prints at its displayed
        /// width. The width is clamped to the printable width so that one column always fits from
        /// the left margin, and every page therefore moves forward by at least one column.
        /// </summary>
        protected virtual float GetCellWidth(int Column, int nMax)
        {
            return Math.Min(m_grid.GetCellBounds(0, Column).Width, nMax);
        }

		#endregion
        
        #region Event Handlers

        private void prtDoc_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            BeginPrint(e);
        }
		private void prtDoc_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
		{
			EndPrint(e);
		}
        
        private void prtDoc_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            PrintPage(e);
        }
        
        /// <summary>
        /// Forwards the document's QueryPageSettings event, with this component as the sender.
        /// </summary>
        private void prtDoc_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            if(QueryPageSettingsHandler != null)
                QueryPageSettingsHandler(this, e);
        }
        #endregion
        
        #region Public methods

        /// <summary>
        /// Displays the Print dialog and prints the DataGrid.
        /// </summary>
        /// <param name="parent">The Form that should be the owner of the dialog and the parent of the dialog.</param>
        public void Print(Form parent)
        {
            // Display the Print dialog, get the user's choices, and execute the print job.
            if(m_grid != null && prtDlg.ShowDialog(parent) == DialogResult.OK)
                prtDoc.Print();
        }
        
        /// <summary>
        /// Displays the Print Preview dialog.
        /// </summary>
        /// <param name="parent">The Form that should be the owner of the dialog and the parent of the dialog.</param>
        public void Preview(Form parent)
        {
            // Display the preview dialog.
            if(m_grid != null) prtPreview.ShowDialog(parent);
        }
        
        /// <summary>
        /// Display the Page Setup dialog.
        /// </summary>
        /// <param name="parent">The Form that should be the owner of the dialog and the parent of the dialog.</param>
        public void Setup(Form parent)
        {
            // Display the Page Setup dialog.
            if(m_grid != null)
            {
                // Cancelling the dialog restores the margins that were in effect before it opened.
                Margins Orig = prtDoc.DefaultPageSettings.Margins;

                // Reset the Margins to user friendly values.
                if(System.Globalization.RegionInfo.CurrentRegion.IsMetric) prtDoc.DefaultPageSettings.Margins = PrinterUnitConvert.Convert(prtDoc.DefaultPageSettings.Margins, PrinterUnit.ThousandthsOfAnInch, PrinterUnit.HundredthsOfAMillimeter);

                if(prtSetup.ShowDialog(parent) != DialogResult.OK) prtDoc.DefaultPageSettings.Margins = Orig;
            }
        }

        /// <summary>
        /// Gets the value of the footer string.
        /// Valid values are {$PG} {$PS} {$PD} {$PT} {$PDL} {$PTL} {$DT} that respectivly
        /// get replaced with the current page index, the total pages to be printed,
        /// the short date the print job was executed, the short time the print job was
        /// executed, the long date the print job was executed, the long time the print
        /// job was executed, and the date time the print job was executed.
        /// </summary>
        /// <param name="nRow">The zero based index of the row of the footer whose string is being queried. Must be between 0 and 2 inclusive.</param>
        /// <param name="nCol">The zero based index of the column of the footer whose string is being queried. Must be between 0 and 2 inclusive.</param>
        public string GetFooterString(int nRow, int nCol)
        {
            return m_footerStrings[nRow, nCol];
        }

        /// <summary>
        /// Sets the value of the footer string.
        /// Valid values are {$PG} {$PS} {$PD} {$PT} {$PDL} {$PTL} {$DT} that respectivly
        /// get replaced with the current page index, the total pages to be printed,
        /// the short date the print job was executed, the short time the print job was
        /// executed, the long date the print job was executed, the long time the print
        /// job was executed, and the date time the print job was executed.
        /// </summary>
        /// <param name="nRow">The zero based index of the row of the footer whose string is being set. Must be between 0 and 2 inclusive.</param>
        /// <param name="nCol">The zero based index of the column of the footer whose string is being set. Must be between 0 and 2 inclusive.</param>
        /// <param name="strval">The new value for the footer string.</param>
        public void SetFooterString(int nRow, int nCol, string strval)
        {
            m_footerStrings[nRow, nCol] = strval;
        }

        /// <summary>
        /// Gets the value of the header string.
        /// Valid values are {$PG} {$PS} {$PD} {$PT} {$PDL} {$PTL} {$DT} that respectivly
        /// get replaced with the current page index, the total pages to be printed,
        /// the short date the print job was executed, the short time the print job was
        /// executed, the long date the print job was executed, the long time the print
        /// job was executed, and the date time the print job was executed.
        /// </summary>
        /// <param name="nRow">The zero based index of the row of the header whose string is being queried. Must be between 0 and 2 inclusive.</param>
        /// <param name="nCol">The zero based index of the column of the header whose string is being queried. Must be between 0 and 2 inclusive.</param>
        public string GetHeaderString(int nRow, int nCol)
        {
            return m_headerStrings[nRow, nCol];
        }

        /// <summary>
        /// Sets the value of the header string.
        /// Valid values are {$PG} {$PS} {$PD} {$PT} {$PDL} {$PTL} {$DT} that respectivly
        /// get replaced with the current page index, the total pages to be printed,
        /// the short date the print job was executed, the short time the print job was
        /// executed, the long date the print job was executed, the long time the print
        /// job was executed, and the date time the print job was executed.
        /// </summary>
        /// <param name="nRow">The zero based index of the row of the header whose string is being set. Must be between 0 and 2 inclusive.</param>
        /// <param name="nCol">The zero based index of the column of the header whose string is being set. Must be between 0 and 2 inclusive.</param>
        /// <param name="strval">The new value for the header string.</param>
        public void SetHeaderString(int nRow, int nCol, string strval)
        {
            m_headerStrings[nRow, nCol] = strval;
        }
        #endregion

        #region Public instance properties
        /// <summary>
        /// Gets or sets the DataGrid that will be printed.
        /// </summary>
        public DataGrid   DataGrid
        {
            get { return m_grid; }
            set { m_grid = value; }
        }

        /// <summary>
        /// Gets the one based index of the page that is currently being printed (or is in the process of being printed).
        /// </summary>
        public int CurrentPage
        {
            get { return m_nPage; }
        }

        /// <summary>
        /// Gets the count of the pages in the document currently being printed (or that was just printed).
        /// </summary>
        public int Pages
        {
            get { return m_nPages; }
        }

        /// <summary>
        /// Gets whether or not a footer has been defined.
        /// </summary>
        public bool IsFooter
        {
            get { return m_ftrMode != HeaderFooterMode.None; }
        }

        /// <summary>
        /// Gets whether or not a header has been defined.
        /// </summary>
        public bool IsHeader
        {
            get { return m_hdrMode != HeaderFooterMode.None; }
        }

        public HeaderFooterMode FooterMode
        {
            get { return m_ftrMode; }
            set { m_ftrMode = value; }
        }

        public HeaderFooterMode HeaderMode
        {
            get { return m_hdrMode; }
            set { m_hdrMode = value; }
        }

        /// <summary>
        /// Gets or sets which font to use for printing the footer.
        /// </summary>
        public Font FooterFont
        {
            get { return m_fntFooter; }
            set { m_fntFooter = value; }
        }

        /// <summary>
        /// Gets or sets which Color to use for printing the footer.
        /// </summary>
        public Color FooterColor
        {
            get { return m_colFooter; }
            set { m_colFooter = value; }
        }

        /// <summary>
        /// Gets or sets which font to use for printing the header.
        /// </summary>
        public Font HeaderFont
        {
            get { return m_fntHeader; }
            set { m_fntHeader = value; }
        }

        /// <summary>
        /// Gets or sets which Color to use for printing the header.
        /// </summary>
        public Color HeaderColor
        {
            get { return m_colHeader; }
            set { m_colHeader = value; }
        }

        /// <summary>
        /// Gets or sets what to print when the cell value is DBNULL.  If NullText is null (i.e. unset) the cell will be blank.
        /// </summary>
        public string NullText
        {
            get { return m_NullText; }
            set { m_NullText = value; }
        }
        #endregion

        #region Event registries

		public event GridPrinterLib.PrintStatusHandler BeforePrintPage 
		{
			add { BeforePrintPageHandler += value; }
			remove { BeforePrintPageHandler -= value; }
		}
        
		public event GridPrinterLib.PrintStatusHandler AfterPrintPage 
		{
			add { AfterPrintPageHandler += value; }
			remove { AfterPrintPageHandler -= value; }
		}
				
		public event GridPrinterLib.PrintStatusHandler BeforePrintCaption 
		{
			add { BeforePrintCaptionHandler += value; }
			remove { BeforePrintCaptionHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler AfterPrintCaption 
		{
			add { AfterPrintCaptionHandler += value; }
			remove { AfterPrintCaptionHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler BeforePrintHeader 
		{
			add { BeforePrintHeaderHandler += value; }
			remove { BeforePrintHeaderHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler AfterPrintHeader 
		{
			add { AfterPrintHeaderHandler += value; }
			remove { AfterPrintHeaderHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler BeforePrintFooter 
		{
			add { BeforePrintFooterHandler += value; }
			remove { BeforePrintFooterHandler -= value; }
		}
        
		public event GridPrinterLib.PrintStatusHandler AfterPrintFooter 
		{
			add { AfterPrintFooterHandler += value; }
			remove { AfterPrintFooterHandler -= value; }
		}
        
		public event GridPrinterLib.PrintStatusHandler BeforePrintCell 
		{
			add { BeforePrintCellHandler += value; }
			remove { BeforePrintCellHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler AfterPrintCell 
		{
			add { AfterPrintCellHandler += value; }
			remove { AfterPrintCellHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler BeforePrintHeaderCell 
		{
			add { BeforePrintHeaderCellHandler += value; }
			remove { BeforePrintHeaderCellHandler -= value; }
		}

		public event GridPrinterLib.PrintStatusHandler AfterPrintHeaderCell 
		{
			add { AfterPrintHeaderCellHandler += value; }
			remove { AfterPrintHeaderCellHandler -= value; }
		}

		public event System.Drawing.Printing.QueryPageSettingsEventHandler QueryPageSettings 
		{
			add { QueryPageSettingsHandler += value; }
			remove { QueryPageSettingsHandler -= value; }
		}

        #endregion
	}
}
