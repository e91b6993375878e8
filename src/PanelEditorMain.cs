/*
 * Shows the editor hub: a scrolling list of buttons, each of which opens one editor panel through
 * the UIManager singleton, plus a Back button to the login panel. Init fills two parallel lists,
 * one of display labels and one of click handlers, and UpdateOperationList builds one item per
 * label, binding the handler at the same index. The lists are filled once in Init, and Show,
 * Refresh and Hide do nothing, so the buttons stay the same for the life of the panel. Most
 * handlers open one PanelEnum panel through OpenUnique.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class PanelEditorMain : PanelBase
{
    /// <summary>
    /// Labels and actions are paired by index, so every Add here needs a matching Add to
    /// mActionList in the same order, or the buttons get the wrong handler or UpdateOperationList
    /// indexes past the end of mActionList.
    /// </summary>
    private List<string> mOperationList = new List<string>();
    private List<UnityAction> mActionList = new List<UnityAction>();
    private ItemList mEditorItemList;

    /// <summary>
    /// The label order below is the button order on screen; to add an editor, append a label and
    /// its handler together.
    /// </summary>
    public override void Init(params object[] args)
    {
        mEditorItemList = mContainer["EditorItemList"].ItemList;
        mEditorItemList.Init();

        mOperationList.Add("角色");
        mActionList.Add(OnCharacterEditorBtnClick);
        mOperationList.Add("角色属性");
        mActionList.Add(OnEditorChrPropertyBtn);
        mOperationList.Add("人物设定");
        mActionList.Add(OnCharacterSettingEditorBtnClick);
        mOperationList.Add("角色特性");
        mActionList.Add(OnCharacteristicEditorBtnClick);
        mOperationList.Add("物品");
        mActionList.Add(OnItemEditorBtnClick);
        mOperationList.Add("配方");
        mActionList.Add(OnEditorRecipeBtnClick);
        mOperationList.Add("本地化");
        mActionList.Add(OnLocalizationEditorBtnClick);
        mOperationList.Add("武功");
        mActionList.Add(OnMartialSkillEditorBtnClick);
        mOperationList.Add("抛射物");
        mActionList.Add(OnEditorProjectileBtnClick);
        mOperationList.Add("位置");
        mActionList.Add(OnLocationEditorBtnClick);
        mOperationList.Add("地图");
        mActionList.Add(OnMapEditorBtnClick);
        mOperationList.Add("地图实体");
        mActionList.Add(OnMapEntityEditorBtnClick);
        mOperationList.Add("商店");
        mActionList.Add(OnShopEditorBtn);
        mOperationList.Add("环境物");
        mActionList.Add(OnEnvironmentObjEditorBtnClick);
        mOperationList.Add("Modifier");
        mActionList.Add(OnModifierEditorBtnClick);
        mOperationList.Add("触发器");
        mActionList.Add(OnTriggerEditorBtnClick);
        mOperationList.Add("任务");
        mActionList.Add(OnQuestEditorBtnClick);
        mOperationList.Add("地图交互");
        mActionList.Add(OnMapInteractionBtnClick);
        mOperationList.Add("随机任务");
        mActionList.Add(OnRandomQuestEditorBtn);
        mOperationList.Add("围棋");
        mActionList.Add(OnEditorWeiqiBtnClick);
        mOperationList.Add("科技模块");
        mActionList.Add(OnTechModuleEditorClick);
        mOperationList.Add("科技树");
        mActionList.Add(OnTechTreeEditorClick);
        mOperationList.Add("阵营");
        mActionList.Add(OnEditorAllianceBtnClick);
        mOperationList.Add("公式");
        mActionList.Add(OnEditorFormularBtnClick);
        mOperationList.Add("门派事件");
        mActionList.Add(OnEditorSchoolEventBtnClick);
        mOperationList.Add("潜入游戏");
        mActionList.Add(OnEditorStealthGameBtnClick);
        mOperationList.Add("伤势");
        mActionList.Add(OnEditorInjury);
        mOperationList.Add("森林");
        mActionList.Add(OnForestBtnClick);
        mOperationList.Add("悬赏");
        mActionList.Add(OnBountyBtnClick);

        // Back is a fixed button outside the generated list.
        mContainer["BackBtn"].SetButtonOnClick(OnBackBtnClick);

        // Builds the buttons only after both lists are complete, because each item reads
        // mActionList[i] for its label's index.
        UpdateOperationList();
    }

    public override void UnInit()
    {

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
    /// Clears first, so calling this again does not duplicate items; it assumes mActionList has at
    /// least as many entries as mOperationList.
    /// </summary>
    private void UpdateOperationList()
    {
        mEditorItemList.Clear();

        for (int i = 0; i < mOperationList.Count; ++i)
        {
            var item = mEditorItemList.InstantiateItem();
            var itemContainer = mContainer[item];
            // The handler is bound to the whole item container, so a click anywhere on the item
            // opens the editor.
            itemContainer.SetButtonOnClick(mActionList[i]);
            itemContainer["Text"].Text.text = mOperationList[i];
        }
    }
    
    public void OnCharacterEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorCharacter);
    }

    public void OnItemEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorItem);
    }

    public void OnEditorRecipeBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorRecipe);
    }

    /// <summary>
    /// Passes no extra arguments, so the localization panel gets no preselected text ID and no
    /// callback, opens its first class and hides its OK button.
    /// </summary>
    public void OnLocalizationEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorLocalization);
    }

    public void OnMartialSkillEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorMartialSkill);
    }

    public void OnEditorProjectileBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorProjectile);
    }

    public void OnLocationEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.LocationEditor);
    }

    public void OnMapEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.MapEditor);
    }

    public void OnMapEntityEditorBtnClick()
    {
        // The only entry here that passes an argument, an empty string, to the panel it opens.
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditMapEntity, (string.Empty));
    }

    public void OnShopEditorBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorShop);
    }

    public void OnEnvironmentObjEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EnvironmentObjEditor);
    }

    public void OnModifierEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorModifier);
    }

    /// <summary>
    /// Closes this hub before opening the login panel, so leaving the editors returns to login
    /// rather than stacking panels.
    /// </summary>
    public void OnBackBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorMain);
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.Login);
    }

    public void OnCharacterSettingEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorCharacterSetting);
    }
    
    public void OnCharacteristicEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorCharacteristic);
    }
    
    public void OnTriggerEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.TriggerEditor);
    }

    public void OnQuestEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorQuest);
    }

    public void OnMapInteractionBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditMapInteraction);
    }

    public void OnRandomQuestEditorBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorRandomQuest);
    }
    public void OnEditorWeiqiBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorWeiqi);
    }

    public void OnTechModuleEditorClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.TechModuleEditor);
    }

    public void OnTechTreeEditorClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.TechEditor);
    }

    public void OnEditorAllianceBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorAlliance);
    }

    /// <summary>
    /// The only editor opened with Open instead of OpenUnique; the rest of these handlers use
    /// OpenUnique.
    /// </summary>
    public void OnEditorFormularBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.Open(PanelEnum.EditorFormularList);
    }

    public void OnEditorSchoolEventBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorSchoolEvent);
    }

    public void OnEditorStealthGameBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorStealthGame);
    }

    public void OnEditorInjury()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorInjury);
    }

    /// <summary>
    /// Bound to the second label added in Init, although it is declared near the end of the class;
    /// declaration order does not affect button order.
    /// </summary>
    public void OnEditorChrPropertyBtn()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorChrProperty);
    }

    /// <summary>
    /// Bound near the end of Init's list, so this editor's button appears second to last.
    /// </summary>
    public void OnForestBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorForest);
    }

    /// <summary>
    /// Bound to the last pair in Init, so this editor is the final button in the list.
    /// </summary>
    public void OnBountyBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorBounty);
    }
}
