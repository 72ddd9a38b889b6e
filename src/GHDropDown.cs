/*
 * A Dropdown subclass whose list items may hold a delete button and an area-code label. CreateItem
 * tags each item's button with a running index and sends its clicks to deleteAction. CreateBlocker
 * runs after the base Dropdown has built the items; it splits each item's text into an area code
 * and a label. DestroyDropdownList resets the counter, so the next opening numbers items from zero
 * again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GHDropDown : Dropdown
{
    public Action<long> deleteAction;

    /// <summary>
    /// Position the next created item gets in the open list; it goes back to 0 when the list is
    /// destroyed.
    /// </summary>
    private int Index = 0;

    protected override DropdownItem CreateItem(DropdownItem itemTemplate)
    {
        var dropdownItem = base.CreateItem(itemTemplate);
        if (dropdownItem != null)
        {
            var deleteBtn = dropdownItem.transform.Find("GHDropDownItemButton");
            if (deleteBtn != null)
            {
                var btn = deleteBtn.GetComponent<GHDropDownItemButton>();
                if (btn != null)
                {
                    btn.IndexTag = Index;
                    btn.onClick.AddListener(() => OnDeleteClick(btn));
                }
            }

        }
        Index += 1;
        return dropdownItem;
    }

    protected override GameObject CreateBlocker(Canvas rootCanvas)
    {
        var blocker = base.CreateBlocker(rootCanvas);

        // m_Items is the base Dropdown's private item list, read through reflection.
        // GetType().BaseType is Dropdown only while this exact class is the runtime type.
        FieldInfo itemInfo = GetType().BaseType.GetField("m_Items", BindingFlags.NonPublic | BindingFlags.Instance);
        List<DropdownItem> items = (List<DropdownItem>)itemInfo.GetValue(this);

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].transform.Find("GHAreaCode"))
            {
                Text areaCodeObj = items[i].transform.Find("GHAreaCode").GetComponent<Text>();
                if (areaCodeObj)
                {
                    string areaCodeText = items[i].text.text;
                    // Example: "+44 UK" gives the code "+44" and the label "UK". A single token
                    // such as "+44" keeps the code and gets a fixed label.
                    string[] itemTextArr = areaCodeText.Split(' ');
                    if (itemTextArr.Length >= 2)
                    {
                        items[i].text.text = itemTextArr[1];
                        areaCodeObj.text = itemTextArr[0];
                    }
                    else if (itemTextArr.Length == 1) // 只有区号
                    {
                        items[i].text.text = "常用";
                        areaCodeObj.text = itemTextArr[0];
                    }
                }
            }
        }

        return blocker;
    }

    public void OnDeleteClick(GHDropDownItemButton btn)
    {
        // The tag is the item's position in the open list, and the delete handler uses it as an
        // index into the option list.
        deleteAction(btn.IndexTag);
    }

    protected override void DestroyItem(DropdownItem item)
    {
        base.DestroyItem(item);
    }

    protected override void DestroyDropdownList(GameObject dropdownList)
    {
        base.DestroyDropdownList(dropdownList);
        // Closing the list restarts numbering, so the next opening tags items from 0.
        Index = 0;
    }
}

public class GHDropDownItemButton : Button
{
    public int IndexTag;
}
