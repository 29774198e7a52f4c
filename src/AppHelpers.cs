/*
 * Stateless helpers for lottery names and codes, issue numbers, draw-code shapes, line files and
 * open-code reply decoding. NextExpect is the one mutable field: a fetch sets it, as the tests
 * assert, and FormMain reads it into its status line.
 */
using IntelligentPlanning;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Utility;
using static IntelligentPlanning.ConfigurationStatus;

public static class AppHelpers
{
    /// <summary>
    /// GetLotteryName indexes this map directly, so a LotteryType added without an entry here
    /// throws KeyNotFoundException. PTBase.CheckLotteryIsVR tests these names for a leading "VR",
    /// which makes VRSC the only VR lottery.
    /// </summary>
    private static readonly Dictionary<LotteryType, string> LotteryNames = new Dictionary<LotteryType, string>
    {
        { LotteryType.CQSSC, "重庆时时彩" },
        { LotteryType.GD11X5, "广东11选5" },
        { LotteryType.PK10, "北京PK10" },
        { LotteryType.XYFT, "幸运飞艇" },
        { LotteryType.FC3D, "福彩3D" },
        { LotteryType.VRSC, "VR赛车" },
        { LotteryType.BNBTCUPDOWN, "BNB涨跌" }
    };

    /// <summary>
    /// 下一期期号
    /// </summary>
    public static string NextExpect = "";

    /// <summary>
    /// The data directory beside the program, with its trailing separator.
    /// </summary>
    public static string GetDataDirectory()
    {
        // Nothing here creates the directory, so file writes under it fail while it is missing;
        // the tests create it before each run.
        return AppDomain.CurrentDomain.BaseDirectory + "Data" + Path.DirectorySeparatorChar;
    }

    public static string GetLotteryName(LotteryType pType)
    {
        return LotteryNames[pType];
    }

    public static string GetLotteryCode(LotteryType pType)
    {
        // Gives the enum member's name, for example "CQSSC". File names are built from it
        // (CQSSC.txt and CQSSC.store in the tests), so renaming a member moves its files.
        return pType.ToString();
    }

    public static List<string> ReadLines(string pPath)
    {
        // Blank lines are dropped, so a file containing empty lines reads back shorter than it was
        // written. A missing file throws FileNotFoundException.
        return File.ReadAllLines(pPath).Where(t => t != "").ToList();
    }

    public static void WriteLines(string pPath, List<string> pLines)
    {
        File.WriteAllLines(pPath, pLines);
    }

    public static List<string> CopyLines(List<string> pList)
    {
        return new List<string>(pList);
    }

    /// <summary>
    /// The text between pStart and the next pEnd, searching from pFrom; "" when either is missing.
    /// </summary>
    public static string GetTextBetween(string pText, string pStart, string pEnd, int pFrom)
    {
        // Both searches are ordinal. For "a[x]b[y]" with "[" and "]", pFrom 0 gives "x", while
        // pFrom 2 starts past the first "[" and gives "y".
        int start = pText.IndexOf(pStart, pFrom, StringComparison.Ordinal);
        if (start < 0)
        {
            return "";
        }
        start += pStart.Length;
        int end = pText.IndexOf(pEnd, start, StringComparison.Ordinal);
        return end < 0 ? "" : pText.Substring(start, end - start);
    }

    public static Dictionary<string, string> ToLineDictionary(List<string> pList)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (string item in pList)
        {
            // Duplicate lines collapse into one key, and every value is the same placeholder.
            dictionary[item] = "";
        }
        return dictionary;
    }

    public static List<string> GetKeys(Dictionary<string, string> pDictionary)
    {
        return pDictionary.Keys.ToList();
    }

    /// <summary>
    /// The issue after pExpect: its trailing number plus one, width kept ("059" → "060").
    /// </summary>
    public static string GetNextExpect(string pExpect, string pCode)
    {
        // Only the trailing run of digits changes. "A-059" gives "A-060", and "999" gives "1000"
        // because PadLeft never shortens. A value with no trailing digits is returned unchanged,
        // and a run too large for Int64 throws OverflowException.
        Match match = Regex.Match(pExpect, @"\d+$");
        if (!match.Success)
        {
            return pExpect;
        }
        string next = (Convert.ToInt64(match.Value) + 1).ToString().PadLeft(match.Length, '0');
        return pExpect.Substring(0, match.Index) + next;
    }

    /// <summary>
    /// The app's form of a platform issue number.
    /// </summary>
    public static string FormatExpect(string pExpect, LotteryType pType)
    {
        // Dashes are removed, so "A-120" becomes "A120", the form the tests expect in stored
        // records.
        return pExpect.Replace("-", "");
    }

    public static string TrimCode(string pCode)
    {
        return pCode.Trim();
    }

    /// <summary>
    /// Drops the separators.
    /// </summary>
    public static string RemoveSeparators(string pCode, LotteryType pType)
    {
        return pCode.Replace(",", "").Replace(" ", "");
    }

    /// <summary>
    /// 11选5: "0102030405" → "01,02,03,04,05".
    /// </summary>
    public static string Format11X5Code(string pCode)
    {
        List<string> list = new List<string>();
        // Reads the code in two-character steps, so an odd last character is dropped: "01020"
        // gives "01,02".
        for (int i = 0; i + 2 <= pCode.Length; i += 2)
        {
            list.Add(pCode.Substring(i, 2));
        }
        return string.Join(",", list);
    }

    /// <summary>
    /// PK10: ten two-digit numbers with no separator.
    /// </summary>
    public static string FormatPK10Code(string pCode)
    {
        return pCode.Replace(",", "");
    }

    public static bool IsAllDigits(string pCode)
    {
        // Accepts only ASCII 0-9. An empty string gives true, because All holds on no elements.
        return pCode.All(t => t >= '0' && t <= '9');
    }

    public static LotteryGroup GetLotteryGroup(string pName, string pCode)
    {
        // The checks run in order and the first match wins. With the names in LotteryNames, 幸运飞艇
        // and VR赛车 fall into GPPK10, and BNB涨跌, matching none, falls to GPSSC.
        if (pName.Contains("11选5"))
        {
            return LotteryGroup.GP11X5;
        }
        if (pName.Contains("PK10") || pName.Contains("飞艇") || pName.Contains("赛车"))
        {
            return LotteryGroup.GPPK10;
        }
        if (pName.Contains("3D"))
        {
            return LotteryGroup.GP3D;
        }
        return LotteryGroup.GPSSC;
    }

    /// <summary>
    /// The open-code service encodes every body with Utility.ZipHelper.
    /// </summary>
    public static string DecodeOpenData(string pText, string pKey)
    {
        // ZipHelper.Decoder throws ArgumentException on a body such as "ABC", as PartsTests
        // checks, so a malformed body raises an exception here instead of returning text.
        return ZipHelper.Decoder(pText);
    }

    public static string GetFormCaption(string pCaption)
    {
        return string.Format("{0} - {1} {2}", pCaption, AppInfo.AppName, AppInfo.AppVer);
    }
}
