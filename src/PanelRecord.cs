/*
 * Keeps a scrolling message log of at most 60 rows. Show clears the log and subscribes to record,
 * message and masker events; Hide unsubscribes. AddRecord formats a title and body, then passes
 * the text to AddMessage. AddMessage either appends a new row stacked under the previous one or,
 * once 60 rows exist, reuses the oldest row as the newest and restacks them all. mMsgHead and
 * mMsgTail track the oldest row and the row that receives the latest message.
 */
using Custom;
using UnityEngine;
using UnityEngine.UI;

public class PanelRecord : PanelBase
{
    private ItemList mRecordItemList;
    private ScrollRect mMsgScrollRect;

    private int mMsgHead;
    private int mMsgTail;

    /// <summary>
    /// Title followed by the message body, indented by 6em using TextMeshPro rich text.
    /// </summary>
    private const string RecordFormat = "{0}<indent=6em>{1}</indent>";

    public override void Init(params object[] args)
    {
        mRecordItemList = mContainer["RecordItemList"].ItemList;
        mRecordItemList.Init(null);

        mMsgScrollRect = mContainer["RecordScrollView"].ScrollRect;
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        mRecordItemList.Clear(true);

        EventDispatcher.AddListener<string, string, string>("Record.AddRecord", AddRecord);
        EventDispatcher.AddListener<string, string>("Map.AddMessage", AddMessage);
        EventDispatcher.AddListener<System.Action>("ShowMasker", ShowMasker);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<string, string, string>("Record.AddRecord", AddRecord);
        EventDispatcher.RemoveListener<string, string>("Map.AddMessage", AddMessage);
        EventDispatcher.RemoveListener<System.Action>("ShowMasker", ShowMasker);
    }

    private void ShowMasker(System.Action callback)
    {
        RectTransform rect = mContainer["RecordRoot"].rectTransform;
        UIManager.Instance.AddMasker(rect, callback); 
    }

    private void AddRecord(string colorCode, string title, string msg)
    {
        // The builder comes from a shared pool and goes back to it, so it is recycled only after
        // ToString has copied its text out.
        var builder = Custom.Util.GetStringBuilder();
        builder.AppendFormat(RecordFormat, title, msg);
        AddMessage(colorCode, builder.ToString());
        Custom.Util.RecycleStringBuiler(builder);
    }

    public void AddMessage(string color, string msg)
    {
        if (string.IsNullOrEmpty(color) == false)
        {
            // A non-empty color wraps the whole message in a TextMeshPro color tag.
            msg = string.Format("<color={0}>{1}</color>", color, msg);
        }

        // Top offset of the first row; after stacking, gap holds the y position of the row that
        // receives the message.
        float gap = -5f;
        TransformContainer container;
        if (mRecordItemList.Count == 60)
        {
            // Ring-buffer step: the oldest row becomes the tail that will hold the new message,
            // and head moves to the next-oldest row, wrapping at the row count.
            mMsgTail = mMsgHead++;
            if (mMsgHead == mRecordItemList.Count)
            {
                mMsgHead = 0;
            }

            int end = mMsgHead + mRecordItemList.Count;

            RectTransform preTrans = null;
            // Restacks all rows from oldest to newest, wrapping the index. Example: with head 0,
            // tail becomes 0 and head becomes 1, so rows are laid out 1 to 59 and then 0 at the
            // bottom.
            for (int index = mMsgHead; index < end; index++)
            {
                int realIndex = index;
                if (index >= mRecordItemList.Count)
                {
                    realIndex -= mRecordItemList.Count;
                }

                TransformContainer itemContainer = mContainer[mRecordItemList.GetItem(realIndex)];
                if (preTrans != null)
                {
                    // Each row sits 2 units below the bottom edge of the row above it.
                    gap = preTrans.anchoredPosition.y - preTrans.rect.height - 2;
                }
                itemContainer.rectTransform.anchoredPosition = new Vector2(0, gap);
                preTrans = itemContainer.rectTransform;
            }

            container = mContainer[mRecordItemList.GetItem(mMsgTail)];
        }
        else
        {
            container = mContainer[mRecordItemList.InstantiateItem(-1,false)];
            mMsgHead = 0;
            // Before the limit is reached, rows are in creation order, so the new row is the last
            // one and is placed under row Count-2.
            mMsgTail = mRecordItemList.Count - 1;
            if (mMsgTail > 0)
            {
                RectTransform rect = mRecordItemList.GetItem(mMsgTail - 1) as RectTransform;
                gap = rect.anchoredPosition.y - rect.rect.height - 2;
            }

            container.rectTransform.anchoredPosition = new Vector2(0, gap);
        }

        container.TextMeshProUGUI.SetText(msg);
        container.rectTransform.sizeDelta = new Vector2(container.rectTransform.sizeDelta.x, container.TextMeshProUGUI.preferredHeight);
        RectTransform size = mRecordItemList.transform as RectTransform;
        // Content height is set to reach the new row's bottom plus a 5-unit margin, and then the
        // scroll view jumps to the bottom.
        size.sizeDelta = new Vector2(0, -gap + container.rectTransform.sizeDelta.y + 5);

        mMsgScrollRect.verticalNormalizedPosition = 0;
        container.Active = true;
    }
}
