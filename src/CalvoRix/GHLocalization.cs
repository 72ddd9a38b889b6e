/*
 * UI component that fills its Text once, in Start, with the string GHLocalizationUtil returns for
 * its key. The text is empty if the language was not loaded through GInit beforehand or the key is
 * absent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalvoRix
{
    public class GHLocalization : MonoBehaviour
    {

        public Text LocalizationText;
        public string LocalizationKey;
        void Start()
        {
            if (!FenreNixUtils.IsStrEmpty(LocalizationKey) && LocalizationText != null)
            {
            
                LocalizationText.text = GHLocalizationUtil.GetLocalizedString(LocalizationKey);

            }
        }
        void Update()
        {

        }

      
    }
}
