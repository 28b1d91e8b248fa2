/*
 * Sizes the series scroll view from the TSeries list. Reload stores the list's count as the total
 * that GetTotalItem later reports, moves both scrollbars of the view's ScrollRect to 1, and sets
 * the view up with Count / 4 + 1 rows, re-laying out existing rows only when there is at least one
 * full group of four.
 */
using System.Collections.Generic;
using UnityEngine;
using QualaRen;
using UnityEngine.UI;
using OneP.Samples;
using OneP.InfinityScrollView;
#pragma warning disable 108,114

public class IPTVInfinitySeries : SingletonMono<IPTVInfinitySeries>
{
    public List<AvailableChannel_Stream> TSeries = new List<AvailableChannel_Stream>();
    int totalItem = 100;
    public InfinityScrollView verticleScroll;

    public int GetTotalItem()
    {
        return totalItem;
    }

    // Use this for initialization
    void Start()
    {
    }

    public void Reload()
    {
        // 100 is only a fallback for a negative count.
        int total = TSeries.Count;
        if (total < 0) total = 100;
        this.totalItem = total;

        Scrollbar vertical = verticleScroll.gameObject.GetComponent<ScrollRect>().horizontalScrollbar;
        if (vertical != null) vertical.value = 1f;
        vertical = verticleScroll.gameObject.GetComponent<ScrollRect>().verticalScrollbar;
        if (vertical != null) vertical.value = 1f;

        // With 10 entries this gives 10 / 4 = 2, plus one, so 3 rows; with 3 entries it gives 1
        // row and InternalReload is skipped.
        int line = total / 4;
        line++;
        verticleScroll.Setup(line);
        if (total / 4 > 0)
        {
            verticleScroll.InternalReload();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
    }
}
