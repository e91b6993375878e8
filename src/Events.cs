/*
 * Defines event names as string constants, grouped into nested static classes by game area, along
 * with an exception type that only forwards a message and an optional inner exception to
 * Exception. Top-level constants hold bare names. Most nested groups prefix each value with the
 * group name and a dot, so equal member names in different groups, such as Kitchen.UpdateChrItem
 * and Farm.UpdateChrItem, still give different strings. Every string member of Events is const, so
 * its value is copied into each referencing assembly at compile time and can serve as a switch
 * case label or attribute argument. Changing a value means rebuilding those assemblies.
 */
using System;

/// <summary>
/// Adds no fields of its own, so any detail about the failure beyond the inner exception has to go
/// into the message text.
/// </summary>
[System.Serializable]
public class EventException : Exception
{
    /// <summary>
    /// Passes the message straight to Exception, and InnerException stays null.
    /// </summary>
    public EventException(string message) : base(message) { }
    /// <summary>
    /// Keeps the causing exception as InnerException, so its type and stack trace travel with the
    /// new message.
    /// </summary>
    public EventException(string message, Exception innerException) : base(message, innerException) { }
}
/// <summary>
/// Holds no instance members, only constants and nested static classes, so each name is reached by
/// its full path, such as Events.Battle.UpdateTurn.
/// </summary>
public class Events
{
    /// <summary>
    /// Top-level values are the bare member name with no group prefix. They share one flat set of
    /// strings with the unprefixed values in Data and Editor, so a new unprefixed constant must not
    /// reuse any of those strings.
    /// </summary>
    public const string OnMapEntityLeave = "OnMapEntityLeave";

    public const string SaveGame = "SaveGame";

    public const string GameUpdate = "GameUpdate";

    public const string LoadGameData = "LoadGameData";

    public const string LoadUserData = "LoadUserData";

    public const string UnloadUserData = "UnloadUserData";    

    public const string OnAttacked = "OnAttacked";

    /// <summary>
    /// The two new-game steps are separate strings, and nothing in this class links them or fixes
    /// which comes first.
    /// </summary>
    public const string NewGameStepOne = "NewGameStepOne";
    public const string NewGameStepTwo = "NewGameStepTwo";

    public const string NewEnemy = "NewEnemy";

    public const string UpdateChrDispatch = "UpdateChrDispatch";

    public const string ShowMasker = "ShowMasker";
    /// <summary>
    /// Each value repeats the class name as a prefix, for example "Smithy.Reset". Keeping that
    /// pattern for new constants keeps them apart from same-named constants in other groups.
    /// </summary>
    public static class Smithy
    {
        
        /// <summary>
        /// 显示消息
        /// </summary>
        public const string DisplayMessage = "Smithy.DisplayMessage";
        /// <summary>
        /// 显示带超链接的消息
        /// </summary>
        public const string DisplayHyperLinkMessage = "Smithy.DisplayHyperLinkMessage";
        /// <summary>
        /// 重置打铁
        /// </summary>
        public const string Reset = "Smithy.Reset";
        /// <summary>
        /// 显示打铁界面的组件
        /// </summary>
        public const string ShowEditRoot = "Smithy.ShowEditRoot";
        /// <summary>
        /// 更新打铁进度
        /// </summary>
        public const string UpdatePart = "Smithy.UpdatePart";
        /// <summary>
        /// 更新配方体力估计
        /// </summary>
        public const string UpdateStamina = "Smithy.UpdateStamina";
        /// <summary>
        /// 更新配方温度要求
        /// </summary>
        public const string UpdateTemperature = "Smithy.UpdateTemperature";
        /// <summary>
        /// 更新煤炭库存
        /// </summary>
        public const string UpdateCoalInventory = "Smithy.UpdateCoalInventory";
    }

