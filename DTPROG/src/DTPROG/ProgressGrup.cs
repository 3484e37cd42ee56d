using System.Windows.Forms;
using GALVEVO;

namespace DTPROG
{
    /// <summary>
    /// The controls of one task's row and the task's last known data.
    /// </summary>
    public class ProgressGrup
    {
        public Panel panel;
        public Label name;
        public ProgressBar bar;
        public Button action;
        public Button resume;
        public Label status;
        public OperationData data;
    }
}
