using System.Drawing.Printing;

namespace GridPrinterLib
{
    /// <summary>
    /// Determines if and where the cell headings of the given grid should be printed.
    /// </summary>
    public enum HeaderFooterMode
    {
        /// <summary>
        /// No.
        /// </summary>
        None,
        /// <summary>
        /// Only on the first page.
        /// </summary>
        OnlyOnFirstPage,
        /// <summary>
        /// Not on the first page.
        /// </summary>
        NotOnFirstPage,
        /// <summary>
        /// On every page.
        /// </summary>
        Always
    };  // If you change this, make sure to change all methods of DataGridPrinter where a switch statement is used to select on the given value.
}
