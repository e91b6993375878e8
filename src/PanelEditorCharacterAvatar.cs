/*
 * An editor panel for the animations of one martial skill. It lists the skill's animations and
 * edits the selected one's name, clip, numeric properties and effect list, and it previews that
 * animation on an Animator inside a scene object. Show reads a callback from args[0], a skill ID
 * from args[1] and an optional animation ID from args[2]. It then sets up the preview before
 * building the list. Turning a row's toggle on makes that animation current, fills the detail
 * fields and replays the preview, and Update spawns Anim-type effects as their delays pass. Edits
 * go straight into the AvatarAnimInfo objects held by mMartialInfo; Save, Revert and OK act on
 * that state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine.Events;
using DG.Tweening;

public class PanelEditorCharacterAvatar : PanelBase {
    private ItemList mAnimItemList;		// Item: AnimItem

    private ItemList mAnimPropertyItemList; //Item: AnimPropertyItem

    private ItemList mEffectItemList;   //特效列表

    private MartialSkillInfo mMartialInfo;

    private List<AvatarAnimInfo> mAnimInfoList;
    /// <summary>
    /// Maps an animation ID to its row's UI. It is rebuilt by UpdateAnimList and looked up by
    /// UpdateAnimItem.
    /// </summary>
    private Dictionary<int, TransformContainer> mAnimUIMap = new Dictionary<int, TransformContainer>();

    /// <summary>
    /// Set to the row's list index by the toggle handler. Show first stores args[2] here, which
    /// SelectAnimByID treats as an animation ID.
    /// </summary>
    private int mCurAnimIdx = 0;
    private AvatarAnimInfo mCurAnimInfo;

    //预览环境
    private TransformContainer mPreviewRoot;
    /// <summary>
    /// Used both to find an existing preview root by name and to rename a new instance, so a later
    /// Show reuses the same object.
    /// </summary>
    private string PreviewPrefab = "EditorAvatarPreviewRoot.prefab";
    private Transform mSpriteTrans;  //sprite本体,用于位置调整
    private Animator mAnimator;
    /// <summary>
    /// Wraps the Animator's controller so the clip in the "move_000" slot can be swapped for each
    /// preview.
    /// </summary>
    AnimatorOverrideController mOverrideController;

    /// <summary>
    /// Seconds since the last play, advanced in Update and compared against each effect's delay.
    /// </summary>
    private float mDuration;
    /// <summary>
    /// Indices into the current EffectList of effects already spawned since the last play. This
    /// keeps each effect to one spawn per play.
    /// </summary>
    private List<int> mUsedAvatarEffectList = new List<int>();


    private System.Action<int> mCallback;


    public override void Init(params object[] args) {
        mAnimItemList = mContainer["AnimItemList"].ItemList;
        mAnimItemList.Init();

        mContainer["AnimNameInputField"].SetInputFieldOnEndEdit(OnAnimNameInputFieldEndEdit);
        mContainer["ClipNameInputField"].SetInputFieldOnEndEdit(OnClipNameInputFieldEndEdit);

        mAnimPropertyItemList = mContainer["AnimPropertyItemList"].ItemList;
        mAnimPropertyItemList.Init();
        // Creates one property row per enum value from PreAtkDuration up to Max. UpdateAnimInfo
        // fetches rows with GetItem((int)prop), so the row order must match this loop.
        for (AvatarAnimProperty prop = AvatarAnimProperty.PreAtkDuration; prop < AvatarAnimProperty.Max; prop++)
        {
            string propName = prop.FastToString((int)prop);
            Transform ins = mAnimPropertyItemList.InstantiateItem();

            mContainer[ins]["AnimPropertyNameText"].Text.text = propName;
        }


        mContainer["PlayAnimBtn"].SetButtonOnClick(OnPlayAnimBtnClick);
        mContainer["AnimAddBtn"].SetButtonOnClick(OnAnimAddBtnClick);
        mContainer["AddBasicAnimBtn"].SetButtonOnClick(OnAddBasicBtnClick);
        mContainer["AddSpecialBasicAnimBtn"].SetButtonOnClick(OnAddSpecialBasicBtnClick);

        //特效类型Dropdown
        mEffectItemList = mContainer["EffectItemList"].ItemList;
        // Options are added to the template before Init, so every effect row built from it has
        // them. The chosen option index is stored directly as the effect's Type.
        Dropdown effectTypeDropdown = mContainer[mEffectItemList.m_template]["EffectTypeDropdown"].Dropdown;
        effectTypeDropdown.ClearOptions();
        for (BattleEffectType effectType = BattleEffectType.Anim; effectType < BattleEffectType.Max; effectType++)
        {
            Dropdown.OptionData option = new Dropdown.OptionData(effectType.ToString());
            effectTypeDropdown.options.Add(option);
        }
        mEffectItemList.Init();
        mContainer["AddEffectBtn"].SetButtonOnClick(OnAddEffectBtnClick);

        mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
        mContainer["SaveBtn"].SetButtonOnClick(OnSaveBtnClick);
        mContainer["RevertBtn"].SetButtonOnClick(OnRevertBtnClick);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);


        mContainer["SelectAnimBtn"].SetButtonOnClick(OnSelectAnimBtn);
    }

    public override void UnInit() {
        // Only hides the preview root; the object itself is kept for the next Show to find.
        mPreviewRoot.Active = false;
    }

    public override void Show(params object[] args) {
        if(args.Length > 0) {
            mCallback = (System.Action<int>)args[0];
        }


        //选择当前编辑的武功
        string martialID = (string)args[1];
        mMartialInfo = MartialSkillModel.Instance.GetSkillInfoByID(martialID);
        //创建预览环境
        GameObject previewPrefab = Custom.Util.Find(PreviewPrefab);
        // Instantiates the preview root only when no object with that name exists yet.
        if(previewPrefab == null) {
            previewPrefab = Singleton<ResourcesManager>.Instance.GetInstance(PreviewPrefab) as GameObject;
            previewPrefab.name = PreviewPrefab;
        }
        mPreviewRoot = new TransformContainer(previewPrefab.transform);

        // Must run before UpdateAnimList and SelectAnimByID, because selecting a row calls
        // OnPlayAnimBtnClick, which uses mAnimator and mOverrideController.
        ShowPreview();

        UpdateAnimList();

        if(args.Length > 2) {
            mCurAnimIdx = (int)args[2];
            SelectAnimByID(mCurAnimIdx);
        }



    }

    public override void Refresh(params object[] args) {

    }


    /// <summary>
    /// Drops the skill, the selection and the callback. The preview root stays in the scene until
    /// UnInit.
    /// </summary>
    public override void Hide() {
        mAnimUIMap.Clear();
        mMartialInfo = null;
        mAnimInfoList = null;
        mCurAnimInfo = null;
        mCallback = null;
    }



    //所有动作动画列表
    public void UpdateAnimList() {
        // Rebuilds every row from scratch. Afterwards all toggles are off, even if mCurAnimInfo
        // still refers to an animation.
        mAnimInfoList = mMartialInfo.GetAnimInfoList();
        mAnimItemList.Clear();
        mAnimUIMap.Clear();
        //实例化所有的动画, Toggle选中时播放
        for(int i = 0; i < mAnimInfoList.Count; i++) {
            // A C# for loop shares one i across iterations, so without this copy every closure
            // would see the final count.
            int animIdx = i;  //一定要拷贝一个值
            AvatarAnimInfo animInfo = mAnimInfoList[i];

            Transform insTrans = mAnimItemList.InstantiateItem();
            TransformContainer animItemUI = mContainer[insTrans];
            mAnimUIMap[animInfo.ID] = animItemUI;
            UpdateAnimItem(animInfo.ID);

            // The listener is cleared before isOn is reset, so the reset does not fire the old
            // handler.
            animItemUI["Toggle"].SetToggleOnValueChanged(null);
            animItemUI["Toggle"].Toggle.isOn = false;
            animItemUI["Toggle"].SetToggleOnValueChanged((isOn) =>
            {
                // Only turning a toggle on acts; turning it off leaves the current selection
                // alone.
                if(isOn) {
                    mCurAnimIdx = animIdx;
                    mCurAnimInfo = animInfo;
                    UpdateAnimInfo();
                    OnPlayAnimBtnClick();
                }
            });
        }
    }


    private TransformContainer GetAnimItemUI(int ID) {
        TransformContainer ret;
        // Returns null when the ID has no row.
        mAnimUIMap.TryGetValue(ID, out ret);
        return ret;
    }
    private void UpdateAnimItem(int ID) {
        TransformContainer animItemUI = GetAnimItemUI(ID);
        if(animItemUI != null) {
            AvatarAnimInfo animInfo = mMartialInfo.GetAnimInfo(ID);
            if(animInfo != null) {
                animItemUI["AnimIDText"].Text.text = animInfo.ID.ToString();
                animItemUI["AnimNameText"].Text.text = animInfo.Name;

                // The button is rebound on every refresh. Removing the current animation clears
                // mCurAnimInfo, and the rebuild then shows no row selected.
                animItemUI["RemoveBtn"].SetButtonOnClick(() =>
                {
                    mMartialInfo.AnimInfoMap.Remove(ID);
                    if(mCurAnimInfo != null && mCurAnimInfo.ID == ID) mCurAnimInfo = null;
                    UpdateAnimList();
                });

            }
        }
    }

    //当前动画信息
    public void UpdateAnimInfo() {
        //ID
        mContainer["AnimIDInputField"].InputField.text = mCurAnimInfo.ID.ToString();
        //动作名
        mContainer["AnimNameInputField"].InputField.text = mCurAnimInfo.Name;
        //动作动作文件名
        mContainer["ClipNameInputField"].InputField.text = mCurAnimInfo.ClipName;
        //动作属性
        for(AvatarAnimProperty prop = AvatarAnimProperty.PreAtkDuration; prop < AvatarAnimProperty.Max; prop++) {
            // Rows are found by enum value, relying on the row order created in Init.
            Transform ins = mAnimPropertyItemList.GetItem((int)prop);
            TransformContainer animAttrItemUI = mContainer[ins];
            string propKey = prop.ToString();
            int propValue = 0;
            // TryGetValue leaves 0 in propValue when the key is missing, so absent properties
            // display as 0.
            mCurAnimInfo.Properties.TryGetValue(propKey, out propValue);
            animAttrItemUI["AnimPropertyInputField"].InputField.text = propValue.ToString();
            // Without this, each new selection would add one more handler to the same field.
            animAttrItemUI["AnimPropertyInputField"].InputField.onEndEdit.RemoveAllListeners();
            animAttrItemUI["AnimPropertyInputField"].InputField.onEndEdit.AddListener((text) =>
            {
                // int.Parse throws on empty or non-integer text, and the property is then left
                // unchanged. The handler writes to whatever mCurAnimInfo is when editing ends.
                int val = int.Parse(text);
                mCurAnimInfo?.SetProperty(propKey, val);
            });
        }

        //更新特效列表UI
        UpdateEffectItemList();
    }

    public void SelectAnim(int idx) {
        Transform ins = mAnimItemList.GetItem(idx);
        if(ins != null) {
            // Setting isOn to true fires the row's toggle handler, which selects and plays the
            // animation. A row that is already on does not fire again.
            mContainer[ins]["Toggle"].Toggle.isOn = true;
        }
    }

    public void SelectAnimByID(int animID) {
        mAnimInfoList = mMartialInfo.GetAnimInfoList();
        // Linear search by ID that maps a list position to a row index. It relies on
        // GetAnimInfoList returning the same order UpdateAnimList used, and it does nothing when
        // the ID is not found.
        for(int i = 0; i < mAnimInfoList.Count; i++) {
            if(mAnimInfoList[i].ID == animID) {
                SelectAnim(i);
                return;
            }
        }
    }




    //创建新动带
    public void OnAnimAddBtnClick() {
        AvatarAnimInfo animInfo = mMartialInfo.AddAnim();
        // The list is rebuilt before selecting so the new animation's row exists; it is then
        // selected and played.
        UpdateAnimList();
        SelectAnimByID(animInfo.ID);
    }
    //添加常规动作组        
    public void OnAddBasicBtnClick() {
        // The model adds the set by skill ID, and the list is rebuilt to show it. No row is
        // selected afterwards.
        MartialSkillModel.Instance.AddBasicAnims(mMartialInfo.ID);
        UpdateAnimList();
    }
    //添加特殊常规动作组
    public void OnAddSpecialBasicBtnClick() {
        MartialSkillModel.Instance.AddBasicAnims(mMartialInfo.ID, true);
        UpdateAnimList();
    }
    //保存所有信息
    public void OnSaveBtnClick() {
        // Persists the whole skill, including unsaved edits to every animation.
        MartialSkillModel.Instance.SaveMartialInfo(mMartialInfo);     
    }

    public void OnRevertBtnClick() {
        // The saved animations are read from the skill's file into the skill held by the model and the
        // editor that opened this one; the list and the selected animation are redrawn.
        var path = MartialSkillModel.MartialInfoPath + mMartialInfo.ID + "/" + mMartialInfo.ID;
        // Only the animation map is replaced; the skill's other fields keep their in-memory
        // values.
        mMartialInfo.AnimInfoMap = Singleton<DataManager>.Instance.Load<MartialSkillInfo>(path, DataType.Game).AnimInfoMap;
        UpdateAnimList();
        if(mCurAnimInfo != null) {
            // Selecting the row again makes mCurAnimInfo the reloaded object rather than the
            // discarded one. If that ID no longer exists, mCurAnimInfo keeps pointing at the old
            // object.
            SelectAnimByID(mCurAnimInfo.ID);
        }
    }

    //关闭
    public void OnCloseBtnClick() {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorCharacterAvatar);
    }



    /// <summary>
    /// 预览窗口
    /// </summary>
    private void ShowPreview() {
        // Expects a "BattleEntity" node under the preview root, whose first child carries the
        // Animator.
        Transform battleEntity = mPreviewRoot["BattleEntity"].transform;
        //Sprite本体
        mSpriteTrans = Custom.Util.FindChild(battleEntity, "AvatarSprite");
        mAnimator = battleEntity.GetChild(0).GetComponent<Animator>();
        // Built on the current runtime controller. The override is then installed, so clip swaps
        // do not change the shared controller asset.
        mOverrideController = new AnimatorOverrideController(mAnimator.runtimeAnimatorController);
        mAnimator.runtimeAnimatorController = mOverrideController;

        mUsedAvatarEffectList.Clear();
        mDuration = 0;
    }

    private void Update() {
        // Delay and Duration are in milliseconds. A Delay of 250 spawns once mDuration reaches
        // 0.25 s, and a Duration of 1500 releases the instance after 1.5 s.
        mDuration += Time.deltaTime;
        if(mCurAnimInfo != null && mCurAnimInfo.EffectList != null) {
            for(int i = 0; i < mCurAnimInfo.EffectList.Count; i++) {
                var effect = mCurAnimInfo.EffectList[i];
                if(effect.Type == (int)BattleEffectType.Anim && !mUsedAvatarEffectList.Contains(i) && mDuration >= effect.Delay * 0.001f) {
                    //实例化特效
                    GameObject effectIns = Singleton<ResourcesManager>.Instance.GetInstance(effect.Name, "");
                    if(effectIns != null) {
                        // When the named attach point is missing, an error is logged and the
                        // effect keeps its default parent, but its local transform is still
                        // zeroed.
                        if(mPreviewRoot[effect.Parent] != null) {
                            Transform parent = mPreviewRoot[effect.Parent].transform;
                            effectIns.transform.SetParent(parent, false);
                        }
                        else {
                            Debug.LogError("特效挂接点未找到:" + effect.Parent);
                        }

                        effectIns.transform.localPosition = Vector3.zero;
                        effectIns.transform.localEulerAngles = Vector3.zero;
                        Singleton<ResourcesManager>.Instance.ReleaseInstance(effectIns, effect.Duration * 0.001f);
                    }
                    // The index is recorded even if instantiation returned null, so a failed
                    // effect is not retried every frame.
                    mUsedAvatarEffectList.Add(i);
                }
            }
        }
    }

    void OnPlayAnimBtnClick() {
        // The timer and spawned list are reset before the null check, so effects restart whenever
        // a play is requested.
        mDuration = 0;
        mUsedAvatarEffectList.Clear();

        //切换动作
        if(mCurAnimInfo == null) return;
        AnimationClip animClip = Singleton<ResourcesManager>.Instance.GetPrefab<AnimationClip>(mCurAnimInfo.ClipName + ".anim");
        // Replaces the clip in the "move_000" slot. Both transforms are then zeroed so each play
        // starts from the local origin.
        mOverrideController["move_000"] = animClip;
        mAnimator.transform.localPosition = Vector3.zero;
        mSpriteTrans.localPosition = Vector3.zero;
        mAnimator.SetInteger("AnimID", 0);                  //index = 0
        mAnimator.SetTrigger("Play");
    }

    //OK
    private void OnOKBtnClick() {
        if(mCallback != null) {
            if(mCurAnimInfo != null) {
                // The caller gets the selected animation's ID, or 0 when nothing is selected.
                mCallback(mCurAnimInfo.ID);
            }
            else {
                mCallback(0);
            }
        }

        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorCharacterAvatar);
    }


    #region 特效
    private void UpdateEffectItemList() {
        // Rebuilds all effect rows. Each row's handlers write into the BattleEffectConfig captured
        // for that row, not through mCurAnimInfo.
        mEffectItemList.Clear();
        if(mCurAnimInfo.EffectList != null) {
            for(int _i = 0; _i < mCurAnimInfo.EffectList.Count; _i++) {
                int i = _i;
                BattleEffectConfig effectConfig = mCurAnimInfo.EffectList[i];
                Transform insTrans = mEffectItemList.InstantiateItem();
                TransformContainer effectUI = mContainer[insTrans];
                // The listener is cleared before the value is set, so filling the field does not
                // write back into the config.
                effectUI["EffectTypeDropdown"].SetDropdownOnValueChanged(null);
                effectUI["EffectTypeDropdown"].Dropdown.value = effectConfig.Type;
                effectUI["EffectTypeDropdown"].SetDropdownOnValueChanged((value) =>
                {
                    effectConfig.Type = value;
                });
                effectUI["EffectNameInputField"].InputField.text = effectConfig.Name;
                effectUI["EffectNameInputField"].SetInputFieldOnEndEdit((value) =>
                {
                    effectConfig.Name = value;
                });
                effectUI["ParentInputField"].InputField.text = effectConfig.Parent;
                effectUI["ParentInputField"].SetInputFieldOnEndEdit((value) =>
                {
                    // An empty attach point is rejected and the field shows the stored value
                    // again.
                    if(!string.IsNullOrEmpty(value)) {
                        effectConfig.Parent = value;
                    }
                    else {
                        effectUI["ParentInputField"].InputField.text = effectConfig.Parent;
                    }
                });
                effectUI["DelayInputField"].InputField.text = effectConfig.Delay.ToString();
                effectUI["DelayInputField"].SetInputFieldOnEndEdit((value) =>
                {
                    if(!string.IsNullOrEmpty(value)) {
                        // int.Parse throws on non-numeric text, which leaves Delay unchanged.
                        effectConfig.Delay = int.Parse(value);
                    }
                    else {
                        effectUI["DelayInputField"].InputField.text = effectConfig.Delay.ToString();
                    }
                });
                effectUI["DurationInputField"].InputField.text = effectConfig.Duration.ToString();
                effectUI["DurationInputField"].SetInputFieldOnEndEdit((value) =>
                {
                    if(!string.IsNullOrEmpty(value)) {
                        effectConfig.Duration = int.Parse(value);
                    }
                    else {
                        effectUI["DurationInputField"].InputField.text = effectConfig.Duration.ToString();
                    }
                });
                effectUI["RemoveEffectBtn"].SetButtonOnClick(() =>
                {
                    if(mCurAnimInfo == null) return;
                    // Removes by the index captured when the rows were built. The rows are rebuilt
                    // at once, so later rows get fresh indices.
                    mCurAnimInfo.RemoveEffect(i);
                    UpdateEffectItemList();
                });
            }
        }
    }
    private void OnAddEffectBtnClick() {
        if(mCurAnimInfo == null) return;
        // The default effect is named from the clip, so ClipName "atk01" gives "atk01_fx.prefab".
        string effectName = mCurAnimInfo.ClipName + "_fx.prefab";

        mCurAnimInfo.AddEffect(effectName, "HitEffectSlot", 0);

        UpdateEffectItemList();
    }

    #endregion



    #region 输入事件

    private void OnAnimNameInputFieldEndEdit(string content) {
        if(mCurAnimInfo != null) {
            mCurAnimInfo.Name = content;
            // Refreshes this animation's row so the list shows the new name.
            UpdateAnimItem(mCurAnimInfo.ID);
        }
    }

    private void OnClipNameInputFieldEndEdit(string content) {
        if(mCurAnimInfo != null) {
            // The new clip is only loaded on the next play.
            mCurAnimInfo.ClipName = content;
        }
    }

    #endregion


    private void OnSelectAnimBtn() {
        // Handed to the picker panel; the chosen animation is copied into this skill and the list
        // is rebuilt to include the copy.
        System.Action<AvatarAnimInfo> callback = (animInfo) =>
        {
            // After copying, the copy's row is selected.
            AvatarAnimInfo copy = mMartialInfo.CopyAnim(animInfo);
            UpdateAnimList();
            SelectAnimByID(copy.ID);
        };
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.SelectMartialAnim, callback);
    }

}
