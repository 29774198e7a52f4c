using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// OpenData mode: the history of each lottery code in a file of its own under the data directory,
/// one line a draw, oldest first.
/// </summary>
public static class ResultStore
{
    private static string GetPath(string pCode)
    {
        return AppHelpers.smethod_59() + pCode + ".store";
    }

    /// <summary>
    /// Line count, -1 when there is no store yet.
    /// </summary>
    public static int smethod_10(string pCode)
    {
        return File.Exists(GetPath(pCode)) ? AppHelpers.smethod_41(GetPath(pCode)).Count : -1;
    }

    public static void smethod_7(List<string> pLines, string pCode)
    {
        File.AppendAllLines(GetPath(pCode), pLines);
    }

    /// <summary>
    /// The newest pCount lines, newest first.
    /// </summary>
    public static List<string> smethod_9(string pCode, int pCount)
    {
        List<string> lines = AppHelpers.smethod_41(GetPath(pCode));
        lines.Reverse();
        return lines.Take(pCount).ToList();
    }

    public static void smethod_11(string pCode)
    {
        File.WriteAllText(GetPath(pCode), "");
    }
}
