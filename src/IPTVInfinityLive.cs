using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OneP.Samples;
using OneP.InfinityScrollView;
#pragma warning disable 108,114

/// <summary>
/// The live channel grid: TLive shown five a row by IPTVLiveItems rows.
/// </summary>
public class IPTVInfinityLive : SingletonMono<IPTVInfinityLive>
{
    public List<AvailableChannel> TLive = new List<AvailableChannel>();
    int totalItem = 100;
    public InfinityScrollView verticleScroll;

    public int GetTotalItem()
    {
        return totalItem;
    }

    public void Reload()
    {
        totalItem = TLive.Count;

        // Both scrollbars go back to 1 so a reload starts at the top.
        Scrollbar vertical = verticleScroll.gameObject.GetComponent<ScrollRect>().horizontalScrollbar;
        if (vertical != null) vertical.value = 1f;
        vertical = verticleScroll.gameObject.GetComponent<ScrollRect>().verticalScrollbar;
        if (vertical != null) vertical.value = 1f;

        // Five channels a row plus one spare row, as the movie grid does with four.
        verticleScroll.Setup(totalItem / 5 + 1);
        if (totalItem / 5 > 0)
        {
            verticleScroll.InternalReload();
        }
    }
}
