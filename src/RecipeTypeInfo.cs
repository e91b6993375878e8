using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// 配方类型信息
/// </summary>
public class RecipeTypeInfo
{
    /// <summary>
    /// 所需技能
    /// </summary>
    public SkillType Skill;

    /// <summary>
    /// 分配类型
    /// </summary>
    public DispatchType Dispatch;

    /// <summary>
    /// 科技数值:造员需求
    /// </summary>
    public string TechValueWorkerCount;

    /// <summary>
    /// 科技数值:产量修正
    /// </summary>
    public string TechValueProductCount;

    /// <summary>
    /// 造员空闲语言ID
    /// </summary>
    public int DispatchFreeText;

    /// <summary>
    /// 造员工作语言ID
    /// </summary>
    public int DispatchWorkText;

    /// <summary>
    /// 造物完成语言ID
    /// </summary>
    public int FinishText;

    /// <summary>
    /// 造物失败语言ID
    /// </summary>
    public int FailedText;

    /// <summary>
    /// 造物所有成品被取走语言ID
    /// </summary>
    public int DoneText;

    /// <summary>
    /// 配方子类型列表，用于研究树
    /// </summary>
    public List<int> SubItemTypeList;

    /// <summary>
    /// 失败时产物
    /// </summary>
    public string FailProductID;

    /// <summary>
    /// 失败时各成品被损坏的概率
    /// </summary>
    public List<float> FailRate;
}
