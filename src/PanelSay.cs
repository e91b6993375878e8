/*
 * Text entry dialog. Show clears the input field and stores a callback from args[0]; OK passes the
 * typed text to the callback and closes, while Close only closes. While open, the panel holds one
 * count on GameTempValue.MapMoveHotKeyLock.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PanelSay : PanelBase
{
    private static class UIs
    {
        public const string ContentInputField = "ContentInputField";
        public const string OKBtn = "OKBtn";
        public const string CloseBtn = "CloseBtn";

        
    }


    private Action<string> mCallback;
    public override void Init(params object[] args)
    {
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
        
        
    }

    public override void Show(params object[] args)
    {
        mContainer["ContentInputField"].InputField.text = string.Empty;
        mCallback = (Action<string>) args[0];
        // Raised here and lowered in Hide, so each Show must be matched by exactly one Hide to
        // bring the counter back.
        GameTempValue.MapMoveHotKeyLock++;
    }

    public override void Refresh(params object[] args)
    {
        
    }

    public override void Hide()
    {
        GameTempValue.MapMoveHotKeyLock--;
        mCallback = null;
    }

    private void OnOKBtn()
    {
        string content = mContainer["ContentInputField"].InputField.text;
        mCallback?.Invoke(content);
        UIManager.Instance.CloseUnique(PanelEnum.Say);
    }
    
    private void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.Say);
    }

    public override void UnInit()
    {
        
    }
}
