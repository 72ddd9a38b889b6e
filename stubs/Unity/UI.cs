// Stand-in for Unity's UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable, Button, Toggle,
// InputField and Dropdown (with the protected virtual item/blocker/list hooks and the private item
// list m_Items that subclasses read). State and events only: no rendering, no layout engine.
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
        [SerializeField]
        private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        /// <summary>Lines (wrapped at the rect's width, a rough glyph width) times the font size.</summary>
        public virtual float preferredHeight
        {
            get
            {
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

    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class DropdownItem : MonoBehaviour
        {
            [SerializeField]
            private Text m_Text;
            [SerializeField]
            private Image m_Image;
            [SerializeField]
            private RectTransform m_RectTransform;
            [SerializeField]
            private Toggle m_Toggle;

            public Text text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Image image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }

            public RectTransform rectTransform
            {
                get { return m_RectTransform ? m_RectTransform : (RectTransform)transform; }
                set { m_RectTransform = value; }
            }

            public Toggle toggle
            {
                get { return m_Toggle; }
                set { m_Toggle = value; }
            }
        }

        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;
            [SerializeField]
            private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private RectTransform m_Template;
        [SerializeField]
        private Text m_CaptionText;
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        private GameObject m_Dropdown;
        private GameObject m_Blocker;
        private List<DropdownItem> m_Items = new List<DropdownItem>();

        /// <summary>The (inactive) list object copied by Show; holds a DropdownItem to copy per option.</summary>
        public RectTransform template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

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

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>Setting a different index updates the caption and fires onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = m_Options.Count == 0 ? 0 : Math.Clamp(value, 0, m_Options.Count - 1);
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(v);
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText)
            {
                m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        /// <summary>
        /// Copies the template as the list, makes one item per option through CreateItem (kept in
        /// m_Items), then calls CreateBlocker.
        /// </summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null)
            {
                return;
            }
            if (m_Template == null)
            {
                Debug.LogError("The dropdown template is not assigned.");
                return;
            }
            Canvas rootCanvas = null;
            for (Transform t = transform; t != null; t = t.parent)
            {
                rootCanvas = t.GetComponent<Canvas>() ?? rootCanvas;
            }
            m_Dropdown = CreateDropdownList(m_Template.gameObject);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            DropdownItem itemTemplate = m_Dropdown.GetComponentInChildren<DropdownItem>(true);
            if (itemTemplate == null)
            {
                Debug.LogError("The dropdown template has no DropdownItem.");
                return;
            }
            itemTemplate.gameObject.SetActive(true);
            m_Items.Clear();
            for (int i = 0; i < m_Options.Count; i++)
            {
                DropdownItem item = CreateItem(itemTemplate);
                if (item == null)
                {
                    continue;
                }
                item.gameObject.SetActive(true);
                item.gameObject.name = "Item " + i + ": " + m_Options[i].text;
                if (item.text)
                {
                    item.text.text = m_Options[i].text;
                }
                if (item.image)
                {
                    item.image.sprite = m_Options[i].image;
                }
                if (item.toggle)
                {
                    item.toggle.isOn = i == m_Value;
                    int index = i;
                    Toggle toggle = item.toggle;
                    toggle.onValueChanged.AddListener(on => OnSelectItem(index));
                }
                m_Items.Add(item);
            }
            itemTemplate.gameObject.SetActive(false);
            m_Blocker = CreateBlocker(rootCanvas);
        }

        /// <summary>Removes the list: DestroyItem per item, then DestroyDropdownList and the blocker.</summary>
        public void Hide()
        {
            if (m_Dropdown == null)
            {
                return;
            }
            foreach (DropdownItem item in m_Items.ToArray())
            {
                if (item != null)
                {
                    DestroyItem(item);
                }
            }
            m_Items.Clear();
            DestroyDropdownList(m_Dropdown);
            m_Dropdown = null;
            if (m_Blocker != null)
            {
                DestroyBlocker(m_Blocker);
            }
            m_Blocker = null;
        }

        private void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        /// <summary>A full-screen button under the root canvas (or the scene root) that hides the list.</summary>
        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var blocker = new GameObject("Blocker");
            if (rootCanvas != null)
            {
                blocker.transform.SetParent(rootCanvas.transform, false);
            }
            ((RectTransform)blocker.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            blocker.AddComponent<Button>().onClick.AddListener(Hide);
            return blocker;
        }

        protected virtual void DestroyBlocker(GameObject blocker)
        {
            Destroy(blocker);
        }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            return Instantiate(template, template.transform.parent);
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList)
        {
            Destroy(dropdownList);
        }

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            return Instantiate(itemTemplate, itemTemplate.transform.parent);
        }

        protected virtual void DestroyItem(DropdownItem item)
        {
        }
    }
}
