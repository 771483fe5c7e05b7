/*
 * Extends the standard print preview dialog so that its Close command appears as a button in a
 * strip along the bottom instead of on the toolbar. After designer setup, the constructor looks
 * through the top-level toolbars for a button captioned "Close" or "Schließen". If none is found,
 * it creates one wired to OnCloseClicked. It then moves the button into a bottom-docked panel and
 * drops the toolbar divider next to it. Any exception during this is shown in a message box rather
 * than thrown, so construction still completes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Printing;

namespace GridPrinterLib
{
    /// <summary>
    /// Summary description for PrintPreviewDialogEx.
    /// </summary>
    public class PrintPreviewDialogEx : System.Windows.Forms.PrintPreviewDialog
    {
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "OutputDebugString", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern void OutputDebugString(string lpOutputString);

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Construction & Destruction
        public  PrintPreviewDialogEx()
        {
            try 
            {  
                // 
                // Required for Windows Form Designer support
                //
                InitializeComponent(); 

                #region Find the close button
                Button b = null;
                ToolBar bt = null;
                // The outer loop stops as soon as b is set, because the inner break only leaves
                // the inner loop.
                for (int i = 0; i < Controls.Count && b == null; ++ i)
                {
                    if (Controls[i] != null && Controls[i].GetType() == typeof(ToolBar))
                    {
                        for (int j=0; j < Controls[i].Controls.Count; ++j)
                        {
                            if (Controls[i].Controls[j].GetType() == typeof(Button))
                            {
                                // Only these two captions match, so in any other UI language the
                                // search fails and the fallback button below is created instead.
                                if (Controls[i].Controls[j].Text == "Close" || Controls[i].Controls[j].Text=="Schließen")	// dirty but works...
                                               
                                { 
                                    bt = Controls[i] as ToolBar;
                                    b = Controls[i].Controls[j] as Button; 
                                    break;
                                }
                            }
                        }
                    }
                }
                // A created button is not on a toolbar, so bt stays null and the toolbar edits
                // further down are skipped.
                if (b== null) // close button was removed for our support... let's make up one
                {
                    b = new Button();
                    b.Name = "Close";
                    // Setting DialogResult also lets the button end a modal session, and
                    // OnCloseClicked covers closing when the dialog is shown modelessly.
                    b.DialogResult = DialogResult.OK;
                    b.Text = "Close";
                    b.Click += new EventHandler(OnCloseClicked);
                    Controls.Add(b);
                }
                #endregion

                #region Style close button
                if (b != null)
                {
                    b.Location = new Point(0, 0);
                    b.FlatStyle = FlatStyle.System;
                    // The button no longer takes toolbar width, so the minimum width shrinks by
                    // its width.
                    this.MinimumSize = new Size(this.MinimumSize.Width - b.Width, this.MinimumSize.Height);

                    Panel p = new Panel();
                    // The button is fixed at 80 by 24 inside a 40-high panel, which leaves
                    // vertical margin around it.
                    b.Size = new Size(80, 24);
                    p.Size = b.Size;
                    p.Controls.Add(b);
                    b.Anchor = AnchorStyles.None;	// to force panel to honor its size
                    p.Height = 40;
                    p.Dock = DockStyle.Bottom;
                    Controls.Add(p);
                    p.BringToFront();	// the preview control is not docked and would cover the panel

                    // Remove the toolbar divider seperating the default tools from the close button
                    if (bt != null)
                    {
                        // This index is fixed, so it assumes the toolbar's button order does not
                        // change.
                        bt.Buttons.RemoveAt(8);
                        bt.Divider = false;
                    }
                }
                #endregion

            }
            catch (Exception exc) 
            { 
                // Errors are reported instead of rethrown, so a failed lookup or restyle leaves a
                // usable, partly customized dialog.
                MessageBox.Show(exc.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); 
            }

        }
        #endregion

        #region Standard code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PrintPreviewDialogEx));

            this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();

            this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("GridPrinterLib.DataGridPrinter.ico")));
            this.printPreviewDialog1.Location = new System.Drawing.Point(102, 17);
            this.printPreviewDialog1.MinimumSize = new System.Drawing.Size(375, 250);
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.TransparencyKey = System.Drawing.Color.Empty;
            this.printPreviewDialog1.Visible = false;

            this.ClientSize = new System.Drawing.Size(760, 584);
            this.Name = "PrintPreviewDialogEx";
            this.Text = "Preview";
            this.UseAntiAlias = true;

        }
        #endregion
        #endregion

        /// <summary>
        /// This is only attached to the fallback button, and it closes the form the same way for
        /// modal and modeless display.
        /// </summary>
        private void OnCloseClicked(object sender, EventArgs e)
        {
            Close();
        }

    }
}
