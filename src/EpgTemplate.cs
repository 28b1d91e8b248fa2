/*
 * Shows one guide text entry by setting a label's text and font.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpgTemplate : MonoBehaviour
{
    [SerializeField]private Text EpgData;
    public void Init( string strValue,Font font)
    {
        EpgData.text = strValue;
        EpgData.font = font;
    }
}
