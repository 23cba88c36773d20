/*
 * A plain window that shows the picture set up by its designer code.
 */
using System.Windows.Forms;

namespace EvviRex.scenProc.BatchRunner
{
    public partial class CoffeeForm : Form
    {
        public CoffeeForm()
        {
            InitializeComponent();
        }
    }
}
