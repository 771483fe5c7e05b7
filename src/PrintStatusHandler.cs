using System;
using System.Windows.Forms;

namespace GridPrinterLib
{
    /// <summary>
    /// Delegate definition for the DataGridPrinter.PrintStatus event. Attach
    /// method with this signature to get notified of PrintStatus events.
    /// </summary>
    /// <param name="sender">The object that raised this event.</param>
    /// <param name="data">The event arguments for this event.</param>
    public delegate void PrintStatusHandler(object sender, PrintStatusEventArgs data);

}
