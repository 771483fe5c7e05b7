using System.Drawing.Printing;
using System.Drawing;

namespace GridPrinterLib
{
    /// <summary>
    /// Gives information of what the printer is printing at the moment. Use the
    /// DataGridPrinter.PrintStatus event instead with the respective handler to
    /// get these calls.
    /// </summary>
    public class PrintStatusEventArgs
    {
        bool m_bCancel;
        PrintPageEventArgs m_ppeA;
        Point m_Cell;
        RectangleF m_rCell;

        /// <summary>
        /// Resets the data
        /// </summary>
        public void Clear()
        {
            m_ppeA = null;
            // -1 in both coordinates marks that no cell is set. Cancel is not reset here, so a
            // cancel request survives Clear.
            m_Cell.X = -1;
            m_Cell.Y = -1;
            // An empty rectangle at the origin means no bounds are set.
            m_rCell.X = 0;
            m_rCell.Y = 0;
            m_rCell.Height = 0;
            m_rCell.Width = 0;
        }

        /// <summary>
        /// Setting this to true stops printing.
        /// </summary>
        public bool Cancel
        {
            get { return m_bCancel; }
            set { m_bCancel = value; }
        }

        /// <summary>
        /// A reference to the PrintPageEventArgs the printer is currently handling.
        /// </summary>
        public PrintPageEventArgs PrintData
        {
            get { return m_ppeA; }
            set { m_ppeA = value; }
        }

        /// <summary>
        /// The cell within the grid that is currently printed.
        /// </summary>
        public Point Cell
        {
            get { return m_Cell; }
            set { m_Cell = value; }
        }

        /// <summary>
        /// The bounds of the cell in mm from the top left corner of the paper we work on.
        /// </summary>
        public RectangleF CellBound
        {
            get { return m_rCell; }
            set { m_rCell = value; }
        }
    }
}
