/*
 * Shows the player's collected recipes for one recipe type, grouped under collapsible sub-type
 * headers, and returns the chosen recipe and craft amount through a callback. Show reads the type
 * and callback from its arguments, clears the detail area and builds one header toggle per
 * sub-type. Turning a header on fills its nested list with matching recipes, and selecting a
 * recipe there fills the detail area through UpdateRecipeInfo. The amount buttons rewrite the
 * input field and re-run UpdateRecipeInfo, so material totals follow the amount. Confirm clamps
 * the amount, invokes the callback and closes the panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelSelectRecipe : PanelBase
{
    public ItemList TypeList;
    public ItemList PropertyList;
    public ItemList MaterialList;
    /// <summary>
    /// One nested list per sub-type header, in the same order as the type's SubItemTypeList, so
    /// header closures can find their list by index.
    /// </summary>
    public List<ItemList> SubTypeList;
    public TMP_InputField AmountInputField;
    public TextMeshProUGUI RequiredLevelText;

    /// <summary>
    /// Receives the recipe ID and the amount; set by Show and cleared by Hide.
    /// </summary>
    private Action<int, int> Callback;
    /// <summary>
    /// IDs of the collected recipes for the current type; while it is null, ShowRecipeList adds no
    /// entries.
    /// </summary>
    private List<int> RecipeList;
    /// <summary>
    /// The recipe whose details are shown; null means nothing is selected, and the amount and
    /// confirm buttons then do nothing.
    /// </summary>
    private RecipeInfo SelectedRecipe;


    /// <summary>
    /// Hierarchy paths used as keys for mContainer lookups.
    /// </summary>
    private class UIs
    {
        public const string InfoTitle = "root/bg/ContentRoot/InfoTitle";
        public const string Desc = "root/bg/ContentRoot/Desc";
        public const string ConfirmBtn = "root/bg/ContentRoot/ConfirmBtn";
        public const string CloseBtn = "root/bg/CloseBtn";
        public const string IncreaseBtn = "root/bg/ContentRoot/AmountInputField/IncreaseBtn";
        public const string ReduceBtn = "root/bg/ContentRoot/AmountInputField/ReduceBtn";
    }

    /// <summary>
    /// Lists are prepared and buttons bound once here, so the handlers stay attached across every
    /// later Show.
    /// </summary>
    public override void Init(params object[] args)
    {
        TypeList.Init();
        PropertyList.Init();
        MaterialList.Init();
        mDecorationItemList.Init();
        mContainer[UIs.ConfirmBtn].SetButtonOnClick(OnConfirmBtn);
        mContainer[UIs.CloseBtn].SetButtonOnClick(OnCloseBtn);
        mContainer[UIs.IncreaseBtn].SetButtonOnClick(OnIncreaseBtn);
        mContainer[UIs.ReduceBtn].SetButtonOnClick(OnReduceBtn);
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        // args[0] must be the recipe type as an int and args[1] an Action<int,int>; either cast
        // throws otherwise.
        mRecipeType = (int)args[0];
        mRecipeTypeInfo = SingletonMonoBehaviour<RecipeModel>.Instance.GetRecipeTypeInfo(mRecipeType);
        RecipeList = SingletonMonoBehaviour<RecipeModel>.Instance.GetCollectedRecipeList(mRecipeType);

        Callback = (Action<int, int>)args[1];
        // Clearing before the headers are rebuilt keeps a previous selection from staying visible
        // while every header starts collapsed.
        ClearInfo();
        InitTypeList(mRecipeType);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        RecipeList = null;
        SelectedRecipe = null;
        Callback = null;
    }

    private void ClearInfo()
    {
        SelectedRecipe = null;
        mContainer[UIs.InfoTitle].TextMeshProUGUI.text = string.Empty;
        mContainer[UIs.Desc].TextMeshProUGUI.text = string.Empty;
        PropertyList.Clear();
        MaterialList.Clear();
        // The amount resets to "1", the text that UpdateRecipeInfo later parses.
        AmountInputField.text = "1";
        RequiredLevelText.text = string.Empty;
    }

    private void InitTypeList(int recipeType)
    {
        RecipeTypeInfo recipeTypeInfo = SingletonMonoBehaviour<RecipeModel>.Instance.GetRecipeTypeInfo(recipeType);
        TypeList.Clear();
        // The list is replaced and refilled in the same order as the header items created below,
        // keeping index i matched to the i-th header.
        SubTypeList = new List<ItemList>();
        for (int i = 0; i < recipeTypeInfo.SubItemTypeList.Count; i++)
        {
            // A per-iteration copy, so each listener closure keeps its own header index.
            int index = i;
            int subType = recipeTypeInfo.SubItemTypeList[i];

            SubItemTypeInfo subItemTypeInfo = SingletonMonoBehaviour<ItemModel>.Instance.mGameData.SubItemTypeInfoList[subType];
            var item = TypeList.InstantiateItem();
            TransformContainer container = mContainer[item];
            var subTypeItemList = container.ItemList;
            SubTypeList.Add(subTypeItemList);
            subTypeItemList.Init();

            container["TypeToggle/TypeName"].TextMeshProUGUI.text = Singleton<LocalizationManager>.Instance.GetText(subItemTypeInfo.NameID);
            var typeToggle = container["TypeToggle"].Toggle;
            // Old listeners are removed before isOn is reset, so resetting a reused toggle cannot
            // fire a stale handler; the new listener is added only afterwards.
            typeToggle.onValueChanged.RemoveAllListeners();
            typeToggle.isOn = false;
            // An arrow rotated 90 degrees marks a collapsed header, and zero rotation marks an
            // expanded one.
            container["Arrow"].rectTransform.eulerAngles = new Vector3(0, 0, 90);
            typeToggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    container["Arrow"].rectTransform.eulerAngles = Vector3.zero;
                    ShowRecipeList(index);
                }
                else
                {
                    container["Arrow"].rectTransform.eulerAngles = new Vector3(0, 0, 90);
                    SubTypeList[index].Clear();
                    // Collapsing a header clears the detail area only when the selected recipe's
                    // item belongs to this sub-type; a selection under another header stays.
                    if (SelectedRecipe != null && SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(SelectedRecipe.ItemInfoID).SubType == subType)
                    {
                        ClearInfo();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Walks every collected recipe ID and adds an entry only when the recipe's item SubType
    /// matches the header at index; for items with sub-types 3, 5, 3 under header sub-type 3, two
    /// entries appear.
    /// </summary>
    private void ShowRecipeList(int index)
    {
        ItemList subItemList = SubTypeList[index];
        if (RecipeList != null)
        {
            int subType = mRecipeTypeInfo.SubItemTypeList[index];
            //进行数据的筛选
            foreach (int recipeID in RecipeList)
            {
                RecipeInfo recipeInfo = SingletonMonoBehaviour<RecipeModel>.Instance.GetRecipeInfoByID(recipeID);
                ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(recipeInfo.ItemInfoID);
                if (itemInfo.SubType != subType)
                {
                    continue;
                }
                var item = subItemList.InstantiateItem(-1,false);
                TransformContainer container = mContainer[item];
                container.Toggle.onValueChanged.RemoveAllListeners();
                container.Toggle.isOn = false;
                container["ItemName"].TextMeshProUGUI.text = itemInfo.GetName();
                // Only switching on reacts; switching off leaves the details until another recipe
                // is picked or the header collapses.
                container.Toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        UpdateRecipeInfo(recipeInfo);
                    }
                });
                container.Active = true;
            }
        }
    }

    /// <summary>
    /// Given a recipe other than the current one, it selects it and resets the amount to 1; called
    /// with no argument by the amount buttons, it keeps the selection and amount and re-renders
    /// everything. SelectedRecipe must be non-null past the first block.
    /// </summary>
    private void UpdateRecipeInfo(RecipeInfo recipeInfo = null)
    {
        if (recipeInfo != null && SelectedRecipe != recipeInfo)
        {
            SelectedRecipe = recipeInfo;
            AmountInputField.text = "1";
        }
        ItemInfo itemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(SelectedRecipe.ItemInfoID);
        mContainer[UIs.InfoTitle].TextMeshProUGUI.text = itemInfo.GetName();
        mContainer[UIs.Desc].TextMeshProUGUI.text = itemInfo.GetDesc();
        PropertyList.Clear();
        string extraInfo;
        // The property list is rebuilt with a single entry holding the item's extra detail text.
        mContainer[PropertyList.InstantiateItem()].TextMeshProUGUI.text = itemInfo.GetExtraDetail(out extraInfo);
        MaterialList.Clear();
        // The field text must parse as an integer here; the buttons and resets write only integer
        // text.
        int amount = int.Parse(AmountInputField.text);
        foreach (var pair in SelectedRecipe.Materials)
        {
            var item = MaterialList.InstantiateItem();
            TransformContainer container = mContainer[item];
            ItemInfo materialItemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(pair.Key);
            int haveAmount = SingletonMonoBehaviour<ItemModel>.Instance.GetInventoryItemAmount(pair.Key);
            // The per-unit cost scales with the amount: a cost of 2 at amount 10 needs 20.
            int consume = pair.Value * amount;
            using (Zstring.Block())
            {
                // Above 999 owned, a fixed marker replaces the owned count, and no shortage colour
                // is applied.
                if (haveAmount > 999)
                {
                    container.TextMeshProUGUI.SetText(Zstring.Format("{0}  */{1}", materialItemInfo.GetName(), consume));
                }
                else
                {
                    // Red when the owned amount is short of the scaled total: owning 5 of a
                    // cost-3 material at amount 4 shows 5/12 in red.
                    if (haveAmount < consume)
                    {
                        container.TextMeshProUGUI.SetText(Zstring.Format("{0}  <color=#ff0000>{1}</color>/{2}", materialItemInfo.GetName(), haveAmount, consume));
                    }
                    else
                    {
                        container.TextMeshProUGUI.SetText(Zstring.Format("{0}  {1}/{2}", materialItemInfo.GetName(), haveAmount, consume));
                    }
                }
            }
        }
        var recipeRelyDecorations = SelectedRecipe.RelyDecorations;
        // The decoration section appears only when the recipe lists at least one required
        // decoration, rebuilt with one name per ID; otherwise it is hidden.
        if (recipeRelyDecorations != null && recipeRelyDecorations.Count > 0)
        {
            mContainer["DecorationRoot"].Active = true;
            mDecorationItemList.Clear();
            for (int i = 0;i < recipeRelyDecorations.Count;i++)
            {
                var item = mDecorationItemList.InstantiateItem();
                TransformContainer container = mContainer[item];

                ItemInfo materialItemInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(recipeRelyDecorations[i]);
                container.TextMeshProUGUI.text = materialItemInfo.GetName();
            }
        }
        else
        {
            mContainer["DecorationRoot"].Active = false;
        }

        // The required-level line goes from the recipe's type to that type's skill, then pairs the
        // localized skill name with the recipe's required level in a pooled StringBuilder that is
        // recycled after use.
        var recipeType = SingletonMonoBehaviour<RecipeModel>.Instance.GetRecipeTypeInfo(SelectedRecipe.RecipeType);
        SkillInfo skillInfo = SingletonMonoBehaviour<SkillModel>.Instance.GetSkillInfoByID((int)recipeType.Skill);
        string levelText = Singleton<LocalizationManager>.Instance.GetText(skillInfo.NameID);

        var sb = Custom.Util.GetStringBuilder();
        sb.AppendFormat("{0}要求：{1}", levelText, SelectedRecipe.RequiredSkillLevel);

        RequiredLevelText.text = sb.ToString();
        Custom.Util.RecycleStringBuiler(sb);
    }

    /// <summary>
    /// A failed parse yields 0, so bad text becomes 1; the result is capped at 999, so 999 stays
    /// 999.
    /// </summary>
    private void OnIncreaseBtn()
    {
        if (SelectedRecipe == null)
        {
            return;
        }
        int.TryParse(AmountInputField.text, out int amount);
        amount += 1;
        int max = 999;
        if (amount > max)
        {
            amount = max;
        }
        AmountInputField.text = amount.ToString();
        UpdateRecipeInfo();
    }

    /// <summary>
    /// The result never drops below 1: from 1, or from bad text (0 minus 1), it becomes 1.
    /// </summary>
    private void OnReduceBtn()
    {
        if (SelectedRecipe == null)
        {
            return;
        }
        int.TryParse(AmountInputField.text, out int amount);
        amount -= 1;
        if (amount <= 0)
        {
            amount = 1;
        }
        AmountInputField.text = amount.ToString();
        UpdateRecipeInfo();
    }

    /// <summary>
    /// Unparsable text or values below 1 send 1, and values above 999 send 999; the callback runs
    /// before the panel closes.
    /// </summary>
    public void OnConfirmBtn()
    {
        if (SelectedRecipe != null)
        {
            int amount;
            if (!int.TryParse(AmountInputField.text, out amount) || amount < 1)
            {
                amount = 1;
            }
            Callback(SelectedRecipe.ID, Mathf.Min(amount, 999));
            SingletonMonoBehaviour<UIManager>.Instance.Close(this);
        }
    }

    public void OnCloseBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Close(this);
    }

    public ItemList mDecorationItemList;
    /// <summary>
    /// Set by Show; ShowRecipeList reads sub-types from mRecipeTypeInfo, which comes from the same
    /// type that InitTypeList builds the headers from, so header indices match.
    /// </summary>
    private int mRecipeType;
    private RecipeTypeInfo mRecipeTypeInfo;
}
