namespace IntelligentPlanning
{
    public class ConfigurationStatus
    {
        public enum LotteryGroup
        {
            GPSSC,
            GP11X5,
            GPPK10,
            GP3D
        }

        /// <summary>
        /// 彩种; the number of each is the lottery id sent to the platform (PTBase.GetBetsLotteryID).
        /// </summary>
        public enum LotteryType
        {
            CQSSC,
            GD11X5,
            PK10,
            XYFT,
            FC3D,
            VRSC,
            BNBTCUPDOWN
        }

        public enum AppType
        {
            Normal,
            OpenData
        }
    }
}
