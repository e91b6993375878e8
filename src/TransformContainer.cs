/*
 * Gives panels one wrapper per Transform for finding descendants, reaching their UI components and
 * binding events. A static map ties each Transform to its container, and each container caches the
 * containers it found by path, so repeated lookups skip the search. The UnityEvent setters clear
 * earlier listeners first. Pointer callbacks go through one PointerListener that is added to the
 * object on first use. Check must be called to drop containers whose Transform was destroyed.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Wraps a transform for the panels: finds children by name or "a/b" path, reaches their
/// components and binds their events. One container per transform, dropped by Check once the
/// transform is destroyed.
/// </summary>
public class TransformContainer
{
    /// <summary>
    /// Shared by all containers. The constructor registers each new container here, so the
    /// Transform indexer never makes two containers for one Transform.
    /// </summary>
    private static readonly Dictionary<Transform, TransformContainer> mContainerMap = new Dictionary<Transform, TransformContainer>();
    /// <summary>
    /// Keyed by the path string as given, so "a/b" and "b" are cached separately even when they
    /// reach the same child.
    /// </summary>
    private readonly Dictionary<string, TransformContainer> mChildMap = new Dictionary<string, TransformContainer>();

    public readonly Transform transform;

    public TransformContainer(Transform trans)
    {
        transform = trans;
        mContainerMap[trans] = this;
    }

    /// <summary>
    /// A name is looked up in the whole subtree, a path ("a/b") from this transform.
    /// </summary>
    public TransformContainer this[string path]
    {
        get
        {
            // A cached container whose transform was destroyed compares equal to null under
            // Unity's equality, so the lookup falls through and searches again.
            if (mChildMap.TryGetValue(path, out var container) && container.transform != null)
            {
                return container;
            }
            // A path containing a slash is resolved relative to this transform by Transform.Find,
            // and a plain name goes to Custom.Util.FindChild.
            var trans = path.Contains("/") ? transform.Find(path) : Custom.Util.FindChild(transform, path);
            if (trans == null)
            {
                // A missing child is logged and returns null, and nothing is cached, so the next
                // call searches again.
                Debug.LogError(transform.name + ": no child " + path);
                return null;
            }
            container = this[trans];
            mChildMap[path] = container;
            return container;
        }
    }

    public TransformContainer this[Transform trans]
    {
        get
        {
            // Reuses the registered container; otherwise the new container registers itself in its
            // constructor.
            if (!mContainerMap.TryGetValue(trans, out var container))
            {
                container = new TransformContainer(trans);
            }
            return container;
        }
    }

    /// <summary>
    /// Drops the containers of destroyed transforms.
    /// </summary>
    public static void Check()
    {
        // Destroyed Transforms compare equal to null but stay as keys. They are collected first
        // and removed after the loop, because a Dictionary cannot change while it is being
        // enumerated.
        var dead = new List<Transform>();
        foreach (var o in mContainerMap)
        {
            if (o.Key == null)
            {
                dead.Add(o.Key);
            }
        }
        foreach (var t in dead)
        {
            mContainerMap.Remove(t);
        }
    }

    public GameObject gameObject => transform.gameObject;
    public RectTransform rectTransform => transform as RectTransform;
    /// <summary>
    /// This and the component properties below look the component up on every access and give null
    /// where it is absent.
    /// </summary>
    public T GetComponent<T>() => transform.GetComponent<T>();

    public Text Text => GetComponent<Text>();
    public TextMeshProUGUI TextMeshProUGUI => GetComponent<TextMeshProUGUI>();
    public Image Image => GetComponent<Image>();
    public Button Button => GetComponent<Button>();
    public Toggle Toggle => GetComponent<Toggle>();
    public CustomToggle CustomToggle => GetComponent<CustomToggle>();
    public ToggleGroup ToggleGroup => GetComponent<ToggleGroup>();
    public Dropdown Dropdown => GetComponent<Dropdown>();
    public TMP_Dropdown TMP_Dropdown => GetComponent<TMP_Dropdown>();
    public InputField InputField => GetComponent<InputField>();
    public TMP_InputField TMP_InputField => GetComponent<TMP_InputField>();
    public Slider Slider => GetComponent<Slider>();
    public ScrollRect ScrollRect => GetComponent<ScrollRect>();
    public ItemList ItemList => GetComponent<ItemList>();
    public TabGroup TabGroup => GetComponent<TabGroup>();
    public TreeView TreeView => GetComponent<TreeView>();

    public bool Active
    {
        // Uses activeSelf, so a child set active still reads true while one of its parents is
        // hidden.
        get => transform.gameObject.activeSelf;
        set => transform.gameObject.SetActive(value);
    }

    public void SetActive(bool active)
    {
        transform.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shows the child of that name and hides its siblings.
    /// </summary>
    public void Switch(string name)
    {
        // Children that share the name are all shown.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(child.name == name);
        }
    }

    /// <summary>
    /// Shows the child at that index and hides its siblings; -1 hides them all.
    /// </summary>
    public void Switch(int index)
    {
        // Index -1, or any index past the last child, matches no child and hides them all.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }

    // The Set... methods replace the listeners that were bound before, so reused rows bind once.
    public void SetButtonOnClick(UnityAction action)
    {
        var onClick = Button.onClick;
        onClick.RemoveAllListeners();
        onClick.AddListener(action);
    }

    public void SetToggleOnValueChanged(UnityAction<bool> action)
    {
        Toggle.onValueChanged.RemoveAllListeners();
        Toggle.onValueChanged.AddListener(action);
    }

    public void SetCustomToggleOnValueChanged(UnityAction<bool> action)
    {
        CustomToggle.onValueChanged.RemoveAllListeners();
        CustomToggle.onValueChanged.AddListener(action);
    }

    public void SetDropdownOnValueChanged(UnityAction<int> action)
    {
        Dropdown.onValueChanged.RemoveAllListeners();
        Dropdown.onValueChanged.AddListener(action);
    }

    public void SetInputFieldOnEndEdit(UnityAction<string> action)
    {
        InputField.onEndEdit.RemoveAllListeners();
        InputField.onEndEdit.AddListener(action);
    }

    public void SetTMPInputFieldOnEndEdit(UnityAction<string> action)
    {
        TMP_InputField.onEndEdit.RemoveAllListeners();
        TMP_InputField.onEndEdit.AddListener(action);
    }

    /// <summary>
    /// These assign rather than add, so each call replaces the callback of that kind on the
    /// object's single PointerListener.
    /// </summary>
    public void SetOnClick(Action<GameObject, PointerEventData> action) => Listener.onClick = action;
    public void SetOnDoubleClick(Action<GameObject, PointerEventData> action) => Listener.onDoubleClick = action;
    public void SetOnRightClick(Action<GameObject, PointerEventData> action) => Listener.onRightClick = action;
    public void SetOnBeginDrag(Action<GameObject, PointerEventData> action) => Listener.onBeginDrag = action;
    public void SetOnDrag(Action<GameObject, PointerEventData> action) => Listener.onDrag = action;
    public void SetOnEndDrag(Action<GameObject, PointerEventData> action) => Listener.onEndDrag = action;

    private PointerListener Listener
    {
        get
        {
            var listener = GetComponent<PointerListener>();
            // Adds a PointerListener only when none exists, so every pointer setter shares one
            // component.
            return listener != null ? listener : gameObject.AddComponent<PointerListener>();
        }
    }

    /// <summary>
    /// Passes the pointer events of its object to the callbacks set on the container.
    /// </summary>
    public class PointerListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action<GameObject, PointerEventData> onClick, onDoubleClick, onRightClick, onBeginDrag, onDrag, onEndDrag;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Right clicks go to onRightClick whatever their count. For other buttons Unity counts
            // quick clicks: the first click of a double click fires onClick with clickCount 1, the
            // second fires onDoubleClick with 2, and a third fires onClick again.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                onRightClick?.Invoke(gameObject, eventData);
            }
            else if (eventData.clickCount == 2)
            {
                onDoubleClick?.Invoke(gameObject, eventData);
            }
            else
            {
                onClick?.Invoke(gameObject, eventData);
            }
        }

        /// <summary>
        /// Callbacks that were never set are skipped by the null-conditional call.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) => onBeginDrag?.Invoke(gameObject, eventData);
        public void OnDrag(PointerEventData eventData) => onDrag?.Invoke(gameObject, eventData);
        public void OnEndDrag(PointerEventData eventData) => onEndDrag?.Invoke(gameObject, eventData);
    }
}
