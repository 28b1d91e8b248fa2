using System.Collections.Generic;
using UnityEngine;
using QualaRen;
using UnityEngine.UI;
using OneP.Samples;
using OneP.InfinityScrollView;
#pragma warning disable 108,114

public class IPTVInfinityMovie : SingletonMono<IPTVInfinityMovie>
{
    public List<AvailableChannel> MoviesChannel = new List<AvailableChannel>();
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
        // The fallback of 100 applies only if the count were negative, which a List count never is.
        int total = MoviesChannel.Count;
        if (total < 0) total = 100;
        this.totalItem = total;

        // The scroll is reset to value 1 on both bars so a reload always starts at the top-left
        // instead of keeping the old scroll offset.
        Scrollbar vertical = verticleScroll.gameObject.GetComponent<ScrollRect>().horizontalScrollbar;
        if (vertical != null) vertical.value = 1f;
        vertical = verticleScroll.gameObject.GetComponent<ScrollRect>().verticalScrollbar;
        if (vertical != null) vertical.value = 1f;

        // Four posters per row; one extra row is always added, so 8 items give 3 rows and 0 items
        // give 1 row.
        int line = total / 4;
        line++;
        verticleScroll.Setup(line);
        // InternalReload runs only when there is at least one full row of four; with 1 to 3 items
        // only Setup is called.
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
