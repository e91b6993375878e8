/*
 * Grid editor for each player character's work schedule. Init builds one column title per schedule
 * type and gives the row template's priority dropdown a leading none option followed by the same
 * types, so dropdown index i+1 always means schedule type i. UpdateChrList creates one row per
 * character with an auto toggle, a toggle per schedule type and a priority dropdown, each writing
 * straight into that character's ScheduleData. Show builds the rows and rebuilds them whenever a
 * character quits; Hide stops listening.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelSchedule : PanelBase
{
    private static class UIs
    {
        public const string TitleText = "TitleText";
        public const string TitleItemList = "TitleItemList";
        public const string ChrItemList = "ChrItemList";
        public const string ScheduleItemList = "ScheduleItemList";
        public const string ChrNameText = "ChrNameBG/ChrNameText";
        public const string CloseBtn = "CloseBtn";
    }

    private ItemList mTitleItemList;
    private ItemList mChrItemList;

    public override void Init(params object[] args)
    {
        mTitleItemList = mContainer["TitleItemList"].ItemList;
        mTitleItemList.Init(null);

        List<int> scheduleList = ScheduleModel.Instance.GetScheduleTypeList();

        for (int i = 0; i < scheduleList.Count; i++)
        {
            // Titles are built once in Init, so they follow the schedule type list as it is at
            // that time.
            TextMeshProUGUI title = mTitleItemList.InstantiateItem(-1, true).Find(UIs.TitleText).GetComponent<TextMeshProUGUI>();
            string scheduleName = CharacterModel.Instance.GetDispatchNameByType(scheduleList[i]);
            title.SetText(scheduleName);
        }

        mChrItemList = mContainer["ChrItemList"].ItemList;
        // Options are put on the row template before Init, so per-row code only has to set the
        // selected value.
        TMP_Dropdown priorityDropdown = mChrItemList.m_template.Find("PriorityDropdown").GetComponent<TMP_Dropdown>();
        priorityDropdown.ClearOptions();
        using (ListPool<string>.Block(out var options))
        {
            options.Add(Singleton<LocalizationManager>.Instance.GetText(ConstText.NoneText));
            for (int i = 0; i < scheduleList.Count; i++)
            {
                string scheduleName = CharacterModel.Instance.GetDispatchNameByType(scheduleList[i]);
                options.Add(scheduleName);
            }

            priorityDropdown.AddOptions(options);
        }

        mChrItemList.Init(null);

        mContainer[UIs.CloseBtn].SetButtonOnClick(OnCloseBtn);
    }

    public override void Show(params object[] args)
    {
        UpdateChrList();
        EventDispatcher.AddListener<int>("Character.OnCharacterQuit", OnChrQuit);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        EventDispatcher.RemoveListener<int>("Character.OnCharacterQuit", OnChrQuit);
    }

    public override void UnInit()
    {

    }

    private void UpdateChrList()
    {
        // Every row is rebuilt from scratch because the character list can change, for example
        // when a character quits.
        mChrItemList.Clear(true);
        List<int> chrIDList = CharacterModel.Instance.GetPlayerChrIDList();
        List<int> scheduleList = ScheduleModel.Instance.GetScheduleTypeList();
        for (int i = 0; i < chrIDList.Count; i++)
        {
            int chrID = chrIDList[i];
            var chr = CharacterModel.Instance.GetChrByID(chrID);
            ScheduleData scheduleData = ScheduleModel.Instance.GetScheduleData(chrID);

            Transform item = mChrItemList.InstantiateItem(-1, true);
            item.Find("ChrNameBG/ChrNameText").GetComponent<TextMeshProUGUI>().SetText(chr.GetName());

            Toggle autoToggle = item.Find("AutoToggle").GetComponent<Toggle>();
            // Listeners are removed before isOn is set, so assigning the stored value does not run
            // an old handler that would write back into ScheduleData.
            autoToggle.onValueChanged.RemoveAllListeners();
            autoToggle.isOn = scheduleData.Auto;
            // chrID and scheduleData are declared inside the loop, so each closure keeps its own
            // character.
            autoToggle.onValueChanged.AddListener((bool isOn) =>
            {
                scheduleData.Auto = isOn;

                // Turning auto off unschedules the character, except while its current work is
                // travel or escort.
                if (isOn == false)
                {
                    var workData = SchoolModel.Instance.GetWorkData(chrID);
                    if (workData.Schedule != DispatchType.Travel && workData.Schedule != DispatchType.Escort)
                    {
                        ScheduleModel.Instance.UnScheduleChr(chrID);
                    }
                }
            });

            Transform scheduleItemList = item.Find("ScheduleItemList");
            ItemList scheduleToggleList = scheduleItemList.GetComponent<ItemList>();
            // Each character row has its own nested list of schedule toggles, one per schedule
            // type, in the same order as the titles.
            scheduleToggleList.Init(null);
            for (int j = 0; j < scheduleList.Count; j++)
            {
                int scheduleType = scheduleList[j];
                var trans = scheduleToggleList.InstantiateItem(-1, true);
                string scheduleName = CharacterModel.Instance.GetDispatchNameByType(scheduleType);
                // A type missing from SwitchMap leaves on false, so its toggle starts off.
                scheduleData.SwitchMap.TryGetValue(scheduleType, out bool on);
                TabGroup tabGroup = trans.GetComponent<TabGroup>();
                // Tab 0 with a wired toggle is used for work the character can do; otherwise tab 1
                // is shown and no toggle handler is added.
                if (chr.CanWork(scheduleType))
                {
                    tabGroup.Switch(0);
                    Toggle toggle = trans.Find("Toggle").GetComponent<Toggle>();
                    toggle.enabled = true;
                    toggle.onValueChanged.RemoveAllListeners();
                    toggle.isOn = on;
                    toggle.onValueChanged.AddListener((bool isOn) =>
                    {
                        scheduleData.SwitchMap[scheduleType] = isOn;
                    });

                    DispatchInfo info = CharacterModel.Instance.GetDispatchInfo(scheduleType);
                    Transform skillLevelTrans = trans.Find("Toggle/SkillLevelText");
                    // A negative required skill hides the level text; otherwise the text shows the
                    // character's level in that skill.
                    if (info.requiredSkill < 0)
                    {
                        skillLevelTrans.gameObject.SetActive(false);
                    }
                    else
                    {
                        skillLevelTrans.gameObject.SetActive(true);
                        TextMeshProUGUI skillLevelText = skillLevelTrans.GetComponent<TextMeshProUGUI>();
                        SkillData skillData = chr.GetSkillData(info.requiredSkill);
                        using (Zstring.Block())
                        {
                            skillLevelText.SetText((string)(Zstring)skillData.Level);
                        }
                    }
                }
                else
                {
                    tabGroup.Switch(1);
                }

                Transform line = trans.Find("Line");
                // Only types 19 and 20 show the Line child.
                if (scheduleType == 19 || scheduleType == 20)
                {
                    line.gameObject.SetActive(true);
                }
                else
                {
                    line.gameObject.SetActive(false);
                }
            }

            var dropdownTrans = item.Find("PriorityDropdown");
            var priorityDropdown = dropdownTrans.GetComponent<TMP_Dropdown>();
            priorityDropdown.onValueChanged.RemoveAllListeners();
            // IndexOf returns -1 for a priority not in the list, such as -1, which maps to option
            // 0. Example: with types [3,5,8] and priority 5, option 2 is selected; picking option
            // 3 later stores 8, and option 0 stores -1.
            priorityDropdown.value = scheduleList.IndexOf(scheduleData.Priority) + 1;
                
            priorityDropdown.onValueChanged.AddListener(value =>
            {
                if (value == 0)
                {
                    scheduleData.Priority = -1;
                }
                else
                {
                    scheduleData.Priority = scheduleList[value - 1];
                }
            });
        }
    }

    private void OnChrQuit(int chrID)
    {
        UpdateChrList();
    }

    private void OnCloseBtn()
    {
        UIManager.Instance.CloseUnique(PanelEnum.Schedule);
    }
}
