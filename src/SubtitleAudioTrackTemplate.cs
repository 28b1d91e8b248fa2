/*
 * Binds a list-row toggle to a track index, so that changing the toggle sets the live player's
 * subtitle track for type SUB and its audio track for any other type.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubtitleAudioTrackTemplate : MonoBehaviour
{
    [SerializeField] Text TrackName;

    public void Init(string strValue,int intId,string strType)
    {
        TrackName.text = strValue;
        // The listener ignores isOn, so it applies the track whenever the toggle changes, whether
        // on or off.
        GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) => {
            SetSubtitle(intId,strType);
        });
    }

    void SetSubtitle(int intId,string strType)
    {
        if(strType == "SUB")
        {
            GameController.Instance.UMP_Live.SpuTrack = GameController.Instance.UMP_Live.SpuTracks[intId];
        }
        else
        {
            GameController.Instance.UMP_Live.AudioTrack = GameController.Instance.UMP_Live.AudioTracks[intId];
        }
    }
}
