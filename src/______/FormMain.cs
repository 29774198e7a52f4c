/*
 * The main window: the draw history newest first, under one line with the lottery's name, the
 * count it is handed, the next issue and the warning.
 */
using IntelligentPlanning;
using System.Collections.Generic;
using System.Windows.Forms;
using static IntelligentPlanning.ConfigurationStatus;

namespace 奇亿挂机软件
{
    public class FormMain : Form
    {
        private ProgressGate progressGate;

        public Label LabelStatus = new Label { Dock = DockStyle.Top, Height = 24 };

        public ListBox ListHistory = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public FormMain(ProgressGate progressGate)
        {
            this.progressGate = progressGate;
            Text = AppInfo.AppName + " " + AppInfo.AppVer;
            ClientSize = new System.Drawing.Size(420, 360);
            Controls.Add(ListHistory);
            Controls.Add(LabelStatus);
            AppConfig.refreshListDelegate_0 = RefreshList;
        }

        private void RefreshList(List<string> pList, LotteryType pType, int pCount)
        {
            ListHistory.Items.Clear();
            ListHistory.Items.AddRange(pList.ToArray());
            LabelStatus.Text = string.Format("{0}  {1}  下期 {2}  {3}", AppHelpers.smethod_299(pType), pCount, AppHelpers.NextExpect, AppStatus.WarnMessage);
            progressGate.bool_0 = true;
        }
    }
}
