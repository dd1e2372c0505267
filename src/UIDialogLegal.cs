/*
 * A legal-information menu whose buttons record what to show next and then continue out of the
 * dialog. Page buttons look up the text for the current language and page type. The sharing button
 * only sets a flag. Once OnAnimationComplete runs, a text reader dialog is opened with the stored
 * title, text and layout, or, if no page was chosen, the share-data dialog. OnEnter resets every
 * choice and the layout, so each visit starts blank.
 */
using UnityEngine;
using System.Collections.Generic;
using Pinball;

public class UIDialogLegal : UIDialogPause
{
    /// <summary>
    /// One entry per pair of language key and page type, filled in m_textPages.
    /// </summary>
    [System.Serializable]
    public class LegalPageData
    {
        public string m_languageKey;
        public LegalPageType m_pageType;
        public UIDialogTextReader.TextRecord m_title;
        public TextAsset m_textAsset;
    }

    public enum LegalPageType
    {
        NONE = 0,
        TOS,
        ULA,
        PRIVACY,
        ABOUT
    }

    public List<LegalPageData> m_textPages;
    public UIDialogTextReader m_textReaderPrefab;
    public UIDialogShareData m_shadeDataPrefab;
    /// <summary>
    /// The title used when no entry matches the current language and page; its text asset is null.
    /// </summary>
    public UIDialogTextReader.TextRecord m_pageMissingTitle;

    /// <summary>
    /// Null means no page was chosen. OnAnimationComplete checks this before the share-data flag.
    /// </summary>
    private UIDialogTextReader.TextRecord m_titleText;
    private TextAsset m_textAsset;
    private UIWidget.Pivot m_textPageAlignment;
    private float m_textScale;
    private float m_textOffsetY;
    private bool m_showShareDataOption;

    public override void OnEnter(EventArguments args)
    {
        base.OnEnter(args);
        SetButtonState(true);
        // Clears any page left over from a previous visit, so continuing out does not reopen it.
        SetText(LegalPageType.NONE);
        m_showShareDataOption = false;
        m_textPageAlignment = UIWidget.Pivot.TopLeft;
        m_textScale = 1;
        m_textOffsetY = 0;
    }

    public override void OnExit(EventArguments args)
    {
        base.OnExit(args);
    }

    public override void OnAnimationComplete()
    {
        // A chosen page takes precedence over the share-data option when both are set.
        if(m_titleText != null)
        {
            UIDialogTextReader dialog = MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(m_textReaderPrefab, new EventArguments(), true) as UIDialogTextReader;
            dialog.SetContents(m_titleText, m_textAsset, m_textPageAlignment, m_textScale, m_textOffsetY);
            // The reader always opens at page 0.
            dialog.ChangePage(0);
        }
        else if(m_showShareDataOption)
        {
            MonoSingleton<UIDialogController>.Instance.ShowMessageDialog(m_shadeDataPrefab, new EventArguments(), true);
        }
    }

    public void OnAboutPressed()
    {
        SetText(LegalPageType.ABOUT);
        // About alone uses a Top pivot, 1.5 scale and 50 vertical offset instead of the TopLeft, 1
        // and 0 set in OnEnter.
        m_textPageAlignment = UIWidget.Pivot.Top;
        m_textScale = 1.5f;
        m_textOffsetY = 50;
        OnContinuePressed();
    }

    public void OnTOSPressed()
    {
        SetText(LegalPageType.TOS);
        OnContinuePressed();
    }

    public void OnPrivacyPressed()
    {
        SetText(LegalPageType.PRIVACY);
        OnContinuePressed();
    }

    public void OnULAPressed()
    {
        SetText(LegalPageType.ULA);
        OnContinuePressed();
    }

    public void OnSharingPressed()
    {
        m_showShareDataOption = true;
        OnContinuePressed();
    }

    protected override void SetButtonState(bool isEnabled)
    {
        EnableButtonWithName("btn_1_back", isEnabled);
        EnableButtonWithName("btn_2_about", isEnabled);
        EnableButtonWithName("btn_3_tos", isEnabled);
        EnableButtonWithName("btn_4_privacy", isEnabled);
        EnableButtonWithName("btn_5_ula", isEnabled);
        EnableButtonWithName("btn_6_sharing", isEnabled);
    }

    private void SetText(LegalPageType pageType)
    {
        if(pageType != LegalPageType.NONE)
        {
            string languageKey = Localization.instance.currentLanguage;

            // Both the language key and the page type must match exactly. List.Find returns the
            // first match, or null.
            LegalPageData data = m_textPages.Find((LegalPageData r) => { 
                return r.m_languageKey.Equals(languageKey) && r.m_pageType.Equals(pageType); 
            });

            if (data != null)
            {
                m_titleText = data.m_title;
                m_textAsset = data.m_textAsset;
            }
            else
            {
                // With no match, the reader still opens, showing the fallback title and a null
                // text asset.
                m_titleText = m_pageMissingTitle;
                m_textAsset = null;
            }
        
        }
        else
        {
            // NONE clears both fields, so OnAnimationComplete opens no text reader.
            m_titleText = null;
            m_textAsset = null;
        }
    }
}
