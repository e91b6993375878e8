/*
 * Lets the user build an ordered list of character info IDs from all known entries, then hand it
 * to a callback. The selectable list shows every entry from CharacterModel with a select button,
 * and the selected list mirrors mSelectedChrInfoList with delete buttons. Show reads the callback
 * and an optional maximum count and sizes both dynamic lists. OnSelectBtn adds unique IDs up to
 * the maximum, and OnDeleteBtn removes one by its current row position. OK passes the list to the
 * callback only when it is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelSelectCharacterInfo : PanelBase
{
    private ItemList mSelectableList;
    private ItemList mSelectedList;
    /// <summary>
    /// Ordered selected IDs, where row i of the selected list shows entry i. The callback receives
    /// this same list object, and Hide clears it.
    /// </summary>
    private List<string> mSelectedChrInfoList;
    private List<CharacterInfo> mChrInfoList;
    // args 0
    private System.Action<List<string>> mCallback;
    // args 1
    private int mMaxCount = int.MaxValue;

    public override void Init(params object[] args)
    {
        mSelectedChrInfoList = new List<string>();
        mSelectableList = mContainer["SelectableScrollRect"]["ChrInfoList"].ItemList;
        mSelectableList.Init(InitSelectableItem);

        mSelectedList = mContainer["SelectedScrollRect"]["ChrInfoList"].ItemList;
        mSelectedList.Init(InitSelectedItem);

        mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // Reset on every Show so that a limit from an earlier opening does not carry over when
        // args[1] is absent.
        mMaxCount = int.MaxValue;
        mCallback = args[0] as System.Action<List<string>>;
        if (args.Length > 1)
        {
            mMaxCount = (int)args[1];
        }
        
        mChrInfoList = CharacterModel.Instance.GetAllChrInfoList();
        mSelectableList.SetDynamicTotalCount(mChrInfoList.Count);
        mSelectedList.SetDynamicTotalCount(0);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        mCallback = null;
        mSelectedChrInfoList.Clear();
    }

    // 11.可选列表(列表内容：角色信息的名称，描述，选中按钮)
    private void InitSelectableItem(Transform trans, int index)
    {
        var container = mContainer[trans];
        var chrInfo = mChrInfoList[index];

        container["Name"].Text.text = $"{chrInfo.ID}-{chrInfo.GetName()}";
        container["Comment"].Text.text = $"注释：{chrInfo.Comment}";
        container["SelectBtn"].SetButtonOnClick(() => OnSelectBtn(chrInfo.ID));
    }

    // 点击选中按钮
    private void OnSelectBtn(string id)
    {
        // Duplicate and over-limit clicks are ignored; with a max of 2 and two IDs already chosen,
        // a third click does nothing.
        if (mSelectedChrInfoList.Count < mMaxCount && !mSelectedChrInfoList.Contains(id))
        {
            mSelectedChrInfoList.Add(id);
            mSelectedList.SetDynamicTotalCount(mSelectedChrInfoList.Count);
        }
    }

    // 12.已选列表(列表内容：角色信息的名称，描述，删除按钮)
    private void InitSelectedItem(Transform trans, int index)
    {
        var container = mContainer[trans];
        var chrInfo = CharacterModel.Instance.GetChrInfoByID(mSelectedChrInfoList[index]);

        container["Name"].Text.text = $"{chrInfo.ID}-{chrInfo.GetName()}";
        container["Comment"].Text.text = $"注释：{chrInfo.Comment}";
        container["DeleteBtn"].SetButtonOnClick(() => OnDeleteBtn(trans));
    }

    // 点击删除按钮
    private void OnDeleteBtn(Transform trans)
    {
        // The index is looked up from the transform at click time, because earlier deletions shift
        // the row positions.
        int index = mSelectedList.FindItem(trans);
        mSelectedChrInfoList.RemoveAt(index);
        mSelectedList.RemoveDynamicItem(index);
    }

    // 有默认的关闭按钮 13.关闭按钮
    public void OnCloseBtnClick()
    {
        UIManager.Instance.Close(this);
    }

    // 14.确认按钮
    public void OnOKBtnClick()
    {
        // With nothing selected, OK does nothing and the panel stays open.
        if (mSelectedChrInfoList.Count > 0)
        {
            mCallback(mSelectedChrInfoList);
            UIManager.Instance.Close(this);
        }
    }
}
