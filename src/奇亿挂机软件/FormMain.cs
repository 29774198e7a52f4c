/*
 * The main window: the draw history newest first, under one line with the lottery's name, the
 * count it is handed, the next issue and the warning. A timer shows the warning every
 * AppInfo.OpenCodeInterval, so that it is seen while no refresh succeeds.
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

        /// <summary>
        /// The status line's part before the warning, as the last list shown left it.
        /// </summary>
        private string listLine = "";

        public Label LabelStatus = new Label { Dock = DockStyle.Top, Height = 24 };

        public ListBox ListHistory = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public FormMain(ProgressGate progressGate)
        {
            this.progressGate = progressGate;
            Text = AppInfo.AppName + " " + AppInfo.AppVer;
            ClientSize = new System.Drawing.Size(420, 360);
            Controls.Add(ListHistory);
            Controls.Add(LabelStatus);
            AppConfig.refreshList = RefreshList;
            Timer warnTimer = new Timer { Interval = AppInfo.OpenCodeInterval, Enabled = true };
            warnTimer.Tick += delegate { LabelStatus.Text = listLine + AppStatus.WarnMessage; };
            Disposed += delegate { warnTimer.Dispose(); };
        }

        private void RefreshList(List<string> pList, LotteryType pType, int pCount)
        {
            ListHistory.Items.Clear();
            ListHistory.Items.AddRange(pList.ToArray());
            listLine = string.Format("{0}  {1}  下期 {2}  ", AppHelpers.GetLotteryName(pType), pCount, AppHelpers.NextExpect);
            LabelStatus.Text = listLine + AppStatus.WarnMessage;
            progressGate.listShown = true;
        }
    }
}
