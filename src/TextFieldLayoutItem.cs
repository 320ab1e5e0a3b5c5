/*
 * Text or password input drawn with immediate-mode GUI. Each draw passes the current text to Unity
 * and stores what it returns, so edits land in TextString. The branches choose the GUI overload: a
 * positive MaxCharacters limits the length, and GUIStyle.none selects the overload without a style
 * argument instead of using layoutStyle.
 */
using UnityEngine;
using System;

[Serializable]public class TextFieldLayoutItem : LayoutItem
{
    public bool isPasswordField;
    private string _text = string.Empty;
    public string TextString
    {
        get
        {
            // A null set through the setter reads back as empty, so the GUI calls always receive a
            // string.
            if(_text == null)
                _text = string.Empty;
            return _text;
        }
        set
        {
            _text = value;
        }
    }
    /// <summary>
    /// Zero or less, including the default 0, means no length limit.
    /// </summary>
    public int MaxCharacters{get;set;}

    protected override void DrawLayout ()
    {
        if(isPasswordField)
        {
            if(MaxCharacters > 0)
            {
                if(layoutStyle == GUIStyle.none)
                    TextString = GUI.PasswordField(layoutRect.GetRectAR(), TextString, '*' ,MaxCharacters );
                else
                    TextString = GUI.PasswordField(layoutRect.GetRectAR(), TextString, '*' ,MaxCharacters , layoutStyle);
            }
            else
            {
                if(layoutStyle == GUIStyle.none)
                    TextString = GUI.PasswordField(layoutRect.GetRectAR(), TextString, '*');
                else
                    TextString = GUI.PasswordField(layoutRect.GetRectAR(), TextString, '*' , layoutStyle);
            }
        }
        else
        {
            if(MaxCharacters > 0)
            {
                if(layoutStyle == GUIStyle.none)
                    TextString = GUI.TextField(layoutRect.GetRectAR(), TextString, MaxCharacters);
                else
                    TextString = GUI.TextField(layoutRect.GetRectAR(), TextString, MaxCharacters, layoutStyle);
            }
            else
            {
                if(layoutStyle == GUIStyle.none)
                    TextString = GUI.TextField(layoutRect.GetRectAR(), TextString);
                else
                    TextString = GUI.TextField(layoutRect.GetRectAR(), TextString, layoutStyle);
            }
        }
        base.DrawLayout ();
    }
}
