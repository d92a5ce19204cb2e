using System.Drawing;
using System.Windows.Forms;

namespace UpdaterClient
{
    public class LanguageMenuItem : ToolStripMenuItem
    {
        public LanguageMenuItem(string text, Image image)
            : base(text, image)
        {
        }

        public bool IsCurrent { get; set; }
    }
}
