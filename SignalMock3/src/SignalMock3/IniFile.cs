/*
 * Reads and writes single values in an ini-style text file by loading every line into a list,
 * finding the section header and then the key line, and rewriting the whole file after each write.
 * Only the path is kept between calls, so every call reads the file again. Section and key names
 * match without regard to case or surrounding spaces.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ini
{
    /// <summary>
    /// [section]とkey=valueの行からなるiniファイルの読み書き。
    /// </summary>
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// セクションの行の位置。無ければ-1。
        /// </summary>
        private int findSection(List<string> lstLines, string Section)
        {
            // The first matching header wins, so a repeated section is only ever searched in its
            // first copy.
            return lstLines.FindIndex(s => string.Equals(s.Trim(), "[" + Section + "]", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// セクション内のキーの行の位置。無ければ-1。
        /// </summary>
        private int findKey(List<string> lstLines, int nSection, string Key)
        {
            // The scan stops at the next line that starts with '[', so a key matches only inside
            // its own section; lines with no '=', or with '=' first, are skipped.
            for (int nTemp = nSection + 1; nTemp < lstLines.Count && !lstLines[nTemp].Trim().StartsWith("["); nTemp++)
            {
                int nPos = lstLines[nTemp].IndexOf('=');
                if (nPos > 0 && string.Equals(lstLines[nTemp].Substring(0, nPos).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                {
                    return nTemp;
                }
            }
            return -1;
        }

        private List<string> readLines()
        {
            // A missing file counts as empty, so the first write creates it.
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lstLines = readLines();
            int nSection = findSection(lstLines, Section);
            if (nSection == -1)
            {
                lstLines.Add("[" + Section + "]");
                nSection = lstLines.Count - 1;
            }
            int nKey = findKey(lstLines, nSection, Key);
            if (nKey == -1)
            {
                // セクションの最後のキーの次に追加する
                nKey = nSection + 1;
                while (nKey < lstLines.Count && !lstLines[nKey].Trim().StartsWith("[") && lstLines[nKey].Trim() != "")
                {
                    nKey++;
                }
                lstLines.Insert(nKey, Key + "=" + Value);
            }
            else
            {
                // The old line is replaced whole, so any spacing or trailing text on it is lost.
                lstLines[nKey] = Key + "=" + Value;
            }
            File.WriteAllLines(path, lstLines);
        }

        /// <summary>
        /// キーが無ければ""。
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            List<string> lstLines = readLines();
            int nSection = findSection(lstLines, Section);
            int nKey = (nSection == -1) ? -1 : findKey(lstLines, nSection, Key);
            if (nKey == -1)
            {
                return "";
            }
            string strLine = lstLines[nKey];
            // The value is everything after the first '=', trimmed, so "k = a=b" gives "a=b".
            return strLine.Substring(strLine.IndexOf('=') + 1).Trim();
        }
    }
}
