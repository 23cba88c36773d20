/*
 * Keeps, for each Season, an active flag and the start and end days of the year, and keeps the
 * active seasons joined end to start around the year. SetActive, SetStartDay and SetEndDay move
 * the matching boundary of the neighbouring active season, which they find by walking the enum as
 * a ring, and the change may cascade further. SetSeason and SetSettingsString write values without
 * that joining. A start above the end marks a range that wraps past the year end, like Winter's
 * default of 355 to 79.
 */
namespace EvviRex.Object.DataModel;

/// <summary>
/// None and Max only bound the ring that the neighbour searches walk.
/// </summary>
public enum Season
{
    None = -1,
    Spring,
    Summer,
    Fall,
    Winter,
    HeavyWinter,
    Winter2,
    Max
}

public class SeasonSettings
{
    /// <summary>
    /// The constructor gives all three dictionaries every Season key, so the indexer reads
    /// elsewhere never miss.
    /// </summary>
    private readonly Dictionary<Season, bool> _seasonActive;

    private readonly Dictionary<Season, int> _seasonEnd;
    private readonly Dictionary<Season, int> _seasonStart;

    public SeasonSettings(string settings) : this() => SetSettingsString(settings);

    public SeasonSettings()
    {
        _seasonActive = new Dictionary<Season, bool>();
        _seasonStart = new Dictionary<Season, int>();
        _seasonEnd = new Dictionary<Season, int>();

        SetDefaultSeasonValues();
    }

    private void SetDefaultSeasonValues()
    {
        _seasonActive.Add(Season.None, false);
        _seasonStart.Add(Season.None, 1);
        _seasonEnd.Add(Season.None, 1);

        _seasonActive.Add(Season.Spring, true);
        _seasonStart.Add(Season.Spring, 80);
        _seasonEnd.Add(Season.Spring, 171);

        _seasonActive.Add(Season.Summer, true);
        _seasonStart.Add(Season.Summer, 172);
        _seasonEnd.Add(Season.Summer, 263);

        _seasonActive.Add(Season.Fall, true);
        _seasonStart.Add(Season.Fall, 264);
        _seasonEnd.Add(Season.Fall, 354);

        _seasonActive.Add(Season.Winter, true);
        _seasonStart.Add(Season.Winter, 355);
        _seasonEnd.Add(Season.Winter, 79);

        _seasonActive.Add(Season.HeavyWinter, false);
        _seasonStart.Add(Season.HeavyWinter, 1);
        _seasonEnd.Add(Season.HeavyWinter, 1);

        _seasonActive.Add(Season.Winter2, false);
        _seasonStart.Add(Season.Winter2, 1);
        _seasonEnd.Add(Season.Winter2, 1);

        _seasonActive.Add(Season.Max, false);
        _seasonStart.Add(Season.Max, 1);
        _seasonEnd.Add(Season.Max, 1);
    }