    /// <summary>
    /// The three AddHurt constants share one summary and differ only by their trailing digit.
    /// EntityAction's value is "Battle.Action" rather than "Battle.EntityAction", so a search for
    /// the raw string must use the value, not the field name.
    /// </summary>
    public static class Battle
    {
        /// <summary>
        /// 添加文字
        /// </summary>
        public const string AddHurt0 = "Battle.AddHurt0";
        /// <summary>
        /// 添加文字
        /// </summary>
        public const string AddHurt1 = "Battle.AddHurt1";
        /// <summary>
        /// 添加文字
        /// </summary>
        public const string AddHurt2 = "Battle.AddHurt2";
        /// <summary>
        /// 添加记录
        /// </summary>
        public const string AddRecord = "Battle.AddRecord";
        /// <summary>
        /// 战斗更新
        /// </summary>
        public const string SetOperationVisible = "Battle.SetOperationVisible";
        /// <summary>
        /// 战斗动作
        /// </summary>
        public const string EntityAction = "Battle.Action";
        /// <summary>
        /// 设置当前行动者
        /// </summary>
        public const string SetCurAction = "Battle.SetCurAction";
        /// <summary>
        /// 战斗回合结束
        /// </summary>
        public const string UpdateTurn = "Battle.UpdateTurn";
        /// <summary>
        /// 现实角色条目
        /// </summary>
        public const string ResetChr = "Battle.ResetChr";
        /// <summary>
        /// 显示指令
        /// </summary>
        public const string ShowCommand = "Battle.ShowCommand";
        /// <summary>
        /// 显示阵营条目
        /// </summary>
        public const string SetBillboardVisible = "Battle.SetBillboardVisible";
    }

    /// <summary>
    /// Worker entries get separate names for adding, updating and removing an item, the same
    /// pattern used by Forest, Farm and TrainingRoom.
    /// </summary>
    public static class Stope
    {
        /// <summary>
        /// 更新地下工作人员信息
        /// </summary>
        public const string UpdateWorkerInfo = "Stope.UpdateWorkerInfo";

        /// <summary>
        /// 增加地下工作人员条目
        /// </summary>
        public const string InitWorkerItem = "Stope.InitWorkerItem";

        /// <summary>
        /// 移除地下工作人员条目
        /// </summary>
        public const string RemoveWorkerItem = "Stope.RemoveWorkerItem";

        /// <summary>
        /// 更新探矿员工作进度
        /// </summary>
        public const string UpdateProspectorProgress = "Stope.UpdateProspectorProgress";

        public const string UpdateDiscoveredOreInfo = "Stope.UpdateDiscoveredOreInfo";
    }
    /// <summary>
    /// Adding, finishing and removing a building are distinct names. AfterAddBuilding is a separate
    /// string from AddBuilding, so code that reacts to both kinds of addition has to use both
    /// constants.
    /// </summary>
    public static class Building
    {
        public const string UpdateChrList = "Building.UpdateChrList";
        public const string UpdateBuildingItem = "Building.UpdateBuildingItem";
        public const string FinishBuilding = "Building.FinishBuilding";
        public const string UpdateDurability = "Building.UpdateDurability";
        public const string AddBuilding = "Building.AddBuilding";
        public const string RemoveBuilding = "Building.RemoveBuilding";

        //建筑被沉浸玩法修改后激发事件
        public const string AfterAddBuilding = "Building.AfterAddBuilding";
        /// <summary>
        /// Declared under Building, but its value carries the House prefix and different wording,
        /// "House.OnDecorationChanged". It is referenced as Events.Building.OnDecorationListChanged
        /// while its string reads like a member of the House group.
        /// </summary>
        public const string OnDecorationListChanged = "House.OnDecorationChanged";
    }

    public static class Bounty
    {
        /// <summary>
        /// 悬赏列表更新（日志界面用）
        /// </summary>
        public const string UpdateBountyList = "Bounty.UpdateBountyList";
    }

    /// <summary>
    /// Unlike most groups, member names here begin with On, and the values repeat that, for example
    /// "ClassRoom.OnUpdateChrList".
    /// </summary>
    public static class ClassRoom
    {
        /// <summary>
        /// 更新男女人物条目
        /// </summary>
        public const string OnUpdateChrList = "ClassRoom.OnUpdateChrList";
        /// <summary>
        /// 移除人物条目
        /// </summary>
        public const string OnRemoveChrItem = "ClassRoom.OnRemoveChrItem";
        /// <summary>
        /// 更新工作列表
        /// </summary>
        public const string OnUpdateWorkList = "ClassRoom.OnUpdateWorkList";
    }

