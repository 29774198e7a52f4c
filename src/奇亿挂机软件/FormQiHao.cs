/*
 * Shows a Windows Forms dialog whose caption, on load, is replaced by what AppHelpers.GetFormCaption
 * returns for it.
 */
using System;
using System.Windows.Forms;

namespace 奇亿挂机软件
{
    public partial class FormQiHao : Form
    {
        public FormQiHao()
        {
            InitializeComponent();
        }

        private void FormQiHao_Load(object sender, EventArgs e)
        {
            this.Text = AppHelpers.GetFormCaption(Text);
        }
    }
}
