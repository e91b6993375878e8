/// <summary>
/// Builds a building panel from two child panels, one for production and one for decoration, that
/// share this panel's lifecycle: each child's Init, Show, Hide and UnInit run inside the matching
/// method here. Show looks up produce data by the int ID in args[0], sets up the building root tabs
/// and passes the same args to both children.
/// </summary>
public class PanelTailorRoom : PanelBase
{
    /// <summary>
    /// Paired by index with ContentRootTransNames; the third entry maps to the decoration panel.
    /// </summary>
    private string[] ContentRootNames = { "介绍", "制作" ,"设施" };

    private string[] ContentRootTransNames = { "SummaryRoot", "MainRoot","PanelDecoration" };

    private ProduceData mDroduceData;

    private PanelProduce mPanelProduce;
    private PanelDecoration mPanelDecoration;

    public override void Init(params object[] args)
    {
        mPanelProduce = mContainer["PanelProduce"].GetComponent<PanelProduce>();
        mPanelProduce.Init(this);

        mPanelDecoration = mContainer["PanelDecoration"].GetComponent<PanelDecoration>();
        mPanelDecoration.Init(this);
    }

    public override void UnInit()
    {
        mPanelProduce.UnInit();

        mPanelDecoration.UnInit();

    }

    public override void Show(params object[] args)
    {
        // Only the data's ID is used here; the children receive the raw args themselves.
        mDroduceData = SingletonMonoBehaviour<ProduceModel>.Instance.GetProduceData((int)args[0]);
        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>()
            .Init(this, mDroduceData.ID, ContentRootNames, ContentRootTransNames);

        mPanelProduce.Show(args);

        mPanelDecoration.Show(args);
    }



    public override void Refresh(params object[] args)
    {
        
    }

    public override void Hide()
    {
        mPanelProduce.Hide();

        mDroduceData = null;

        mPanelDecoration.Hide();

        mContainer["PanelBuildingRoot"].GetComponent<PanelBuildingRoot>().UnInit();

    }
}
