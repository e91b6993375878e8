/*
 * Drives a building's forging screen over one SmithyData record, fetched by building ID in Show.
 * Choosing a smith opens the character selector and schedules the chosen members through
 * SmithyModel. Adding a material consumes one inventory unit and raises the record's perfect value
 * and weapon stats; this is refused once the fire is lit. Lighting, operations and finishing all
 * require a smith. Operations and finishing go to SmithyModel, which reports back through the
 * Smithy.* events that Show subscribes and Hide removes; these events update the message, parts,
 * stamina, temperature, coal and naming root. Hide nulls the record, so every handler relies on
 * Show having run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The smithy: the smith, the weapon to make, the materials put into the forge from the
/// inventory, lighting the fire, the forging operations of the smithy data (coal, blast, cooldown,
/// forge ...), finishing, and naming the weapon made.
/// </summary>
public class PanelSmithy : PanelBase
{
    /// <summary>
    /// The display names and the child transform names pair up by index. Both arrays go to
    /// PanelBuildingRoot in Show.
    /// </summary>
    private string[] ContentRootNames = { "介绍", "锻造" };
    private string[] ContentRootTransNames = { "SummaryRoot", "MainRoot" };

    private int mBuildingID;
    private SmithyData mSmithyData;
    private ItemList mEquipTypeList;
    private ItemList mMaterialList;
    private ItemList mOperationList;
    private ItemList mPartList;

    public override void Init(params object[] args)
    {
        mEquipTypeList = mContainer["EquipTypeList"].ItemList;
        mEquipTypeList.Init();
        mMaterialList = mContainer["MaterialList"].ItemList;
        mMaterialList.Init();
        mOperationList = mContainer["OperationList"].ItemList;
        mOperationList.Init();
        mPartList = mContainer["PartList"].ItemList;
        mPartList.Init();
        mContainer["SmithBtn"].SetButtonOnClick(OnSmithBtn);
        mContainer["FireBtn"].SetButtonOnClick(OnFireBtn);
        mContainer["FinishBtn"].SetButtonOnClick(OnFinishBtn);
        mContainer["OverBtn"].SetButtonOnClick(OnOverBtn);

        // Operation buttons are built once, in Init. Each click passes its own OperationMap key,
        // held in a local copied for that button.
        foreach (var pair in SmithyModel.Instance.mGameData.OperationMap)
        {
            string operationName = pair.Key;
            TransformContainer container = mContainer[mOperationList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(pair.Value.NameID);
            container.SetButtonOnClick(() => OnOperationBtn(operationName));
        }
        // The three parts of the blade: top, middle and bottom.
        for (int i = 0; i < 3; i++)
        {
            // These rows are never cleared. UpdateParts reads them by index 0 to 2, matched to
            // PartValues[0] to PartValues[2].
            mPartList.InstantiateItem();
        }
    }

    public override void UnInit()
    {
    }

    public override void Show(params object[] args)
    {
        mBuildingID = (int)args[0];
        mSmithyData = SmithyModel.Instance.GetSmithyData(mBuildingID);
        // The building root is set up on every Show with this panel and building, and Hide
        // un-inits it.
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().Init(this, mBuildingID, ContentRootNames, ContentRootTransNames);
        mContainer["MessageText"].TextMeshProUGUI.text = string.Empty;
        UpdateEquipTypeList();
        UpdateSmithy();
        // Hide removes each of these listeners with the same delegate. Both message events end in
        // DisplayMessage.
        EventDispatcher.AddListener<string, string>("Smithy.DisplayMessage", DisplayMessage);
        EventDispatcher.AddListener<string, string>("Smithy.DisplayHyperLinkMessage", DisplayMessage);
        EventDispatcher.AddListener("Smithy.Reset", UpdateSmithy);
        EventDispatcher.AddListener("Smithy.ShowEditRoot", OnShowEditRoot);
        EventDispatcher.AddListener<int, int>("Smithy.UpdatePart", OnUpdatePart);
        EventDispatcher.AddListener("Smithy.UpdateStamina", UpdateStamina);
        EventDispatcher.AddListener("Smithy.UpdateTemperature", UpdateTemperature);
        EventDispatcher.AddListener("Smithy.UpdateCoalInventory", UpdateCoal);
    }

    public override void Refresh(params object[] args)
    {
    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<string, string>("Smithy.DisplayMessage", DisplayMessage);
        EventDispatcher.RemoveListener<string, string>("Smithy.DisplayHyperLinkMessage", DisplayMessage);
        EventDispatcher.RemoveListener("Smithy.Reset", UpdateSmithy);
        EventDispatcher.RemoveListener("Smithy.ShowEditRoot", OnShowEditRoot);
        EventDispatcher.RemoveListener<int, int>("Smithy.UpdatePart", OnUpdatePart);
        EventDispatcher.RemoveListener("Smithy.UpdateStamina", UpdateStamina);
        EventDispatcher.RemoveListener("Smithy.UpdateTemperature", UpdateTemperature);
        EventDispatcher.RemoveListener("Smithy.UpdateCoalInventory", UpdateCoal);
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();
        mSmithyData = null;
    }

    private void DisplayMessage(string color, string text)
    {
        // An empty color gives plain text. A color of "#ffff00" with text T gives
        // "<color=#ffff00>T</color>", a TextMeshPro rich-text tag.
        mContainer["MessageText"].TextMeshProUGUI.text = string.IsNullOrEmpty(color) ? text : $"<color={color}>{text}</color>";
    }

    private void UpdateSmithy()
    {
        Character chr = CharacterModel.Instance.GetChrByID(mSmithyData.ChrID);
        // When GetChrByID finds no character, the fallback label is shown.
        mContainer["SmithName"].TextMeshProUGUI.text = chr != null ? chr.GetName() : "无";
        // Every redraw hides the naming root. Only the Smithy.ShowEditRoot event shows it again.
        mContainer["EditRoot"].Active = false;
        UpdateStamina();
        UpdateTemperature();
        UpdateCoal();
        UpdateMaterialList();
        UpdateParts();
    }

    private void UpdateStamina()
    {
        Character chr = CharacterModel.Instance.GetChrByID(mSmithyData.ChrID);
        mContainer["StaminaText"].TextMeshProUGUI.text = chr != null ? chr.GetCurrentValue(CharacterPropertyType.Stamina).ToString() : string.Empty;
    }

    private void UpdateTemperature()
    {
        mContainer["TemperatureText"].TextMeshProUGUI.text = $"{mSmithyData.CurrentTemperature}/{mSmithyData.MaxTemperature}";
    }

    private void UpdateCoal()
    {
        mContainer["CoalText"].TextMeshProUGUI.text = ItemModel.Instance.GetInventoryItemAmount(StopeModel.Instance.mGameData.CoalInfoID).ToString();
    }

    private void UpdateParts()
    {
        for (int i = 0; i < 3; i++)
        {
            // For example, PartValues[1] = 40 with PerfectForgeValue 120 shows "40/120" on the
            // middle row.
            mContainer[mPartList.GetItem(i)]["Value"].TextMeshProUGUI.text = $"{mSmithyData.PartValues[i]}/{mSmithyData.PerfectForgeValue}";
        }
    }

    /// <summary>
    /// The model leaves how a blow counts to the screen: it adds to the part struck.
    /// </summary>
    private void OnUpdatePart(int index, int value)
    {
        // The record itself is changed here, not only the display. Only indices 0 to 2 have rows.
        mSmithyData.PartValues[index] += value;
        UpdateParts();
    }

    /// <summary>
    /// The weapons the smithy makes: an equipment type (from 2) whose entry in the product table
    /// names an item. With none picked yet, the first one is.
    /// </summary>
    private void UpdateEquipTypeList()
    {
        mEquipTypeList.Clear(true);
        string[] productTable = SmithyModel.Instance.mGameData.ProductTable;
        for (int i = 0; i < productTable.Length; i++)
        {
            if (string.IsNullOrEmpty(productTable[i]))
            {
                continue;
            }
            // Entry i of ProductTable stands for equipment type i + 2, so entry 0 is type 2. Empty
            // entries get no row, so toggle positions can drift from table indices.
            int equipType = i + 2;
            TransformContainer container = mContainer[mEquipTypeList.InstantiateItem()];
            container["Name"].TextMeshProUGUI.text = LocalizationManager.Instance.GetText(ItemModel.Instance.GetEquipmentTypeInfo(equipType).nameID);
            // The toggle of the stored type starts on. This assignment happens before the listener
            // is attached, so it does not write back.
            container.Toggle.isOn = equipType == mSmithyData.EquipType;
            container.SetToggleOnValueChanged(isOn =>
            {
                if (isOn)
                {
                    mSmithyData.EquipType = equipType;
                }
            });
        }
        // Below 2 means no type has been chosen yet. Turning the first row on (a change, since
        // every row was set off) fires its listener, which stores that row's type.
        if (mSmithyData.EquipType < 2)
        {
            mContainer[mEquipTypeList.GetItem(0)].Toggle.isOn = true;
        }
    }

    /// <summary>
    /// The inventory's forging materials of the smithy data, and how many are in the forge.
    /// </summary>
    private void UpdateMaterialList()
    {
        mMaterialList.Clear(true);
        // Every inventory category is scanned. Each item data whose info is a first or second
        // material gets its own row.
        foreach (var itemIDList in ItemModel.Instance.mUserData.InventoryDict.Values)
        {
            foreach (int itemID in itemIDList)
            {
                ItemData itemData = ItemModel.Instance.GetItemDataByID(itemID);
                if (SmithyModel.Instance.IsFirstMaterial(itemData.InfoID) || SmithyModel.Instance.IsSecondMaterial(itemData.InfoID))
                {
                    TransformContainer container = mContainer[mMaterialList.InstantiateItem()];
                    container["Name"].TextMeshProUGUI.text = itemData.GetName();
                    container["Amount"].TextMeshProUGUI.text = itemData.Amount.ToString();
                    // Each row's button adds a unit of that row's own item data.
                    container["AddBtn"].SetButtonOnClick(() => OnAddMaterialBtn(itemData));
                }
            }
        }
        SmithyGameData gameData = SmithyModel.Instance.mGameData;
        // For example, 2 of 3 first and 1 of 2 second materials shows "2/3 1/2".
        mContainer["MaterialCountText"].TextMeshProUGUI.text =
            $"{mSmithyData.FirstMaterialCount}/{gameData.MaxFirstMaterialCount} {mSmithyData.SecondMaterialCount}/{gameData.MaxSecondMaterialCount}";
    }

    /// <summary>
    /// One unit goes from the inventory into the forge, up to the data's count of each kind, before
    /// the fire is lit. Its forge value makes the perfect value of each part, and its hardness,
    /// weight and tenacity those of the weapon.
    /// </summary>
    private void OnAddMaterialBtn(ItemData itemData)
    {
        SmithyGameData gameData = SmithyModel.Instance.mGameData;
        bool first = SmithyModel.Instance.IsFirstMaterial(itemData.InfoID);
        // The add is refused without a message, and nothing is consumed, if the fire is lit or
        // that kind is at its maximum. With a maximum of 3 first materials and 3 already in, the
        // click does nothing.
        if (mSmithyData.Fired
            || (first ? mSmithyData.FirstMaterialCount >= gameData.MaxFirstMaterialCount : mSmithyData.SecondMaterialCount >= gameData.MaxSecondMaterialCount))
        {
            return;
        }
        string infoID = itemData.InfoID;
        ItemModel.Instance.ConsumeInventoryItemByDataID(itemData.ID, 1);
        Dictionary<string, int> materialMap = first ? mSmithyData.FirstMaterialMap : mSmithyData.SecondMaterialMap;
        // A new info ID leaves count at 0, so the first unit of it records 1.
        materialMap.TryGetValue(infoID, out int count);
        materialMap[infoID] = count + 1;
        if (first)
        {
            mSmithyData.FirstMaterialCount++;
        }
        else
        {
            mSmithyData.SecondMaterialCount++;
        }
        ItemInfo info = ItemModel.Instance.GetItemInfoByID(infoID);
        // Stats add up per unit: two units with a forge value of 30 raise the perfect value by 60.
        mSmithyData.PerfectForgeValue += info.GetProperty(ItemProperty.ForgeValue);
        mSmithyData.Hardness += info.GetProperty(ItemProperty.Hardness);
        mSmithyData.Weight += info.GetProperty(ItemProperty.Weight);
        mSmithyData.Tenacity += info.GetProperty(ItemProperty.Tenacity);
        // Both lists are redrawn: the material rows for the reduced amount, and the part rows
        // because their denominator changed.
        UpdateMaterialList();
        UpdateParts();
    }

    private void OnSmithBtn()
    {
        // Members who cannot do smith work get the localized ban text as their flag. The others
        // get an empty string.
        System.Func<int, string> flagText = chrID =>
            CharacterModel.Instance.GetChrByID(chrID).CanWork((int)DispatchType.Smith) ? string.Empty : LocalizationManager.Instance.GetText(ConstText.BanWork);
        System.Action<List<int>> callback = chrIDList =>
        {
            foreach (int chrID in chrIDList)
            {
                SmithyModel.Instance.ScheduleChr(mBuildingID, chrID);
            }
            UpdateSmithy();
        };
        // The selector gets this callback and a comparison that sorts IDs in ascending order. The
        // callback schedules every returned ID in the building, then redraws the whole smithy.
        UIManager.Instance.OpenUnique(PanelEnum.SelectCharacter, 1, callback, flagText, (System.Comparison<int>)((a, b) => a.CompareTo(b)), true);
    }

    /// <summary>
    /// Every operation and the finish are done by the smith.
    /// </summary>
    private bool HasSmith()
    {
        // -1 marks a smithy with no smith. The warning is shown in yellow.
        if (mSmithyData.ChrID == -1)
        {
            DisplayMessage("#ffff00", LocalizationManager.Instance.GetText(ConstText.SmithyNoSmith));
            return false;
        }
        return true;
    }

    /// <summary>
    /// The fire is lit on the coal put in, with materials in the forge.
    /// </summary>
    private void OnFireBtn()
    {
        if (!HasSmith())
        {
            return;
        }
        // A maximum temperature of 0 is reported as the coal being used up.
        if (mSmithyData.MaxTemperature == 0)
        {
            DisplayMessage("#ffff00", LocalizationManager.Instance.GetText(ConstText.SmithyCoalUseUp));
            return;
        }
        // Only first materials are checked. The fire can be lit with no second materials.
        if (mSmithyData.FirstMaterialCount == 0)
        {
            DisplayMessage("#ffff00", LocalizationManager.Instance.GetText(ConstText.SmithyNoMaterial));
            return;
        }
        // Fired is the flag that blocks adding material and that finishing requires.
        mSmithyData.Fired = true;
    }

    private void OnOperationBtn(string operationName)
    {
        if (HasSmith())
        {
            SmithyModel.Instance.PerformOperation(operationName, mSmithyData);
        }
    }

    private void OnFinishBtn()
    {
        if (!HasSmith())
        {
            return;
        }
        if (!mSmithyData.Fired)
        {
            DisplayMessage("#ffff00", LocalizationManager.Instance.GetText(ConstText.SmithyNotFired));
            return;
        }
        SmithyModel.Instance.FinishSmithing(mSmithyData);
    }

    private void OnShowEditRoot()
    {
        mContainer["EditRoot"].Active = true;
    }

    /// <summary>
    /// The weapon made gets the name and description typed.
    /// </summary>
    private void OnOverBtn()
    {
        Character chr = CharacterModel.Instance.GetChrByID(mSmithyData.ChrID);
        // The smith's character, null if none is found, goes to the model with the raw name and
        // description text.
        SmithyModel.Instance.OverSmithing(mSmithyData, chr, mContainer["NameInput"].TMP_InputField.text, mContainer["DescInput"].TMP_InputField.text);
    }
}