    /// <summary>
    /// Doctors and patients each have one name for the whole list and another for a single entry,
    /// so a full rebuild and a one-entry refresh are different strings.
    /// </summary>
    public static class Clinic
    {
        /// <summary>
        /// 更新医生列表
        /// </summary>
        public const string UpdateDoctorList = "Clinic.UpdateDoctorList";
        public const string UpdateDoctor = "Clinic.UpdateDoctor";

        /// <summary>
        /// 更新病人列表
        /// </summary>
        public const string UpdatePatientList = "Clinic.UpdatePatientList";

        public const string UpdatePatient = "Clinic.UpdatePatient";

        /// <summary>
        /// 更新病人受伤情况
        /// </summary>
        public const string UpdateInjury = "Clinic.UpdateInjury";

        /// <summary>
        /// 移除病人条目
        /// 既因为阵法意外解除受伤也被抬走
        /// </summary>
        public const string RemovePatientItem = "Clinic.RemovePatientItem";
    }

    public static class Message
    {
        public const string ShowMessage = "Message.ShowMessage";
    }

    public static class Prompt
    {
        public const string ShowPrompt = "Prompt.ShowPrompt";
    }

    /// <summary>
    /// Shares member names such as UpdateChrItem, AddChrItem and RemoveChrItem with Kitchen, and
    /// partly with Farm. Only the group prefix in each value keeps the strings apart, so the group
    /// must always be written when referring to them.
    /// </summary>
    public static class Produce
    {
        /// <summary>
        /// 更新人物条目
        /// </summary>
        public const string UpdateChrItem = "Produce.UpdateChrItem";

        /// <summary>
        /// UpdateWorkerItem is a separate string from UpdateChrItem, even though both concern
        /// entries in this group.
        /// </summary>
        public const string UpdateWorkerItem = "Produce.UpdateWorkerItem";

        /// <summary>
        /// 更新制作列表中的子物品
        /// </summary>
        public const string UpdateProductList = "Produce.UpdateProductList";

        /// <summary>
        /// 更新生产队列
        /// </summary>
        public const string UpdateProducingList = "Produce.UpdateProducingList";

        /// <summary>
        /// 增加人物条目
        /// </summary>
        public const string AddChrItem = "Produce.AddChrItem";

