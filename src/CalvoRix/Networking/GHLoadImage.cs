using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace CalvoRix.Networking
{
    /// <summary>
    /// Loads an image URL into an Image's sprite (the brand logo of the dialogs).
    /// </summary>
    public class GHLoadImage : MonoBehaviour
    {
        private static GHLoadImage mInstance;
        private Dictionary<string, Sprite> mCache = new Dictionary<string, Sprite>();

        public static GHLoadImage Instance
        {
            get
            {
                if (mInstance == null)
                {
                    var goLoader = new GameObject("GHLoadImage");
                    GameObject.DontDestroyOnLoad(goLoader);
                    mInstance = goLoader.AddComponent<GHLoadImage>();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// With useCache, a URL loaded before is shown again without a request.
        /// </summary>
        public void LoadImage(Image image, string url, bool useCache = false)
        {
            if (useCache && mCache.TryGetValue(url, out Sprite sprite))
            {
                image.sprite = sprite;
                return;
            }
            StartCoroutine(DoLoadImage(image, url));
        }

        private IEnumerator DoLoadImage(Image image, string url)
        {
            UnityWebRequest uwr = UnityWebRequest.Get(url);
            yield return uwr.SendWebRequest();
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                GHDebug.Log("GHLoadImage " + url + " failed: " + uwr.error);
                yield break;
            }
            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(uwr.downloadHandler.data))
            {
                yield break;
            }
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            mCache[url] = sprite;
            // The dialog may have closed while the image was loading.
            if (image != null)
            {
                image.sprite = sprite;
            }
        }
    }
}
