// Stand-in for Unity's UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable, Button, Toggle,
// InputField and Dropdown (options, caption, Hide, the protected virtual hooks and the private item
// list m_Items that subclasses use). State and events only: no rendering, no layout engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";
        /// <summary>
        /// The font size is fixed at 14 in this stub, whereas Unity's Text has a settable fontSize.
        /// </summary>
        private const int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        /// <summary>Lines (wrapped at the rect's width, a rough glyph width) times the font size.</summary>
        public virtual float preferredHeight
        {
            get
            {
                // Unity measures with the font through a text generator, but this stub estimates.
                // Characters at or above 0x2E80 count 14 wide and others 7.7, and each '\n' line
                // takes ceil(sum / rect width) rows, at least one. For example, 20 narrow
                // characters (154) in a 100-wide rect make 2 rows, so 28.
                float width = rectTransform.sizeDelta.x;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = 0;
                    foreach (char ch in line)
                    {
                        w += ch >= 0x2E80 ? m_FontSize : m_FontSize * 0.55f;
                    }
                    lines += width > 0 ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
                }
                return lines * m_FontSize;
            }
        }

        public virtual float flexibleWidth
        {
            get { return -1; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void Select()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn = true;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = "";
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>Setting a different value fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        /// <summary>True while this field is the EventSystem's selected object.</summary>
        public bool isFocused
        {
            get { return isActiveAndEnabled && EventSystem.current.currentSelectedGameObject == gameObject; }
        }
    }

    /// <summary>
    /// Nothing here opens a dropdown list (GHHomeLogin, its only user, is never shown), so there is no
    /// Show: the options, the caption (the first option), Hide and the hooks that subclasses override.
    /// </summary>
    public class Dropdown : Selectable
    {
        public class DropdownItem : MonoBehaviour
        {
            [SerializeField]
            private Text m_Text;

            public Text text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [SerializeField]
        private Text m_CaptionText;
        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        private List<DropdownItem> m_Items = new List<DropdownItem>();

        public Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText)
            {
                // Unity shows the option at the dropdown's value index, but this stub has no value
                // and always shows the first option, or an empty caption when there is none.
                m_CaptionText.text = m_Options.Count > 0 ? m_Options[0].text ?? "" : "";
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            RefreshShownValue();
        }

        /// <summary>Removes the list's items through DestroyItem.</summary>
        public void Hide()
        {
            foreach (DropdownItem item in m_Items.ToArray())
            {
                DestroyItem(item);
            }
            m_Items.Clear();
        }

        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            // Unity builds a full-screen blocker object here, whereas this stub returns null.
            return null;
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList)
        {
            Destroy(dropdownList);
        }

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            // Unity instantiates the template here, whereas this stub returns null.
            return null;
        }

        protected virtual void DestroyItem(DropdownItem item)
        {
        }
    }
}