        /// <summary>
        /// 移除人物条目
        /// </summary>
        public const string RemoveChrItem = "Produce.RemoveChrItem ";
    }
    /// <summary>
    /// Holds one constant whose value breaks the prefix pattern followed by most groups.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// The value has no "Data." prefix and equals the member name alone, so it belongs to the
        /// same flat set of strings as the top-level constants.
        /// </summary>
        public const string GameDataLoaded = "GameDataLoaded";
    }

    /// <summary>
    /// Several values here differ from their member names. UpdateEaterList is
    /// "Kitchen.UpdateFoodList" and UpdateCookingItem is "Kitchen.UpdateProducingSlider", so a text
    /// search for an event string must use the value.
    /// </summary>
    public static class Kitchen
    {
        /// <summary>
        /// 更新厨师信息
        /// </summary>
        public const string UpdateChef = "Kitchen.UpdateChef";

        public const string UpdateEaterList = "Kitchen.UpdateFoodList";

        /// <summary>
        /// 修改烹饪条
        /// </summary>
        public const string UpdateCookingItem = "Kitchen.UpdateProducingSlider";

        /// <summary>
        /// 更新生产进度
        /// </summary>
        public const string UpdateProducingIndex = "Kitchen.UpdateProducingIndex";

        /// <summary>
        /// 更新人物条目
        /// </summary>
        public const string UpdateChrItem = "Kitchen.UpdateChrItem";

        /// <summary>
        /// 更新排队列表
        /// </summary>
        public const string UpdateWorkQueue = "Kitchen.UpdateWorkQueue";

        /// <summary>
        /// 更新失败列表
        /// </summary>
        public const string UpdateFailedCount = "Kitchen.UpdateFailedCount";

        /// <summary>
        /// 增加人物条目
        /// </summary>
        public const string AddChrItem = "Kitchen.AddChrItem";

        /// <summary>
        /// 移除人物条目
        /// </summary>
        public const string RemoveChrItem = "Kitchen.RemoveChrItem ";

    }

    public static class Dialog
    {
        public const string CreateButton = "Dialog.CreateButton";
    }

    /// <summary>
    /// Modifiers and injuries each have add, update and remove names. UpdateInjury here is
    /// "Character.UpdateInjury", a different string from Clinic.UpdateInjury, so the two cannot be
    /// swapped.
    /// </summary>
    public static class Character
    {
        /// <summary>
        /// 更新主城人物列表
        /// </summary>
        public const string UpdatePlayerChrList = "Character.UpdatePlayerChrList";

        /// <summary>
        /// 增加角色
        /// </summary>
        public const string AddPlayerChr = "Character.AddPlayerChr";

        /// <summary>
        /// 移除玩家角色
        /// </summary>
        public const string RemovePlayerChr = "Character.RemovePlayerChr";

        /// <summary>
        /// 增加状态
        /// </summary>
        public const string AddModifier = "Character.AddModifier";

        /// <summary>
        /// 更新状态
        /// </summary>
        public const string UpdateModifier = "Character.UpdateModifier";

        /// <summary>
        /// 移除状态
        /// </summary>
        public const string RemoveModifier = "Character.RemoveModifier";

        /// <summary>
        /// 增加负伤
        /// </summary>
        public const string AddInjury = "Character.AddInjury";

        /// <summary>
        /// 更新负伤
        /// </summary>
        public const string UpdateInjury = "Character.UpdateInjury";

        /// <summary>
        /// 移除负伤
        /// </summary>
        public const string RemoveInjury = "Character.RemoveInjury";

        /// <summary>
        /// 更新技能（天赋）
        /// </summary>
        public const string UpdateSkill = "Character.UpdateSkill";

        /// <summary>
        /// 更新关于学习工作生产以后出现的指标
        /// </summary>
        public const string UpdateProgrees = "Character.UpdateProgrees";

        /// <summary>
        /// 更新可派遣状态
        /// </summary>
        public const string UpdateDispatch = "Character.UpdateDispatch";

        /// <summary>
        /// 玩家角色正常离开游戏流程（指消耗品耗尽被迫离开）
        /// </summary>
        public const string OnCharacterQuit = "Character.OnCharacterQuit";

        /// <summary>
        /// 武道境界变化
        /// </summary>
        public const string OnMartialChanged = "Character.OnMartialChanged";
    }

    /// <summary>
    /// Unqualified Map inside Events refers to this class. Inside Editor, however, it refers to
    /// Editor.Map, which holds a different, unprefixed value.
    /// </summary>
    public static class Map
    {
        /// <summary>
        /// 更新地图
        /// </summary>
        public const string UpdateMapOnMove = "Map.UpdateMapOnMove";

        /// <summary>
        /// 更新实体条目
        /// </summary>
        public const string UpdateEntityItem = "Map.UpdateEntityItem";

        /// <summary>
        /// 显示实体
        /// </summary>
        public const string ShowEntity = "Map.ShowEntity";

        /// <summary>
        /// 同场景移动动画
        /// </summary>
        public const string PlayerMoveAnim = "Map.PlayerMoveAnim";

        /// <summary>
        /// 刷新实体条目
        /// </summary>
        public const string RefreshEntityItem = "Map.RefreshEntityItem";

        /// <summary>
        /// 跳转楼层
        /// </summary>
        public const string UpdateExit = "Map.UpdateExit";

        /// <summary>
        /// 改变潜行小游戏出现时，点击场景中的楼梯还是，打开选择潜行游戏出入口的func
        /// </summary>
        public const string SwitchStealthGameBtn = "Map.SwitchStealthGameBtn";

        /// <summary>
        /// 地图场景中打开交互菜单时弹出翻译消息
        /// </summary>
        public const string AddMessage = "Map.AddMessage";
    }

    /// <summary>
    /// A single field, its info, its status and the whole field list each have their own string,
    /// alongside the character-entry names that also appear in Produce and Kitchen.
    /// </summary>
    public static class Farm
    {
        /// <summary>
        /// 更新农田
        /// </summary>
        public const string UpdateField = "Farm.UpdateField";

        /// <summary>
        /// 更新农田信息
        /// </summary>
        public const string UpdateFieldInfo = "Farm.UpdateFieldInfo";

        /// <summary>
        /// 更新农田状态
        /// </summary>
        public const string UpdateFieldStatus = "Farm.UpdateFieldStatus";

        /// <summary>
        /// 添加人物
        /// </summary>
        public const string AddChr = "Farm.AddChr";

        /// <summary>
        /// 更新人物列表
        /// </summary>
        public const string UpdateChrList = "Farm.UpdateChrList";

        /// <summary>
        /// 更新人物条目
        /// </summary>
        public const string UpdateChrItem = "Farm.UpdateChrItem";

        /// <summary>
        /// 移除人物条目
        /// </summary>
        public const string RemoveChrItem = "Farm.RemoveChrItem";

        /// <summary>
        /// 更新收获量
        /// </summary>
        public const string UpdateHarvest = "Farm.UpdateHarvest";

        /// <summary>
        /// 更新进度
        /// </summary>
        public const string UpdateProgress = "Farm.UpdateProgress";

        /// <summary>
        /// 更新地块列表
        /// </summary>
        public const string UpdateFieldList = "Farm.UpdateFieldList";
    }
    public static class Weiqi
    {
        /// <summary>
        /// 执行落子
        /// </summary>
        public const string DoMove = "Weiqi.DoMove";


        /// <summary>
        /// 执行吃子
        /// </summary>
        public const string DoCapture = "Weiqi.DoCapture";
    }

    /// <summary>
    /// Bounty logs have their own add and remove strings, separate from the general RemoveLog and
    /// UpdateLog.
    /// </summary>
    public static class TraceLog
    {
        /// <summary>
        /// 将传入的日志删除
        /// </summary>
        public const string RemoveLog = "TraceLog.RemoveLog";
        /// <summary>
        /// 将传入的日志更新
        /// </summary>
        public const string UpdateLog = "TraceLog.UpdateLog";
        /// <summary>
        /// 增加穿江刺客的日志
        /// </summary>
        public const string AddBountyLog = "TraceLog.AddBountyLog";
        /// <summary>
        /// 日志页签移除编号随机的悬赏日志
        /// </summary>
        public const string RemoveBountyLog = "TraceLog.RemoveBountyLog";
    }

    /// <summary>
    /// Uses InitChrItem for adding an entry, where Kitchen and Produce use AddChrItem.
    /// </summary>
    public static class TrainingRoom
    {
        public const string InitChrItem = "TrainingRoom.InitChrItem";
        public const string UpdateChrItem = "TrainingRoom.UpdateChrItem";
        public const string RemoveChrItem = "TrainingRoom.RemoveChrItem";
    }

    /// <summary>
    /// OnInventoryChanged and OnBackpackChanged are separate strings, so a change signalled under
    /// one name is not matched by the other.
    /// </summary>
    public static class Inventory
    {
        /// <summary>
        /// 背包物品发生了改变
        /// </summary>
        public const string OnInventoryChanged = "Inventory.OnInventoryChanged";

        public const string OnBackpackChanged = "Inventory.OnBackpackChanged";
    }

    public static class School
    {
        /// <summary>
        /// 刷新学校声望
        /// </summary>
        public const string UpdatePrestige = "School.UpdatePrestige";

        /// <summary>
        /// 刷新学校道德
        /// </summary>
        public const string UpdateMoral = "School.UpdateMoral";
    }

    
    public static class Quietroom
    {
        /// <summary>
        /// 更新静室列表及人物状况
        /// </summary>
        public const string UpdateQuietroom = "Quietroom.UpdateQuietroom";
    }

    /// <summary>
    /// Adding, finishing, updating one research and updating all research are four separate
    /// strings, which keeps whole-list refreshes apart from single updates.
    /// </summary>
    public static class Tech
    {
        public const string AddResearch = "Tech.AddResearch";
        public const string OnResearchFinish = "Tech.OnResearchFinish";
        public const string UpdateAllResearch = "Tech.UpdateAllResearch";

        /// <summary>
        /// 修改研究
        /// </summary>
        public const string UpdateResearch = "Tech.UpdateResearch";
    }

    /// <summary>
    /// These research-related names carry the MainHall prefix and are distinct from the Tech
    /// research names.
    /// </summary>
    public static class MainHall
    {
        public const string UpdateEnrollList = "MainHall.UpdateEnrollList";
        public const string UpdateCurResearch = "MainHall.UpdateCurResearch";
        public const string UpdateResearchChrList = "MainHall.UpdateResearchChrList";
    }

    /// <summary>
    /// UpdateResources and UpdateResource differ by one letter in both name and value, so they are
    /// two distinct strings and easy to confuse.
    /// </summary>
    public static class Main
    {
        public const string UpdateResources = "Main.UpdateResources";

        /// <summary>
        /// 更新时间
        /// </summary>
        public const string UpdateTime = "Main.UpdateTime";

        /// <summary>
        /// 更新资源
        /// </summary>
        public const string UpdateResource = "Main.UpdateResource";

        /// <summary>
        /// 更新天气
        /// </summary>
        public const string UpdateWeather = "Main.UpdateWeather";
    }

    /// <summary>
    /// Inside Events, unqualified Time refers to this nested class rather than to any type of the
    /// same name outside, so code within Events that needs such a type has to qualify it.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// 时辰变化
        /// </summary>
        public const string OnQuarterChanged = "Time.OnQuarterChanged";

        /// <summary>
        /// 日期变化
        /// </summary>
        public const string OnDayChanged = "Time.OnDayChanged";
    }

    /// <summary>
    /// Groups nested inside MainCity add a further segment to the value, giving three-part strings
    /// such as "MainCity.UnitArriveAction.Build".
    /// </summary>
    public static class MainCity
    {
        /// <summary>
        /// 建筑选择
        /// </summary>
        public const string UpdateSelected = "MainCity.UpdateSelected";

        /// <summary>
        /// 打开建筑界面
        /// </summary>
        public const string OpenBuildingUI = "MainCity.OpenBuildingUI";

        /// <summary>
        /// 开启或关闭建筑交互按钮
        /// </summary>
        public const string ActiveTravelButton = "MainCity.ActiveTravelButton";
        public const string InitBuildings = "MainCity.InitBuildings";


        /// <summary>
        /// 单位抵达后产生的动作
        /// </summary>
        public static class UnitArriveAction
        {
            /// <summary>
            /// 开始探险
            /// </summary>
            public const string Enter = "MainCity.UnitArriveAction.Enter";

            /// <summary>
            /// 开始建造
            /// </summary>
            public const string Build = "MainCity.UnitArriveAction.Build";

            /// <summary>
            /// 开始拆迁
            /// </summary>
            public const string Remove = "MainCity.UnitArriveAction.Remove";
        }

        /// <summary>
        /// 选择角色后的动作
        /// </summary>
        public static class UnitOperation
        {
            /// <summary>
            /// Both UnitArriveAction and UnitOperation define Enter and Build. The middle segment
            /// of each value keeps those pairs distinct.
            /// </summary>
            public const string Cancel = "MainCity.UnitOperation.Cancel";

            /// <summary>
            /// 开始监视
            /// </summary>
            public const string Detail = "MainCity.UnitOperation.Detail";

            /// <summary>
            /// 开始抵达
            /// </summary>
            public const string Approach = "MainCity.UnitOperation.Approach";

            /// <summary>
            /// 开始探险？
            /// </summary>
            public const string Enter = "MainCity.UnitOperation.Enter";

            /// <summary>
            /// 开始建造？
            /// </summary>
            public const string Build = "MainCity.UnitOperation.Build";
        }
    }

    public static class Alliance
    {
        /// <summary>
        /// 更新帮派物资需求，表示相关需求已经可以满足或不能满足
        /// </summary>
        public const string UpdateDemand = "Alliance.UpdateDemand";
    }

    /// <summary>
    /// Unlike its siblings, the groups inside Editor use bare values with no Editor prefix, so they
    /// share the flat set of strings used by the top-level constants.
    /// </summary>
    public static class Editor
    {
        //为EditFunction表示的静态字段开始

        public static class EditFunction
        {
            /// <summary>
            /// The value is the member name alone, with no Editor or EditFunction segment.
            /// </summary>
            public const string UpdateArgInfo = "UpdateArgInfo";
        }
        //为EditFunction表示的静态字段结束


        //为EditMap表示的静态字段开始
        public static class Map
        {
            /// <summary>
            /// Inside Editor this class hides Events.Map, so the outer map group must be written as
            /// Events.Map from here.
            /// </summary>
            public const string ShowEntityList = "ShowEntityList";
        }
        //为EditMap表示的静态字段结束
    }

    /// <summary>
    /// SetTip's value is "Tips.AddTip", not "Tips.SetTip", while the sub-item pair matches its
    /// member names exactly.
    /// </summary>
    public static class Tips
    {
        /// <summary>
        /// 由某个名字的物体发出信号通知tips设置
        /// </summary>
        public const string SetTip = "Tips.AddTip";

        /// <summary>
        /// 某个物体发出信号通知移除tips
        /// </summary>
        public const string RemoveTip = "Tips.RemoveTip";

        public const string AddSubItem = "Tips.AddSubItem";

        public const string RemoveSubItem = "Tips.RemoveSubItem";
    }

    /// <summary>
    /// Record.AddRecord and Battle.AddRecord share a member name but have different values, so each
    /// must be referenced through its own group.
    /// </summary>
    public static class Record
    {
        /// <summary>
        /// 往记录里添加记录
        /// </summary>
        public const string AddRecord = "Record.AddRecord";
    }

    public static class Forest
    {
        /// <summary>
        /// 移除林区工人条目
        /// </summary>
        public const string RemoveWorkerInfo = "Forest.RemoveWorkerInfo";

        /// <summary>
        /// 增加林区工人条目
        /// </summary>
        public const string AddWorkerInfo = "Forest.AddWorkerInfo";

        /// <summary>
        /// 更新林区劳役者信息
        /// </summary>
        public const string UpdateWorkerInfo = "Forest.UpdateWorkerInfo";

        /// <summary>
        /// 更新木头、树苗和火种信息
        /// </summary>
        public const string UpdateAreaList = "Forest.UpdateAreaList";

    }

    public static class Quest
    {
        /// <summary>
        /// 更新任务条目
        /// </summary>
        public const string UpdateQuestItem = "Quest.UpdateQuestItem";
    }


    /// <summary>
    /// House also appears as the prefix of Building.OnDecorationListChanged, which is declared in
    /// Building, not here.
    /// </summary>
    public static class House
    {
        /// <summary>
        /// 仅用于巡查宅院——更新宅院信息
        /// </summary>
        public const string UpdateHouseInfo = "House.UpdateHouseInfo";

    }

    public static class RandomQuest
    {
        public const string QuestListChanged = "RandomQuest.QuestListChanged";
    }

    /// <summary>
    /// Spent time, started-order removal and the selectable order list each have their own name.
    /// UpdateInfo has no summary but follows the same prefix pattern.
    /// </summary>
    public static class EscortAgency
    {
        /// <summary>
        /// 更新订单的时间设置
        /// </summary>
        public const string UpdateSpentTime = "EscortAgency.UpdateSpentTime";

        /// <summary>
        /// 移除进行中订单
        /// </summary>
        public const string RemoveStartedOrderItem = "EscortAgency.RemoveStartedOrderItem";

        public const string UpdateInfo = "EscortAgency.UpdateInfo";

        /// <summary>
        /// 更新可选订单列表
        /// </summary>
        public const string UpdateSelectableOrderList = "EscortAgency.UpdateSelectableOrderList";
    }
}
