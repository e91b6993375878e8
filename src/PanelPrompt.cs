/*
 * Shows modal prompts one at a time from a static queue, fed by the "Prompt.ShowPrompt" event. The
 * first prompt queued while none is waiting pauses time, locks the speed and Esc hotkeys, enables
 * a blocking image and slides the panel in with a tween. Confirm or cancel plays that tween
 * backwards. Its rewind handler then dequeues the finished prompt and either shows the next one or
 * releases the locks, and runs the callback only if the player confirmed. PromptData objects are
 * pooled in a second queue and reset when returned.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelPrompt : PanelBase
{
    /// <summary>
    /// One prompt's title, text, confirm callback and whether the cancel button is shown; instances
    /// are reused through the cache queue.
    /// </summary>
    public class PromptData
    {
        public string Title;
        public string Content;
        public Action Callback;
        public bool CanCancel;

        /// <summary>
        /// CanCancel is not cleared here; GetData sets it in both of its branches.
        /// </summary>
        public void Reset()
        {
            Title = null;
            Content = null;
            Callback = null;
        }
    }
    
    /// <summary>
    /// Pending prompts; the head is the one on screen and leaves the queue only when its slide-out
    /// rewind completes.
    /// </summary>
    private static readonly Queue<PromptData> mDataQueue = new Queue<PromptData>();
    private static readonly Queue<PromptData> mCacheDataQueue = new Queue<PromptData>();

    private TextMeshProUGUI TitleText;
    private TextMeshProUGUI ContentText;
    private RectTransform mRootTransform;
    /// <summary>
    /// True only after the slide-in finishes and false again once a button is pressed, so a second
    /// click cannot start another rewind.
    /// </summary>
    private bool mCanClick;
    private Image blockImage;
    private Tweener Tweener;
    /// <summary>
    /// Remembers which button closed the prompt, for the rewind handler to read.
    /// </summary>
    private static bool CanInvoke;
    
    public override void Init(params object[] args)
    {
        mRootTransform = transform.GetChild(0) as RectTransform;
        mContainer["ConfirmBtn"].SetButtonOnClick(OnConfirmBtn);
        mContainer["CancelBtn"].SetButtonOnClick(OnCancelBtn);
        blockImage = mContainer.GetComponent<Image>();
        TitleText = mContainer["Title"].TextMeshProUGUI;
        ContentText = mContainer["Content"].TextMeshProUGUI;
        EventDispatcher.AddListener<string,string,Action,bool>("Prompt.ShowPrompt",ShowPrompt);
    }

    public override void UnInit()
    {
        EventDispatcher.RemoveListener<string,string,Action,bool>("Prompt.ShowPrompt",ShowPrompt);
    }

    public override void Show(params object[] args)
    {
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
    }

    /// <summary>
    /// Reuses a pooled instance when one exists, otherwise allocates; a null title becomes the
    /// default title.
    /// </summary>
    private PromptData GetData(string title, string content, Action callback,bool canCancel)
    {
        PromptData data;

        if (mCacheDataQueue.Count > 0)
        {
            data = mCacheDataQueue.Dequeue();
            data.Title = title;
            data.Content = content;
            data.Callback = callback;
            data.CanCancel = canCancel;
        }
        else
        {
            data = new PromptData
            {
                Title = title,
                Content = content,
                Callback = callback,
                CanCancel = canCancel
            };
        }

        if (data.Title == null)
        {
            data.Title = "提示";
        }
        return data;
    }

    private void RecycleData(PromptData promptData)
    {
        promptData.Reset();
        mCacheDataQueue.Enqueue(promptData);
    }

    public void ShowPrompt(string title, string content, Action callback ,bool canCancel)
    {
        var data = GetData(title, content, callback , canCancel);
        mDataQueue.Enqueue(data);
        // Only a prompt entering an empty queue starts the display and takes the locks. With three
        // quick calls, the counters rise once and fall once, after the third prompt is dismissed.
        if (mDataQueue.Count == 1)
        {
            SingletonMonoBehaviour<TimeModel>.Instance.TimeStop++;
            GameTempValue.GameSpeedHotKeyLock++;
            GameTempValue.EscKeyLock++; //避免游戏中按下esc,导致需要按两次esc才能进入菜单
            blockImage.enabled = true;
            OnShowPrompt(data);
        }
    }

    public void OnConfirmBtn()
    {
        if (mCanClick)
        {
            CanInvoke = true;
            OnSwitchPrompt();
        }
    }
    
    private void OnCancelBtn()
    {
        if (mCanClick)
        {
            CanInvoke = false;
            OnSwitchPrompt();
        }
    }

    private void OnShowPrompt(PromptData promptData)
    {
        TitleText.text = promptData.Title;
        ContentText.SetText(promptData.Content);
        mContainer["CancelBtn"].Active = promptData.CanCancel;
        if (Tweener != null)
        {
            Tweener.PlayForward();
        }
        else
        {
            // The first prompt builds the tween, moving the root to (0, -500) over 0.2 seconds;
            // auto-kill is off so later prompts replay it with PlayForward.
            Tweener = mRootTransform.DOAnchorPos(new Vector2(0f, -500f), 0.2f).OnComplete(() =>
            {
                mCanClick = true;
            });

            Tweener.OnRewind(() =>
            {
                var data = mDataQueue.Dequeue();
                // The locks are released before the callback runs, so a callback that calls
                // ShowPrompt sees an empty queue and starts a new prompt.
                if (mDataQueue.Count == 0)
                {
                    blockImage.enabled = false;
                    SingletonMonoBehaviour<TimeModel>.Instance.TimeStop--;
                    GameTempValue.GameSpeedHotKeyLock--;
                    GameTempValue.EscKeyLock--;
                    if (CanInvoke)
                    {
                        data.Callback?.Invoke();
                    }

                    RecycleData(data);
                }
                else
                {
                    // The next prompt starts showing before the finished prompt's callback runs,
                    // and the data is recycled only after that call.
                    OnShowPrompt(mDataQueue.Peek());
                    if (CanInvoke)
                    {
                        data.Callback?.Invoke();
                    }

                    RecycleData(data);
                }
            });
            Tweener.SetAutoKill(false);
        }
    }

    private void OnSwitchPrompt()
    {
        mCanClick = false;
        // Tweener is set here, since mCanClick only becomes true in its OnComplete handler.
        Tweener.PlayBackwards();
    }
}
