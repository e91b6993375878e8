/*
 * Runs the production page inside a building panel and uses that panel's TransformContainer,
 * handed over in Init, instead of owning one. Show caches the building's ProduceData, builds the
 * product queue and worker lists, and subscribes to three Produce events. Hide unsubscribes and
 * clears the cached data, so the list methods work only between Show and Hide. Events carry a
 * building ID, and rows are rebuilt only for this building. Queue edits rebuild the product list
 * at once, while worker changes arrive through the events.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The production page of a workshop: the queue of products (add through the recipe screen,
/// move, remove) and the workers (dispatch, rest) with what each one makes.
/// </summary>
public class PanelProduce : MonoBehaviour
{
    private TransformContainer mContainer;
    private int mBuildingID;
    private ProduceData mProduceData;
    private ItemList mProductList;
    private ItemList mWorkerList;

    public void Init(PanelBase panelBase)
    {
        // Element names are looked up in the owning panel's container.
        mContainer = panelBase.Container;
        mProductList = mContainer["ProductList"].ItemList;
        mProductList.Init();
        mWorkerList = mContainer["WorkerList"].ItemList;
        mWorkerList.Init();
        mContainer["AddProductBtn"].SetButtonOnClick(OnAddProductBtn);
        mContainer["ProduceDispatchBtn"].SetButtonOnClick(OnDispatchBtn);
    }

    public void UnInit()
    {
    }

    public void Show(params object[] args)
    {
        mBuildingID = (int)args[0];
        // The data is cached until Hide; the queue and worker methods read it instead of asking
        // ProduceModel again.
        mProduceData = ProduceModel.Instance.GetProduceData(mBuildingID);
        UpdateProductList(mBuildingID);
        UpdateWorkerList(mBuildingID);
        EventDispatcher.AddListener<int>("Produce.UpdateProductList", UpdateProductList);
        EventDispatcher.AddListener<int>("Produce.UpdateProducingList", UpdateWorkerList);
        EventDispatcher.AddListener<int, int>("Produce.UpdateWorkerItem", OnUpdateWorker);
    }

    public void Hide()
    {
        EventDispatcher.RemoveListener<int>("Produce.UpdateProductList", UpdateProductList);
        EventDispatcher.RemoveListener<int>("Produce.UpdateProducingList", UpdateWorkerList);
        EventDispatcher.RemoveListener<int, int>("Produce.UpdateWorkerItem", OnUpdateWorker);
        mProduceData = null;
    }

    private void UpdateProductList(int buildingID)
    {
        // Events carry a building ID, and calls for another building leave this page unchanged.
        if (buildingID != mBuildingID)
        {
            return;
        }
        mProductList.Clear(true);
        for (int i = 0; i < mProduceData.ProductList.Count; i++)
        {
            // Each row captures its own index. After a move or removal the list is rebuilt so the
            // indices match the new order.
            int index = i;
            PendingProduct product = mProduceData.ProductList[i];
            RecipeInfo recipeInfo = RecipeModel.Instance.GetRecipeInfoByID(product.RecipeID);
            TransformContainer container = mContainer[mProductList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = ItemModel.Instance.GetItemInfoByID(recipeInfo.ItemInfoID).GetName();
            // A repeating product shows ∞ instead of its planned amount.
            container["Amount"].TextMeshProUGUI.text = product.Repeat ? "∞" : product.PlannedAmount.ToString();
            container["UpBtn"].SetButtonOnClick(() => { mProduceData.ProductUp(index); UpdateProductList(mBuildingID); });
            container["DownBtn"].SetButtonOnClick(() => { mProduceData.ProductDown(index); UpdateProductList(mBuildingID); });
            container["RemoveBtn"].SetButtonOnClick(() => { mProduceData.RemoveProduct(index); UpdateProductList(mBuildingID); });
        }
    }

    private void UpdateWorkerList(int buildingID)
    {
        if (buildingID != mBuildingID)
        {
            return;
        }
        mWorkerList.Clear(true);
        for (int i = 0; i < mProduceData.WorkerChrList.Count; i++)
        {
            int chrID = mProduceData.WorkerChrList[i];
            TransformContainer container = mContainer[mWorkerList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = CharacterModel.Instance.GetChrByID(chrID).GetName();
            container["Status"].TextMeshProUGUI.text = ProduceModel.Instance.GetDispatchName(mBuildingID, chrID);
            // Rest does not rebuild the rows here; the list follows the Produce events.
            container["RestBtn"].SetButtonOnClick(() => ProduceModel.Instance.UnScheduleChr(mBuildingID, chrID));
        }
    }

    private void OnUpdateWorker(int buildingID, int chrID)
    {
        // The character ID is ignored, and the whole list for the building is rebuilt.
        UpdateWorkerList(buildingID);
    }

    /// <summary>
    /// Queues the chosen recipe and amount, unless the queue is full.
    /// </summary>
    private void OnAddProductBtn()
    {
        // A full queue opens no picker and gives no message: for example, with a limit of 5 and 5
        // products queued.
        if (mProduceData.ProductList.Count >= ProduceModel.Instance.MaxCountPerQueue)
        {
            return;
        }
        BuildingData buildingData = BuildingModel.Instance.GetBuildingDataByID(mBuildingID);
        // The building's recipe type is looked up through its info and passed to the recipe
        // picker.
        int recipeType = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID).RecipeType;
        System.Action<int, int> callback = (recipeID, amount) =>
        {
            // The picker's recipe ID and amount go straight into the queue, then the rows are
            // rebuilt.
            mProduceData.AddProduct(recipeID, amount);
            UpdateProductList(mBuildingID);
        };
        UIManager.Instance.OpenUnique(PanelEnum.SelectRecipe, recipeType, callback);
    }

    private void OnDispatchBtn()
    {
        BuildingData buildingData = BuildingModel.Instance.GetBuildingDataByID(mBuildingID);
        int recipeType = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID).RecipeType;
        // The dispatch type of the building's recipe type decides who is flagged: characters whose
        // CanWork fails for it get the ban text.
        int dispatch = (int)RecipeModel.Instance.GetRecipeTypeInfo(recipeType).Dispatch;
        System.Func<int, string> flagText = chrID =>
            CharacterModel.Instance.GetChrByID(chrID).CanWork(dispatch) ? string.Empty : LocalizationManager.Instance.GetText(ConstText.BanWork);
        System.Action<List<int>> callback = chrIDList =>
        {
            for (int i = 0; i < chrIDList.Count; i++)
            {
                ProduceModel.Instance.ScheduleChr(mBuildingID, chrIDList[i]);
            }
        };
        // int.MaxValue is passed as in the hall. Each character returned is scheduled at this
        // building, and the picker sorts by ascending ID.
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, int.MaxValue, callback, flagText, (System.Comparison<int>)((a, b) => a.CompareTo(b)), true);
    }
}
