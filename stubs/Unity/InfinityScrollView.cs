// Stand-in for the OneP InfinityScrollView asset (InfinityScrollView, InfinityBaseItem) and its OneP.Samples.SingletonMono: the rows are plain copies of the row prefab under the view.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OneP.InfinityScrollView
{
    [RequireComponent(typeof(ScrollRect))]
    public class InfinityScrollView : MonoBehaviour
    {
        public GameObject prefab;
        readonly List<GameObject> rows = new List<GameObject>();

        public void Setup(int count)
        {
            foreach (GameObject row in rows)
            {
                if (row != null)
                {
                    row.SetActive(false);
                    Destroy(row);
                }
            }
            rows.Clear();
            for (int i = 0; i < count; i++)
            {
                GameObject row = Instantiate(prefab, transform);
                rows.Add(row);
                row.GetComponent<InfinityBaseItem>().Reload(this, i);
            }
        }

        public void InternalReload()
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].GetComponent<InfinityBaseItem>().Reload(this, i);
            }
        }
    }

    public class InfinityBaseItem : MonoBehaviour
    {
        public int Index { get; set; }

        public virtual void Reload(InfinityScrollView infinity, int index)
        {
            Index = index;
        }
    }
}

namespace OneP.Samples
{
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        // The live T of the scene: found again once the one it had is gone (after a host reset).
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Engine.FindObjectOfType<T>(true);
                }
                return instance;
            }
        }
    }
}
