/*
 * Builds a list of decimal number strings covering a range whose two ends are both included.
 */
using System.Collections.Generic;

namespace Utility
{
    public class ListHelper
    {
        /// <summary>
        /// 生成序列数字List
        /// </summary>
        /// <param name="start">起始数</param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static List<string> GenSequenceList(int start, int end)
        {
            List<string> result = new List<string>();
            // Both ends are included, so (1, 3) gives "1", "2", "3"; when start is greater than
            // end the loop never runs and the list is empty.
            for (int i = start; i <= end; i++)
            {
                result.Add(i.ToString());
            }
            return result;
        }
    }
}
