/*
 * Toggle-style tab drawn with separate textures for its off and on states. It reports state
 * changes through two single-handler callbacks; CurrentState raises them, while Toggle changes the
 * state silently.
 */
using UnityEngine;
using System;


[Serializable]public class TabLayoutItem : LayoutItem
{
    public int tabGroupId;
    public Texture2D tabActive;
    public Texture2D tabInactive;
    bool currentState;

    public bool CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            // Callbacks fire only on a real change and before the new value is stored:
            // onTabPressed only when turning on, and onTabChanged on any change.
            if(value != currentState)
            {
                if(value && onTabPressed != null)
                    onTabPressed();
                if(onTabChanged != null)
                    onTabChanged();
            }
            // Assigned after the callbacks, so if a handler clears this tab through Toggle, this
            // assignment overrides it and a pressed tab still ends up on.
            currentState = value;
        }
    }

    protected event Action onTabPressed;

    public Action OnTabPressed
    {
        set{onTabPressed = value;}
    }

    protected event Action onTabChanged;

    public Action OnTabChanged
    {
        set{onTabChanged = value;}
    }

    protected override void DrawLayout ()
    {
        // normal supplies the off look and onNormal the on look that GUI.Toggle uses.
        if(layoutStyle.normal.background != tabInactive)
            layoutStyle.normal.background = tabInactive;
        if(layoutStyle.onNormal.background != tabActive)
            layoutStyle.onNormal.background = tabActive;
        bool result = GUI.Toggle(layoutRect.GetRectAR(), CurrentState, LayoutContent, layoutStyle);
        // Only an off-to-on click is applied; clicking an active tab leaves it on.
        if(result && !CurrentState)
            CurrentState = result;
        base.DrawLayout ();
    }

    public void Toggle(bool value)
    {
        // Sets the field directly and raises no callbacks, so handlers can call it without
        // recursion.
        this.currentState = value;
    }
}
