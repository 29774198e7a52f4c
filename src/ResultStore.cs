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
        return AppHelpers.GetDataDirectory() + pCode + ".store";
    }

    /// <summary>
    /// Line count, -1 when there is no store yet.
    /// </summary>
    public static int GetCount(string pCode)
    {
        return File.Exists(GetPath(pCode)) ? AppHelpers.ReadLines(GetPath(pCode)).Count : -1;
    }

    public static void Append(List<string> pLines, string pCode)
    {
        File.AppendAllLines(GetPath(pCode), pLines);
    }

    /// <summary>
    /// The newest pCount lines, newest first.
    /// </summary>
    public static List<string> GetLatest(string pCode, int pCount)
    {
        List<string> lines = AppHelpers.ReadLines(GetPath(pCode));
        lines.Reverse();
        return lines.Take(pCount).ToList();
    }

    public static void Clear(string pCode)
    {
        File.WriteAllText(GetPath(pCode), "");
    }
}
