/*
 * Fills one recycled row of the movie grid with up to four movies from
 * IPTVInfinityMovie.MoviesChannel. Reload shows or hides each tile and starts a poster coroutine
 * that reads a PNG cached under persistentDataPath or downloads the poster and caches it. Play
 * buttons store the tile's movie as GameController's current channel and then call
 * CheckRecentWatch with "MOVIES". Info buttons show the progress bar, then ShowInfo records the
 * movie and asks the API handler for its details.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OneP.InfinityScrollView;
using UnityEngine.UI;
using OneP.Samples;
using QualaRen;
using DoozyUI;
using System.IO;

#pragma warning disable 108,114

    /// <summary>
    /// Tile k (0 to 3) of row Index shows MoviesChannel[Index * 4 + k].
    /// </summary>
    public class IPTVMovieItems : InfinityBaseItem
    {
        public Sprite spriteDefault;

        public GameObject item1;
        public Text text1;
        public Image avatar1;

        public GameObject item2;
        public Text text2;
        public Image avatar2;

        public GameObject item3;
        public Text text3;
        public Image avatar3;

        public GameObject item4;
        public Text text4;
        public Image avatar4;

        int total;
        /// <summary>
        /// Runs when the scroll view binds this row to _index. StopAllCoroutines first cancels
        /// poster loads started for the row's previous index, so they cannot overwrite the new
        /// posters. A tile is shown if its flat index is below IPTVInfinityMovie's total and the
        /// list is non-empty. For example, with total 10, row 2 spans indices 8 to 11, so tiles 1
        /// and 2 are shown and tiles 3 and 4 are hidden.
        /// </summary>
        public override void Reload(InfinityScrollView _infinity, int _index)
        {
            base.Reload(_infinity, _index);

            StopAllCoroutines();
            total = SingletonMono<IPTVInfinityMovie>.Instance.GetTotalItem();
			
            if (_index * 4 < total && SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel.Count > 0)
            {
                text1.text = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4].stream_icon))
                {
                    StartCoroutine(GetSprite_MoviePoster(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4].stream_icon, avatar1));
                }
                else
                {
                    avatar1.sprite = spriteDefault;
                }
                item1.SetActive(true);
            }
            else
            {
                item1.SetActive(false);
            }

            if (_index * 4 + 1 < total && SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel.Count > 0)
            {
                text2.text = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 1].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 1].stream_icon))
                {
                    StartCoroutine(GetSprite_MoviePoster(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 1].stream_icon, avatar2));
                }
                else
                {
                    avatar2.sprite = spriteDefault;
                }
                item2.SetActive(true);
            }
            else
            {
                item2.SetActive(false);
            }

            if (_index * 4 + 2 < total && SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel.Count > 0)
            {
                text3.text = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 2].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 2].stream_icon))
                {
                    StartCoroutine(GetSprite_MoviePoster(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 2].stream_icon, avatar3));
                }
                else
                {
                    avatar3.sprite = spriteDefault;
                }
                item3.SetActive(true);
            }
            else
            {
                item3.SetActive(false);
            }

            if (_index * 4 + 3 < total && SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel.Count > 0)
            {
                text4.text = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 3].name.ToUpper();
                if (!string.IsNullOrEmpty(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 3].stream_icon))
                {
                    StartCoroutine(GetSprite_MoviePoster(SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 3].stream_icon, avatar4));
                }
                else
                {
                    avatar4.sprite = spriteDefault;
                }
                item4.SetActive(true);
            }
            else
            {
                item4.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the placeholder at once. It then either loads the cached PNG from disk in the same
        /// frame, or downloads the URL, shows it, and hands the texture to SaveImageInResources.
        /// </summary>
        IEnumerator GetSprite_MoviePoster(string url, Image movieimg)
        {
            movieimg.sprite = spriteDefault;
            if (!GetImagesFromResources(url))
            {
                WWW www = new WWW(url);
                yield return www;
                // A failed request or an empty response keeps the default poster and writes no cache
                // file.
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    movieimg.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                    movieimg.gameObject.SetActive(true);
                    StartCoroutine(SaveImageInResources(www.texture, url));
                    yield return new WaitForSeconds(0);
                }
                www.Dispose();
                www = null;
            }
            else
            {
                // Repeats ResolvePath's character removal, so the path read here matches the one
                // that GetImagesFromResources checked.
                string fileNameToSearch = url.Replace("/","");
                fileNameToSearch = fileNameToSearch.Replace(".", "");
                fileNameToSearch = fileNameToSearch.Replace(":", "");
                fileNameToSearch = fileNameToSearch.Replace("=", "");
                fileNameToSearch = fileNameToSearch.Replace("?", "");
                fileNameToSearch = fileNameToSearch + ".png";

                byte[] pngBytes = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + fileNameToSearch);
                // LoadImage replaces the 50x50 starting size with the PNG's real size.
                Texture2D tex = new Texture2D(50, 50);
                tex.LoadImage(pngBytes);
                tex.Apply();

                movieimg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                movieimg.gameObject.SetActive(true);
            }
        }

        bool GetImagesFromResources(string fileName)
        {
            if (!File.Exists(ResolvePath(fileName)))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Writes the PNG only when no cache file exists yet, so an existing file is left
        /// untouched.
        /// </summary>
        IEnumerator SaveImageInResources(Texture2D tex, string fileName)
        {
            byte[] bytes = tex.EncodeToPNG();
            if (!File.Exists(ResolvePath(fileName)))
            {
                FileStream dest = File.Open(ResolvePath(fileName), FileMode.OpenOrCreate);

                BinaryWriter writer = new BinaryWriter(dest);

                writer.Write(bytes);
                writer.Close();
                dest.Close();
                yield return new WaitForEndOfFrame();
            }
        }

        string ResolvePath(string fileName)
        {
            fileName = fileName.Replace("/", "");
            fileName = fileName.Replace(".", "");
            fileName = fileName.Replace(":", "");
            fileName = fileName.Replace("=", "");
            fileName = fileName.Replace("?", "");
            return Application.persistentDataPath + "/" + fileName + ".png";
        }

    /// <summary>
    /// Play handlers for tile offsets 0 to 3; currentAvailableChannel is set before
    /// CheckRecentWatch runs, with "MOVIES" as the category.
    /// </summary>
    public void OnPlayButtonClick1()
    {
        GameController.Instance.currentAvailableChannel = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4];
        GameController.Instance.CheckRecentWatch("MOVIES");
    }

    public void OnPlayButtonClick2()
    {
        GameController.Instance.currentAvailableChannel = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 1];
        GameController.Instance.CheckRecentWatch("MOVIES");
    }

    public void OnPlayButtonClick3()
    {
        GameController.Instance.currentAvailableChannel = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 2];
        GameController.Instance.CheckRecentWatch("MOVIES");
    }

    public void OnPlayButtonClick4()
    {
        GameController.Instance.currentAvailableChannel = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + 3];
        GameController.Instance.CheckRecentWatch("MOVIES");
    }
    /// <summary>
    /// Info handlers show the progress bar before ShowInfo starts the details request.
    /// </summary>
    public void OnInfoButtonClick1()
    {
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
        StartCoroutine(ShowInfo(0));
    }

    public void OnInfoButtonClick2()
    {
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
        StartCoroutine(ShowInfo(1));
    }

    public void OnInfoButtonClick3()
    {
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
        StartCoroutine(ShowInfo(2));
    }

    public void OnInfoButtonClick4()
    {
        GameController.Instance.UIControllerInstance.ProgressBar.SetActive(true);
        StartCoroutine(ShowInfo(3));
    }

    /// <summary>
    /// StopAllCoroutines here also cancels any poster downloads still running for this row.
    /// MovieIndex is the movie's position in the current category's list, or -1 if it is absent.
    /// Movie_Info is started on the API handler, so that request does not belong to this row and is
    /// not stopped when the row is recycled or reloaded.
    /// </summary>
    IEnumerator ShowInfo(int itemNo)
    {
        StopAllCoroutines();
        GameController.Instance.blnShowMovieInfo = true;
        AvailableChannel item = SingletonMono<IPTVInfinityMovie>.Instance.MoviesChannel[Index * 4 + itemNo];

        GameController.Instance.MovieIndex = GameController.Instance.CurrentCategories.availableChannel.IndexOf(item);
        GameController.Instance.currentAvailableChannel = item;

        GameController.Instance.APIhandlerInstance.StartCoroutine(GameController.Instance.APIhandlerInstance.Movie_Info(item.stream_id.ToString()));
        yield return new WaitForSeconds(0);
    }
}
