/*
 * Kifu texts, and entity info IDs mapped to indexes in KifuList.
 */
using System.Collections.Generic;

public class WeiqiGameData
{
    public Dictionary<string, int> EntityKifuMap = new Dictionary<string, int>();
    public List<string> KifuList = new List<string>();
}
