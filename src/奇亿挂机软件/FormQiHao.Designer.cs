namespace 奇亿挂机软件
{
    partial class FormQiHao
    {
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(300, 120);
            this.Name = "FormQiHao";
            this.Text = "期号";
            this.Load += new System.EventHandler(this.FormQiHao_Load);
            this.ResumeLayout(false);
        }
    }
}
