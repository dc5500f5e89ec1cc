/*
 * Coordinates a set of tabs. The selected tab keeps the active sprite, a hovered unselected tab
 * gets the hover sprite, and every other tab is idle. Only the page that matches the selected tab
 * is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabGroup : MonoBehaviour
{
    public List<TabButton> tabButtons;
    public List<GameObject> Pages;
    public Sprite tabIdle;
    public Sprite tabHover;
    public Sprite tabActive;
    private TabButton SelectedTab;

    public void Show()
    {
        this.gameObject.SetActive(true);
        // Always opens the first tab in the list, replacing any earlier selection.
        OnTabSelect(tabButtons[0]);
    }
    public void Add(TabButton button)
    {
        if (tabButtons == null)
        {
            tabButtons = new List<TabButton>();
        }
        tabButtons.Add(button);
    }
    public void OnTabEnter(TabButton button)
    {
        ResetTabs();
        // Hover only applies once some tab has been selected, and never to the selected tab
        // itself.
        if (SelectedTab != null && button != SelectedTab)
        { button.backGround.sprite = tabHover; }

    }

    public void OnTabExit(TabButton button)
    {
        ResetTabs();
    }

    public void OnTabSelect(TabButton button)
    {

        // The old tab's deselect event fires before the new one's select, even when the same tab
        // is chosen again.
        if (SelectedTab != null)
        {
            SelectedTab.DeSelect();
        }
        SelectedTab = button;
        SelectedTab.Select();

        ResetTabs();

        button.backGround.sprite = tabActive;

        // Pages are matched by the button's sibling index, not by its place in tabButtons, so a
        // tab that is the third child shows Pages[2]. Pages must have at least as many entries as
        // tabButtons.
        int index = button.transform.GetSiblingIndex();

        for (int i=0; i<tabButtons.Count; i++)
        {
            if (i== index)
            {
                Pages[i].SetActive(true);
            }
            else
            {
                Pages[i].SetActive(false);
            }
        }


    }
    public void ResetTabs()
    {
        foreach (TabButton button in tabButtons)
        {
            if (SelectedTab != null && button == SelectedTab )
            { continue; }
            button.backGround.sprite = tabIdle;

        }
    }

}
