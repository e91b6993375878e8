/*
 * Turns numbers into localized text for cyclic calendar terms, hours, quarters and plain counts.
 * Each result is built only from GetText lookups of ID tables in ConstText, so the output follows
 * the current language table. GetChineseNumber assembles multi-digit numbers digit by digit, and
 * GetChineseQuarter reuses it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Custom;

public partial class LocalizationManager
{
    /// <summary>
    /// Reads the table in reverse: index 0 gives entry 9, and index 9 gives entry 0.
    /// </summary>
    public string GetChineseTiangan(int index)
    {
        return GetText(ConstText.TianGan[9-index]);
    }

    /// <summary>
    /// Year 1 maps to entry 0 of both cycles. Year 13 gives (12 % 10) = 2 and (12 % 12) = 0.
    /// </summary>
    public string GetChineseYear(int year)
    {
        string tiangan = GetText(ConstText.TianGan[(year-1) % 10]);
        string dizhi = GetText(ConstText.DiZhi[(year - 1) % 12]);
        return tiangan + dizhi;
    }

    /// <summary>
    /// Hour 24 returns a fixed literal. Otherwise, each two-hour block starting at an odd hour maps
    /// to one entry: 23 and 0 give 0, 1 and 2 give 1, and 22 gives 11.
    /// </summary>
    public string GetChineseHour(int hour)
    {
        if (hour == 24)
        {
            return "无";
        }
        return GetText(ConstText.DiZhi[((hour + 1) % 24) / 2]);
    }

    /// <summary>
    /// Numbers under 10 are a single lookup. For larger numbers, digits are read from the lowest
    /// up. Each nonzero digit at position index 0 or above first adds that position's unit text,
    /// then the digit text. A zero is added only when the lower digit's text was not the zero
    /// literal, so trailing zeros vanish and runs of zeros collapse to one. For 105, the list is
    /// N5, N0, D1, N1, and it is read back in reverse.
    /// </summary>
    public string GetChineseNumber(int number)
    {
        StringBuilder stringBuilder = Util.GetStringBuilder();
        string output;
        if (number < 10)
        {
            output = GetText(ConstText.ChineseNum[number]);
        }
        else
        {
            List<string> chineseNumberList = ListPool<string>.Get();
            int index = -1;
            string last = "零";
            while (number > 0)
            {
                int digtChNum = number % 10;
                if (index > -1 && digtChNum != 0)
                {
                    chineseNumberList.Add(GetText(ConstText.ChineseDigt[index]));
                }
                if (digtChNum != 0 || !last.Equals("零"))
                {
                    chineseNumberList.Add(GetText(ConstText.ChineseNum[digtChNum]));
                }
                last = GetText(ConstText.ChineseNum[digtChNum]);
                number = number / 10;
                index++;
            }
            // For numbers of 10 or more, the leading digit is nonzero and at index 0 or above, so
            // the list holds at least two entries. When the top entries are the literals compared
            // here, the leading digit text is dropped. For 10, the list D0, N1 becomes just D0.
            if (chineseNumberList[chineseNumberList.Count - 2].Equals("十") && chineseNumberList[chineseNumberList.Count - 1].Equals("一"))
            {
                chineseNumberList.RemoveAt(chineseNumberList.Count - 1);
            }
            for (int i = chineseNumberList.Count - 1; i >= 0; i--)
            {
                stringBuilder.Append(chineseNumberList[i]);
            }
            ListPool<string>.Recycle(chineseNumberList);
            output = stringBuilder.ToString();
        }
        Util.RecycleStringBuiler(stringBuilder);
        return output;
    }

    /// <summary>
    /// Quarter 0 returns a fixed literal; any other value is spelled as a number.
    /// </summary>
    public string GetChineseQuarter(int quarter)
    {
        if (quarter == 0)
        {
            return "初";
        }
        return GetChineseNumber(quarter);
    }




}
