using UnityEngine;

/// <summary>
/// Base of every panel that UIManager opens: its ids, layer, open state and the five overrides.
/// </summary>
public abstract class PanelBase : MonoBehaviour
{
    public int PanelID;
    /// <summary>
    /// The PanelEnum value as int; set by UIManager when the panel is created.
    /// </summary>
    public int panelEnum;
    public PanelType panelType;
    public int layer;
    public bool Cacheable;
    /// <summary>
    /// Sampled at time zero before a reused panel shows again.
    /// </summary>
    public AnimationClip ResetAnim;
    [System.NonSerialized] public UILayer mLayer;
    [System.NonSerialized] public bool isOpen;
    protected TransformContainer mContainer;

    public TransformContainer Container
    {
        get
        {
            if (mContainer == null)
            {
                mContainer = new TransformContainer(transform);
            }
            return mContainer;
        }
    }

    protected virtual void Awake()
    {
        mContainer = new TransformContainer(transform);
    }

    /// <summary>
    /// Show opens and activates the panel before its Show runs; Hiding runs Hide and then
    /// deactivates it.
    /// </summary>
    public void SwitchStatus(UIStatus status, params object[] args)
    {
        switch (status)
        {
            case UIStatus.Show:
                isOpen = true;
                gameObject.SetActive(true);
                Show(args);
                break;
            case UIStatus.Refresh:
                Refresh(args);
                break;
            case UIStatus.Hiding:
                isOpen = false;
                Hide();
                gameObject.SetActive(false);
                break;
        }
    }

    public abstract void Init(params object[] args);

    public abstract void Show(params object[] args);

    public abstract void Refresh(params object[] args);

    public abstract void Hide();

    public abstract void UnInit();
}
