/*
 * Shows a log, one entry per line, in a multiline text box.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvviRex.scenProc.BatchRunner
{
    public partial class LogViewerForm : Form
    {
        /// <summary>
        /// Text is rebuilt on each append, so each entry copies all the text before it.
        /// </summary>
        public LogViewerForm(List<string> log)
        {
            InitializeComponent();
            txtLog.Text = string.Empty;
            txtLog.Multiline = true;
            foreach (string l in log)
            {
                txtLog.Text += l + System.Environment.NewLine;            
            }
        }
    }
}
