/*
 * Nested classes shaped as one response: FbaoOpenCode holds data, data holds LotteryGame, and
 * LotteryGame holds the current cycle plus a history list. Cycle ids, cycle values and open times
 * are plain strings, and each draw result is a list of strings.
 */
using System.Collections.Generic;

namespace Models
{
    public class FbaoOpenCode
    {
        public FbaoOpenCodeData data { get; set; }
    }

    public class FbaoOpenCodeData
    {
        public LotteryGame LotteryGame { get; set; }
    }

    public class LotteryGame
    {
        public lottery_cycle_now lottery_cycle_now { get; set; }
        public List<lottery_result_history> lottery_result_history { get; set; }
    }

    public class lottery_cycle_now
    {
        public string now_cycle_value { get; set; }

        public string now_cycle_id { get; set; }
        public List<string> last_cycle_game_result { get; set; }
        public string last_cycle_value { get; set; }
    }

    public class lottery_result_history
    {
        public string cycle_value { get; set; }
        public List<string> game_result { get; set; }
        public string open_time { get; set; }
    }
}
