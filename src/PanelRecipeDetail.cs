/*
 * Shows one recipe: the produced item's name, each required material with owned versus needed
 * amounts, and any decorations the recipe depends on. Init binds the two item lists once. Show
 * looks up the recipe from the ID in args[0] and rebuilds both lists through ShowInfoDetail.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelRecipeDetail:PanelBase
{
    private RecipeInfo mRecipeInfo;
    private ItemList mMaterialList;
    private ItemList mDecorationList;

    public override void Init(params object[] args)
    {
        mMaterialList = mContainer["MaterialList"].ItemList;
        mMaterialList.Init(null);
        mDecorationList = mContainer["DecorationList"].ItemList;
        mDecorationList.Init(null);
    }

    public override void Show(params object[] args)
    {
        int id = (int)args[0];

        mRecipeInfo = RecipeModel.Instance.GetRecipeInfoByID(id);
        ShowInfoDetail();
    }

    public override void UnInit()
    {

    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        mRecipeInfo = null;
    }

    private void ShowInfoDetail()
    {
        ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(mRecipeInfo.ItemInfoID);

        mContainer["NameText"].TextMeshProUGUI.text = itemInfo.GetName();

        // Rows from the previously shown recipe are cleared before new ones are created.
        mMaterialList.Clear(true);
        Dictionary<string, int>.Enumerator materialEnum = mRecipeInfo.Materials.GetEnumerator();
        while (materialEnum.MoveNext())
        {
            // One row per material entry; its text is built from the material's name, the
            // inventory amount and the required amount.
            TransformContainer container = mContainer[mMaterialList.InstantiateItem(-1, true)];
            string materialInfoID = materialEnum.Current.Key;
            int materialAmount = materialEnum.Current.Value;
            ItemInfo materialInfo = ItemModel.Instance.GetItemInfoByID(materialInfoID);
            int have = ItemModel.Instance.GetInventoryItemAmount(materialInfo.ID);
            using (Zstring.Block())
            {
                // Example: needing 5 and holding 3 gives "Name 3/5" with the 3 wrapped in a red
                // color tag; holding 5 or more leaves the number uncolored.
                if (have >= materialAmount)
                {
                    container.TextMeshProUGUI.SetText(Zstring.Format("{0} {1}/{2}", materialInfo.GetName(), have, materialAmount));
                }
                else
                {
                    container.TextMeshProUGUI.SetText(Zstring.Format("{0} <color=#FF4F4F>{1}</color>/{2}", materialInfo.GetName(), have, materialAmount));
                }
            }
        }

        // A null or empty decoration list hides the whole list object; otherwise the list is
        // shown, cleared and refilled.
        if (mRecipeInfo.RelyDecorations != null && mRecipeInfo.RelyDecorations.Count > 0)
        {
            mDecorationList.gameObject.SetActive(true);
            mDecorationList.Clear(true);

            for (int i = 0; i < mRecipeInfo.RelyDecorations.Count; i++)
            {
                string decorationID = mRecipeInfo.RelyDecorations[i];
                ItemInfo decorationInfo = ItemModel.Instance.GetItemInfoByID(decorationID);
                // Decoration IDs with no item info are skipped rather than shown as blank rows.
                if (decorationInfo != null)
                {
                    TransformContainer container = mContainer[mDecorationList.InstantiateItem(-1, true)];
                    container.TextMeshProUGUI.SetText(decorationInfo.GetName());
                }
            }
        }
        else
        {
            mDecorationList.gameObject.SetActive(false);
        }
    }
}
