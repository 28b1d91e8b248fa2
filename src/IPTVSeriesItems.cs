using UnityEngine;
using UnityEngine.UI;
using OneP.InfinityScrollView;
using OneP.Samples;
#pragma warning disable 108,114

/// <summary>
/// One scroll row of the series grid, holding four tiles; row Index covers TSeries entries
/// Index*4 to Index*4+3.
/// </summary>
public class IPTVSeriesItems : InfinityBaseItem
{
    public GameObject item1, item2, item3, item4;
    public Text text1, text2, text3, text4;

    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);
        GameObject[] items = { item1, item2, item3, item4 };
        Text[] texts = { text1, text2, text3, text4 };
        for (int i = 0; i < 4; i++)
        {
            bool shown = _index * 4 + i < SingletonMono<IPTVInfinitySeries>.Instance.GetTotalItem();
            if (shown)
            {
                texts[i].text = SingletonMono<IPTVInfinitySeries>.Instance.TSeries[_index * 4 + i].name.ToUpper();
            }
            items[i].SetActive(shown);
        }
    }

    public void OnPlayButtonClick1() { ShowSeries(0, true); }
    public void OnPlayButtonClick2() { ShowSeries(1, true); }
    public void OnPlayButtonClick3() { ShowSeries(2, true); }
    public void OnPlayButtonClick4() { ShowSeries(3, true); }

    public void OnInfoButtonClick1() { ShowSeries(0, false); }
    public void OnInfoButtonClick2() { ShowSeries(1, false); }
    public void OnInfoButtonClick3() { ShowSeries(2, false); }
    public void OnInfoButtonClick4() { ShowSeries(3, false); }

    /// <summary>
    /// Fetches the series' seasons; they open as a list when seasons is set, else the series info shows.
    /// </summary>
    void ShowSeries(int itemNo, bool seasons)
    {
        AvailableChannel_Stream item = SingletonMono<IPTVInfinitySeries>.Instance.TSeries[Index * 4 + itemNo];
        GameController.Instance.currentAvailableSeries = item;
        GameController.Instance.blnShowSeriesInfo = seasons;
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
        GameController.Instance.APIhandlerInstance.CallSeriesInfo(item.series_id.ToString());
    }
}
