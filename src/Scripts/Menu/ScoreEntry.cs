/*
 * Holds one highscore row: player name, time in seconds (zero for an empty slot), 1-based level,
 * and where its ghost replay can be found, either a server runpath for global scores or ghost XML
 * for local ones.
 */
using System;

public struct ScoreEntry : IComparable<ScoreEntry>
{
    public string name;
    public float time;
    public int level;
    public string runpath;
    public string ghostXml;

    public ScoreEntry(string name, float time, int level, string runpath, string ghostXml)
    {
        this.name = name;
        this.time = time;
        this.level = level;
        this.runpath = runpath;
        this.ghostXml = ghostXml;
    }

    /// <summary>
    /// Builds an entry with no replay source.
    /// </summary>
    public ScoreEntry(string name, float time, int level)
    {
        this.name = name;
        this.time = time;
        this.level = level;
        this.runpath = null;
        this.ghostXml = null;
    }

    public int Compare(ScoreEntry x, ScoreEntry y)
    {
        if (x.time != 0 && y.time != 0)
            return x.time.CompareTo(y.time);
        else if (x.time == y.time)
            return 0;
        else if (y.time == 0)
            return 1;
        else
            return -1;
    }

    /// <summary>
    /// Faster times come first and zero times last: 12.5 against 0 gives -1, 0 against 12.5 gives
    /// 1, and 0 against 0 gives 0.
    /// </summary>
    public int CompareTo(ScoreEntry other)
    {
        if (time != 0 && other.time != 0)
            return time.CompareTo(other.time);
        else if (time == other.time)
            return 0;
        else if (other.time == 0)
            return -1;
        else
            return 1;
    }
}
