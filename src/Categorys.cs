/*
 * A button in a category list. One of three Init methods fills its labels and binds its click to
 * the matching handler. That handler stores the selection on the shared GameController, resets the
 * matching search field and asks ScreenHandler to open the next list. Regular categories branch on
 * a type string, catch-up categories carry a channel list, and catch-up dates carry the listings
 * for one stream. Each click also starts ScreenHandler's CheckCurrentSelectedCat coroutine for
 * this object. The Play property recolours the button and focuses the category search fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Categorys : MonoBehaviour
{
    [SerializeField]
    private Text categoryNameTxt;

    [SerializeField]
    private Text categoryChannelNumberTxt;

    [SerializeField]
    private bool play;

    [SerializeField]
    private Button btnCat;

    /// <summary>
    /// Each Init variant fills only its own fields, so the handler it binds reads only what that
    /// variant stored.
    /// </summary>
    private Categories mCategories;

    private List<AvailableChannel> mCatchupChannels;

    private List<Catchup> mCatchupDate;

    private int mStreamid;

    private string mChannelName;

    private string mType;

    /// <summary>
    /// Type selects the branch in SetCategoryChannel. Null, or any value other than the four
    /// handled there, only records the category and runs the coroutine.
    /// </summary>
    public void Init(string categoryName, string categoryChannelNumber, Categories mCategories, string Type = null)
    {
        this.mCategories = mCategories;
        mType = Type;
        categoryNameTxt.text = categoryName;
        categoryChannelNumberTxt.text = categoryChannelNumber+"";
        GetComponent<Button>().onClick.AddListener(SetCategoryChannel);
    }

    /// <summary>
    /// Live and movie categories both use availableChannel; series and episodes use their own
    /// lists.
    /// </summary>
    private void SetCategoryChannel()
    {
        GameController.Instance.CurrentCategories = mCategories;
        if (mType == "MOVIE")
        {
            GameController.Instance.Default_availableChannel = mCategories.availableChannel;
            // Listeners are removed before the text is cleared, so clearing it does not fire the
            // old search handler. AddListenerInputfield then attaches the handler for this list
            // type.
            GameController.Instance.UIControllerInstance.SearchMovInputField.onValueChanged.RemoveAllListeners();
            GameController.Instance.UIControllerInstance.SearchMovInputField.text = null;
            GameController.Instance.ScreenHandlerInstance.AddListenerInputfield("Movie_Stream");
            GameController.Instance.ScreenHandlerInstance.CallMovieList(mCategories);
        }
        else if (mType == "LIVE")
        {
            GameController.Instance.Default_availableChannel = mCategories.availableChannel;
            GameController.Instance.UIControllerInstance.SearchChannel_Text.onValueChanged.RemoveAllListeners();
            GameController.Instance.UIControllerInstance.SearchChannel_Text.text = null;
            GameController.Instance.ScreenHandlerInstance.AddListenerInputfield("Live_Stream");
            GameController.Instance.ScreenHandlerInstance.OpenChannelListPanel(mCategories);
        }
        else if (mType == "SERIES")
        {
            GameController.Instance.Default_availableSeries = mCategories.availableChannel_Stream;
            GameController.Instance.UIControllerInstance.SearchSeriesInputField.onValueChanged.RemoveAllListeners();
            GameController.Instance.UIControllerInstance.SearchSeriesInputField.text = null;
            GameController.Instance.ScreenHandlerInstance.AddListenerInputfield("Series_Stream");
            GameController.Instance.ScreenHandlerInstance.CallSeriesList(mCategories);
        }
        else if (mType == "EPISODE")
        {
            GameController.Instance.Default_availableEpisode = mCategories.availableEpisode;
            GameController.Instance.UIControllerInstance.SearchEpisodeInputField.onValueChanged.RemoveAllListeners();
            GameController.Instance.UIControllerInstance.SearchEpisodeInputField.text = null;
            GameController.Instance.ScreenHandlerInstance.AddListenerInputfield("Episode");
            GameController.Instance.ScreenHandlerInstance.CallEpisodeList(mCategories);
        }
        // The coroutine runs on this component, so Unity stops it if this object is disabled or
        // destroyed.
        StartCoroutine(GameController.Instance.ScreenHandlerInstance.CheckCurrentSelectedCat(this.gameObject));
    }

    public void InitCatchup(string categoryName, string categoryChannelNumber, List<AvailableChannel> mCatchup)
    {
        mCatchupChannels = mCatchup;
        categoryNameTxt.text = categoryName;
        categoryChannelNumberTxt.text = categoryChannelNumber ;
        // The delegate captures categoryName, so the name stored on click is the one given here,
        // even if the label text changes later.
        GetComponent<Button>().onClick.AddListener(delegate { SetCatchupChannel(categoryName); });
    }

    private void SetCatchupChannel(string name)
    {
        GameController.Instance.CatchupCatName = name;
        GameController.Instance.ScreenHandlerInstance.CurrentCatchupCat = mCatchupChannels;
        GameController.Instance.UIControllerInstance.SearchCatchupInputField.onValueChanged.RemoveAllListeners();
        GameController.Instance.UIControllerInstance.SearchCatchupInputField.text = null;
        GameController.Instance.ScreenHandlerInstance.AddListenerInputfield("CatchupCategory");
        GameController.Instance.ScreenHandlerInstance.OpenCatchupCategoryListPanel(mCatchupChannels);
        StartCoroutine(GameController.Instance.ScreenHandlerInstance.CheckCurrentSelectedCat(this.gameObject));
    }

    public void InitCatchupDate(string categoryName, string categoryChannelNumber, List<Catchup> mCatchupDate,int streamid, string name)
    {
        mStreamid = streamid;
        this.mCatchupDate = mCatchupDate;
        mChannelName = name;
        categoryNameTxt.text = categoryName;
        categoryChannelNumberTxt.text = categoryChannelNumber ;
        GetComponent<Button>().onClick.AddListener(SetCatchupDate);
    }

    private void SetCatchupDate()
    {
        // The title is built at click time from the current label. For example, channel "A" and
        // label "B" give "A | B".
        GameController.Instance.ScreenHandlerInstance.OpenCatchupList(mCatchupDate,mChannelName+" | "+categoryNameTxt.text, mStreamid);
        StartCoroutine(GameController.Instance.ScreenHandlerInstance.CheckCurrentSelectedCat(this.gameObject));
    }

    /// <summary>
    /// Setting true paints the button red and activates the five category search fields; setting
    /// false restores the colour with alpha 200 of 255.
    /// </summary>
    public bool Play
    {
        get
        {
            return play;
        }
        set
        {
            play = value;
            if (play)
            {
                btnCat.image.color = Color.red;
                GameController.Instance.UIControllerInstance.SearchCatInputfield.ActivateInputField();
                GameController.Instance.UIControllerInstance.SearchSeriesCatInputfield.ActivateInputField();
                GameController.Instance.UIControllerInstance.SearchMovCatInputfield.ActivateInputField();
                GameController.Instance.UIControllerInstance.SearchEpisodeCatInputfield.ActivateInputField();
                GameController.Instance.UIControllerInstance.SearchCatchupCatInputfield.ActivateInputField();
            }
            else
                btnCat.GetComponent<Image>().color = new Color32(1, 14, 22, 200);
        }
    }
}