    /// <summary>
    /// Writes fifteen fields, three per season from Spring to HeavyWinter, in the order
    /// SetSettingsString reads them. Booleans print as True or False, which Convert.ToBoolean
    /// parses.
    /// </summary>
    public string GetSettingsString() =>
        $"{IsActive(Season.Spring)};{GetStartDay(Season.Spring)};{GetEndDay(Season.Spring)};{IsActive(Season.Summer)};{GetStartDay(Season.Summer)};{GetEndDay(Season.Summer)};{IsActive(Season.Fall)};{GetStartDay(Season.Fall)};{GetEndDay(Season.Fall)};{
                IsActive(Season.Winter)
            };{GetStartDay(Season.Winter)};{GetEndDay(Season.Winter)};{IsActive(Season.HeavyWinter)};{
                GetStartDay(Season.HeavyWinter)
            };{GetEndDay(Season.HeavyWinter)}";

    public void SetSettingsString(string settings)
    {
        // Fewer than fifteen fields throw IndexOutOfRangeException, and values that can't be
        // parsed throw FormatException.
        var vals = settings.Split(';');
        SetSeason(Season.Spring, Convert.ToBoolean(vals[0]), Convert.ToInt32(vals[1]), Convert.ToInt32(vals[2]));
        SetSeason(Season.Summer, Convert.ToBoolean(vals[3]), Convert.ToInt32(vals[4]), Convert.ToInt32(vals[5]));
        SetSeason(Season.Fall, Convert.ToBoolean(vals[6]), Convert.ToInt32(vals[7]), Convert.ToInt32(vals[8]));
        SetSeason(Season.Winter, Convert.ToBoolean(vals[9]), Convert.ToInt32(vals[10]), Convert.ToInt32(vals[11]));
        SetSeason(Season.HeavyWinter, Convert.ToBoolean(vals[12]), Convert.ToInt32(vals[13]), Convert.ToInt32(vals[14]));
    }

    public void SetSeason(Season seas, bool active, int start, int end)
    {
        _seasonActive[seas] = active;
        _seasonStart[seas] = start;
        _seasonEnd[seas] = end;
    }

    /// <summary>
    /// Activating takes the next active season's start and a 31-day span. From the defaults,
    /// activating HeavyWinter gives Winter 355-79, HeavyWinter 80-110 and Spring 111-171.
    /// Deactivating hands its days to the next active season.
    /// </summary>
    public void SetActive(Season seas, bool active)
    {
        _seasonActive[seas] = active;
        if (active)
        {
            var s = FindNextSeason(seas);
            SetStartDay(seas, GetStartDay(s));
            SetEndDay(seas, GetStartDay(s) + 30);
            return;
        }

        ConnectNextSeason(seas, _seasonStart[seas] - 1);
    }

    public bool IsActive(Season seas) => _seasonActive[seas];

    public void SetStartDay(Season seas, int start)
    {
        _seasonStart[seas] = start;
        ConnectPreviousSeason(seas, start);
    }

    /// <summary>
    /// A start of 1 maps to 366, so the previous season ends on day 365. If that season did not
    /// wrap and its start is no longer before its end, it is cut to two days and the change
    /// cascades: moving Summer's start to 80 gives Spring 78-79 and makes Winter end at 77.
    /// </summary>
    private void ConnectPreviousSeason(Season seas, int start)
    {
        var prev = FindPreviousSeason(seas);
        if (start == 1)
        {
            start = 366;
        }

        var overlap = _seasonStart[prev] > _seasonEnd[prev];
        _seasonEnd[prev] = start - 1;
        if (!overlap && _seasonStart[prev] >= _seasonEnd[prev])
        {
            SetStartDay(prev, start - 2);
        }
    }

    /// <summary>
    /// An end of 365 maps to 0, so the next season starts on day 1. There is no cascade when the
    /// next season wraps, or when this season starts on or after the next one's old start.
    /// </summary>
    private void ConnectNextSeason(Season seas, int end)
    {
        var next = FindNextSeason(seas);
        if (end == 365)
        {
            end = 0;
        }

        var overlap = _seasonStart[next] > _seasonEnd[next];
        var overlapCorrection = _seasonStart[seas] > _seasonStart[next] - 1;

        _seasonStart[next] = end + 1;
        if (!overlap && !overlapCorrection && _seasonStart[next] >= _seasonEnd[next])
        {
            SetEndDay(next, end + 2);
        }
    }

    /// <summary>
    /// Walks backward, wrapping from None to Winter2, until it reaches an active season.
    /// FindNextSeason wraps from Max to Spring, so neither search stops on None or Max.
    /// </summary>
    private Season FindPreviousSeason(Season seas)
    {
        do
        {
            seas--;

            if (seas == Season.None)
            {
                seas = Season.Winter2;
            }
        } while (!IsActive(seas));

        return seas;
    }

    private Season FindNextSeason(Season seas)
    {
        do
        {
            seas++;

            if (seas == Season.Max)
            {
                seas = Season.Spring;
            }
        } while (!IsActive(seas));

        return seas;
    }

    public int GetStartDay(Season seas) => _seasonStart[seas];

    public void SetEndDay(Season seas, int end)
    {
        _seasonEnd[seas] = end;
        ConnectNextSeason(seas, end);
    }

    public int GetEndDay(Season seas) => _seasonEnd[seas];

    /// <summary>
    /// Overwrites the defaults for all eight keys, None and Max included.
    /// </summary>
    public SeasonSettings Clone()
    {
        var newSeas = new SeasonSettings();
        foreach (Season seas in Enum.GetValues(typeof(Season)))
        {
            newSeas._seasonActive[seas] = _seasonActive[seas];
            newSeas._seasonStart[seas] = _seasonStart[seas];
            newSeas._seasonEnd[seas] = _seasonEnd[seas];
        }

        return newSeas;
    }
}
