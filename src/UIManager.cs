/*
 * Owns all UI panels, parenting each under a numbered layer canvas that has its own orthographic
 * camera. Open and OpenUnique load panels by prefab name or reuse existing ones. Close unregisters
 * pop-ups, frees blockers and keeps cacheable panels in a recency list of up to six, destroying
 * evicted closed ones. PopUpPanelList drives the Escape key, which closes the newest pop-up. Click
 * blockers are pooled, and a counter gates raycasts on the shared CanvasGroup.
 */
using System;
using System.Collections.Generic;
using Custom;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIManager : SingletonMonoBehaviour<UIManager>
{
	/// <summary>
	/// Reused buffer for the four corners filled by GetWorldCorners in AddMasker.
	/// </summary>
	private Vector3[] Vector3Array = new Vector3[4];
	/// <summary>
	/// Keyed by PanelID, the panel transform's instance ID. Entries are added in InitPanel and
	/// removed only by Destroy.
	/// </summary>
	private Dictionary<int, PanelBase> mPanelDict = new Dictionary<int, PanelBase>();
	private Dictionary<int, GameObject> BlockerMap = new Dictionary<int, GameObject>();
	/// <summary>
	/// Memoises prefab names: enum member X maps to "PanelX.prefab".
	/// </summary>
	private Dictionary<int, string> PanelNameMap = new Dictionary<int, string>();
	/// <summary>
	/// Maps an enum ID to the PanelID of its single instance for OpenUnique, CloseUnique and
	/// GetUniquePanel.
	/// </summary>
	private Dictionary<int, int> UniquePanelMap = new Dictionary<int, int>();
	/// <summary>
	/// Oldest closed-cacheable panel at First, most recently closed at Last.
	/// </summary>
	private LinkedList<PanelBase> CachePanelList = new LinkedList<PanelBase>();
	private Stack<GameObject> BlockerStack = new Stack<GameObject>();
	/// <summary>
	/// Newest pop-up at index 0. Open paths insert there, Close removes, and Escape closes index 0.
	/// </summary>
	private List<int> PopUpPanelList = new List<int>();
	private Transform mUIRootTransform;
	private List<UILayer> mLayerTransList;
	private ObjectPool mLayerPool;
	private const int CacheCount = 6;

	public CanvasGroup cg;

	public AudioClip OpenAudio;

	public AudioClip IdleAudio;

	public AudioClip HideAudio;

	/// <summary>
	/// Count of outstanding SetInteractable(false) calls. Raycasts pass only while it is zero.
	/// </summary>
	public int nonBlocksRaycasts;

	/// <summary>
	/// Runs Init lazily on first access if the root has not been found yet.
	/// </summary>
	public Transform UIRoot
	{
		get
		{
			if (mUIRootTransform == null)
			{
				Init();
			}
			return mUIRootTransform;
		}
	}

	/// <summary>
	/// Keeps UIRoot across scene loads with DontDestroyOnLoad and creates layers 0 and 1 up front.
	/// </summary>
	public override void Init()
	{
		var uiroot = Util.Find("UIRoot");
		mUIRootTransform = uiroot.transform;
		DontDestroyOnLoad(uiroot);
		var layerTmplTrans = Util.FindChild(mUIRootTransform, "LayerTemplate");
		mLayerPool = gameObject.AddComponent<ObjectPool>();
		mLayerPool.Init(layerTmplTrans);
		mLayerTransList = new List<UILayer>();
		var layerNum = 2;
		for (var i = 0; i < layerNum; i++)
		{
			CreateLayer();
		}
	}
	
	/// <summary>
	/// The index is taken from the current count, so names and camera depth stay unique: layer 2
	/// gets depth 102 and draws above layer 1. Depth-only clearing lets each layer's camera render
	/// over the ones below.
	/// </summary>
	public UILayer CreateLayer()
	{
		var uiLayer = new UILayer();
		var t = mLayerPool.Get(true);
		var i = mLayerTransList.Count;
		t.name = "layer" + i;
		t.SetParent(mUIRootTransform);
		uiLayer.layerTrans = t;

		var ucameraObj = new GameObject("uicamera" + i);
		var camera = ucameraObj.AddComponent<Camera>();
		camera.orthographic = true;
		ucameraObj.transform.SetParent(mUIRootTransform);
		ucameraObj.transform.localPosition = Vector3.zero;
		camera.clearFlags = CameraClearFlags.Depth;
		camera.depth = 100 + i;
		
		var canvas = t.GetComponent<Canvas>();
		canvas.worldCamera = camera;

		uiLayer.camera = camera;
		uiLayer.canvas = canvas;
		mLayerTransList.Add(uiLayer);
		return uiLayer;
	}


	/// <summary>
	/// Creates every missing layer up to the index. With 2 layers, asking for index 4 creates
	/// layers 2, 3 and 4.
	/// </summary>
	public UILayer GetLayer(int index)
	{
		if (mLayerTransList.Count > index)
		{
			return mLayerTransList[index];
		}

		for (var i = mLayerTransList.Count; i <= index; i++)
		{
			CreateLayer();
		}

		return mLayerTransList[index];
	}

	/// <summary>
	/// An existing instance is brought to the front and its ResetAnim is sampled at time zero. It
	/// is re-registered as a pop-up and shown only if closed, otherwise refreshed with the new
	/// args. Returns null if the prefab fails to load.
	/// </summary>
	public PanelBase OpenUnique(PanelEnum panelEnum, params object[] args)
	{
		var id = (int) panelEnum;
		
		PanelBase panelBase = null;
		if (UniquePanelMap.TryGetValue(id, out var p))
		{
			// Destroy removes an ID from both maps together, so a mapped ID is present in
			// mPanelDict.
			panelBase = mPanelDict[p];
			panelBase.transform.SetAsLastSibling();
			if (panelBase.ResetAnim != null)
			{
				panelBase.ResetAnim.SampleAnimation(panelBase.gameObject, 0.0F);
			}

			if (!panelBase.isOpen)
			{
				if (panelBase.panelType == PanelType.PopUp)
				{
					PopUpPanelList.Insert(0, panelBase.PanelID);
				}

				panelBase.SwitchStatus(UIStatus.Show, args);
			}
			else
			{
				panelBase.SwitchStatus(UIStatus.Refresh, args);
			}
		}
		else
		{
			if (!PanelNameMap.TryGetValue(id, out var name))
			{
				name = "Panel" + panelEnum + ".prefab";
				PanelNameMap[id] = name;
			}

			var go = Singleton<ResourcesManager>.Instance.GetInstance(name) as GameObject;
			if (go != null)
			{
				var trans = go.transform;
				go.SetActive(true);
				trans.name = name;
				panelBase = trans.GetComponent<PanelBase>();
				panelBase.panelEnum = id;
				panelBase.PanelID = panelBase.transform.GetInstanceID();
				UniquePanelMap[id] = panelBase.PanelID;

				InitPanel(panelBase, args);
			}
		}

		return panelBase;
	}
	
	/// <summary>
	/// Reuses only a closed cached panel of the same enum. Otherwise it loads a new instance, so
	/// several copies can be open at once.
	/// </summary>
	public PanelBase Open(PanelEnum panelEnum, params object[] args)
	{
		var id = (int) panelEnum;

		PanelBase panelBase;
		if (TryGetCache(id, out panelBase))
		{
			panelBase.transform.SetAsLastSibling();
			if (panelBase.ResetAnim != null)
			{
				panelBase.ResetAnim.SampleAnimation(panelBase.gameObject, 0.0F);
			}

			// Close removed this panel from the pop-up list, so it is added back at the front.
			if (panelBase.panelType == PanelType.PopUp)
			{
				PopUpPanelList.Insert(0, panelBase.PanelID);
			}

			panelBase.SwitchStatus(UIStatus.Show, args);
		}
		else
		{
			if (!PanelNameMap.TryGetValue(id, out var name))
			{
				name = "Panel" + panelEnum + ".prefab";
				PanelNameMap[id] = name;
			}

			var go = Singleton<ResourcesManager>.Instance.GetInstance(name) as GameObject;
			if (go != null)
			{
				var trans = go.transform;
				go.SetActive(true);
				trans.name = name;
				panelBase = trans.GetComponent<PanelBase>();
				panelBase.panelEnum = id;
				panelBase.PanelID = panelBase.transform.GetInstanceID();

				InitPanel(panelBase, args);
			}
		}
		return panelBase;
	}

	/// <summary>
	/// The panel is parented without keeping world position so its local layout applies inside the
	/// layer. mLayer is set before Init so Init can use it. Add throws on a duplicate PanelID.
	/// </summary>
	private void InitPanel(PanelBase panelBase, params object[] args)
	{
		var layerTrans = GetLayer(panelBase.layer);
		panelBase.transform.SetParent(layerTrans.layerTrans, false);
		if (panelBase.panelType == PanelType.PopUp)
		{
			PopUpPanelList.Insert(0, panelBase.PanelID);
		}

		mPanelDict.Add(panelBase.PanelID, panelBase);
		panelBase.mLayer = layerTrans;
		panelBase.Init(args);
		panelBase.SwitchStatus(UIStatus.Show, args);
	}
	
	/// <summary>
	/// 尝试从CachePanelList从获取缓存，该方法不对Cache做删除操作
	/// </summary>
	/// <param name="panelEnumID"></param>
	/// <param name="panelBase"></param>
	/// <returns></returns>
	private bool TryGetCache(int panelEnumID, out PanelBase panelBase)
	{
		// Scans from the oldest entry and returns the first closed panel with a matching enum.
		for(var node = CachePanelList.First; node != null; node = node.Next)
		{
			if(node.Value.panelEnum == panelEnumID && !node.Value.isOpen)
			{
				panelBase = node.Value;
				return true;
			}
		}
		
		panelBase = null;
		return false;
	}

	/// <summary>
	/// Does nothing if the panel is already closed. Steps run in order: remove from the pop-up
	/// list, release its blocker, update the cache, then switch to Hiding.
	/// </summary>
	public void Close(PanelBase panelBase)
	{
		if (panelBase.isOpen)
		{
			if (panelBase.panelType == PanelType.PopUp)
			{
				for (var i = 0; i < PopUpPanelList.Count; i++)
				{
					if (PopUpPanelList[i] == panelBase.PanelID)
					{
						PopUpPanelList.RemoveAt(i);
						break;
					}
				}
			}

			if (BlockerMap.TryGetValue(panelBase.PanelID, out var blocker))
			{
				Singleton<ResourcesManager>.Instance.ReleaseInstance(blocker);
				BlockerMap.Remove(panelBase.PanelID);
			}

			if (panelBase.Cacheable)
			{
				// A panel already cached is moved to the back as most recent. A new one is
				// appended. If the list then holds seven, the front entry is dropped and destroyed
				// only when closed; an open one stays alive but leaves the cache.
				var node = CachePanelList.First;
				for(;node != null; node = node.Next)
				{
					if(node.Value.PanelID == panelBase.PanelID)
					{
						break;
					}
				}
				
				if(node != null)
				{
					CachePanelList.Remove(node);
					CachePanelList.AddLast(node);
				}
				else
				{
					CachePanelList.AddLast(panelBase);
					if (CachePanelList.Count > CacheCount)
					{
						var val = CachePanelList.First.Value;
						if (!val.isOpen)
						{
							Destroy(val);
						}

						CachePanelList.RemoveFirst();
					}
				}
			}

			panelBase.SwitchStatus(UIStatus.Hiding);
		}
	}

	public void Close(int panelID)
	{
		if (mPanelDict.TryGetValue(panelID, out var panelBase))
		{
			Close(panelBase);
		}
	}

	public void CloseUnique(PanelEnum panelEnum)
	{
		var id = (int) panelEnum;
		if (UniquePanelMap.TryGetValue(id, out var panelID))
		{
			Close(mPanelDict[panelID]);
		}
	}
	

	/// <summary>
	/// The unique mapping is removed only if it points to this instance, so destroying another copy
	/// of the same enum leaves it intact.
	/// </summary>
	public void Destroy(PanelBase panelBase)
	{
		panelBase.UnInit();
		mPanelDict.Remove(panelBase.PanelID);
		if (UniquePanelMap.TryGetValue(panelBase.panelEnum, out var e))
		{
			if (panelBase.PanelID == e)
			{
				UniquePanelMap.Remove(panelBase.panelEnum);
			}
		}

		Singleton<ResourcesManager>.Instance.ReleaseInstance(panelBase.gameObject);
		TransformContainer.Check();
	}

	/// <summary>
	/// Values are copied first because Close can evict and Destroy a cached panel, which removes
	/// from mPanelDict during the loop.
	/// </summary>
	public void CloseAll()
	{
		using (ListPool<PanelBase>.Block(out List<PanelBase> panels))
		{
			foreach (var o in mPanelDict)
			{
				panels.Add(o.Value);
			}

			foreach (var panel in panels)
			{
				Close(panel);
			}
		}
	}

	/// <summary>
	/// Deactivates open panels without changing isOpen or PopUpPanelList. The Escape handler's
	/// activeSelf check keeps a hidden pop-up from being closed.
	/// </summary>
	public void HideAll()
	{
		foreach (var o in mPanelDict)
		{
			var panel = o.Value;
			if (!panel.isOpen) continue;
			panel.gameObject.SetActive(false);
			if (BlockerMap.TryGetValue(o.Key, out var blocker))
			{
				Singleton<ResourcesManager>.Instance.ReleaseInstance(blocker);
			}
		}
		BlockerMap.Clear();
	}

	/// <summary>
	/// Re-inserts open pop-ups that are missing from the back-key list; entries already listed
	/// are kept as they are.
	/// </summary>
	public void ShowAll()
	{
		foreach (var o in mPanelDict)
		{
			var panel = o.Value;
			if (!panel.isOpen) continue;
			panel.gameObject.SetActive(true);
			if (panel.panelType == PanelType.PopUp && !PopUpPanelList.Contains(panel.PanelID))
			{
				PopUpPanelList.Insert(0, panel.PanelID);
			}
		}
	}

	public PanelBase GetUniquePanel(PanelEnum panelEnum)
	{
		var id = (int) panelEnum;
		if (UniquePanelMap.TryGetValue(id, out var e))
		{
			return mPanelDict[e];
		}
		return null;
	}

	/// <summary>
	/// Escape is ignored while EscKeyLock is nonzero. With no pop-ups listed, it opens Option only
	/// when the unique Main panel is open.
	/// </summary>
	private void Update()
	{
		if (GameTempValue.EscKeyLock == 0 && Input.GetKeyDown(KeyCode.Escape))
		{
			if (PopUpPanelList.Count > 0)
			{
				var tmp = mPanelDict[PopUpPanelList[0]];
				if (tmp.gameObject.activeSelf)
				{
					Close(tmp);
				}
			}
			else
			{
				var panel = GetUniquePanel(PanelEnum.Main);
				if(panel != null && panel.isOpen)
				{
					OpenUnique(PanelEnum.Option);
				}
			}
		}
	}

	/// <summary>
	/// A null clip falls back to the default. Nothing plays when both are null, and the two other
	/// audio methods behave the same way.
	/// </summary>
	public void PlayOpenAudio(AudioClip clip)
	{
		clip = clip ?? OpenAudio;

		if (clip != null)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudio(clip);
		}
	}

	public void PlayIdleAudio(AudioClip clip)
	{
		clip = clip ?? IdleAudio;

		if (clip != null)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudio(clip);
		}
	}

	public void PlayHideAudio(AudioClip clip)
	{
		clip = clip ?? HideAudio;

		if (clip != null)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayAudio(clip);
		}
	}

	/// <summary>
	/// Enable and disable calls nest, with the count clamped at zero. For example, two disables
	/// then one enable leave 1, so raycasts stay blocked.
	/// </summary>
	public void SetInteractable(bool isEnable)
	{
		if (isEnable)
		{
			nonBlocksRaycasts--;
		}
		else
		{
			nonBlocksRaycasts++;
		}

		if (nonBlocksRaycasts < 0)
		{
			nonBlocksRaycasts = 0;
		}

		cg.blocksRaycasts = nonBlocksRaycasts == 0;
	}

	/// <summary>
	/// Walks siblings from the topmost, skipping inactive ones. Returns false if an active sibling
	/// lies above the panel or the panel is not found.
	/// </summary>
	public bool IsTopInLayer(PanelBase panel)
	{
		for (var i = panel.mLayer.layerTrans.childCount - 1; i >= 0; i--)
		{
			var tempPanel = panel.mLayer.layerTrans.GetChild(i);
			if (tempPanel == panel.transform)
			{
				return true;
			}

			if (tempPanel.gameObject.activeSelf)
			{
				return false;
			}
		}

		return false;
	}

	/// <summary>
	/// Only one blocker per panel, and a repeat call is ignored. Listeners are cleared so a pooled
	/// blocker keeps no earlier panel's callbacks, and a click runs the callback and then returns
	/// the blocker to the pool.
	/// </summary>
	public void AddBlocker(int panelID, UILayer uILayer, UnityAction callback)
	{
		if (BlockerMap.TryGetValue(panelID, out var blocker))
		{
			return;
		}

		if (BlockerStack.Count > 0)
		{
			blocker = BlockerStack.Pop();
		}
		else
		{
			blocker = Singleton<ResourcesManager>.Instance.GetInstance("Blocker.prefab") as GameObject;
		}

		blocker.transform.SetParent(uILayer.layerTrans, false);
		var btn = blocker.GetComponent<Button>();
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(callback);
		btn.onClick.AddListener(()=> RemoveBlocker(panelID));
		BlockerMap[panelID] = blocker;
		blocker.SetActive(true);
	}

	/// <summary>
	/// Pools the blocker for reuse, while Close and HideAll release blockers through
	/// ResourcesManager instead.
	/// </summary>
	public void RemoveBlocker(int panelID)
	{
		if (BlockerMap.TryGetValue(panelID, out var blocker))
		{
			blocker.SetActive(false);
			BlockerStack.Push(blocker);
			BlockerMap.Remove(panelID);
		}
	}

	/// <summary>
	/// Placed on layer 4, which GetLayer creates if needed. Corners 0 and 2 are the bottom-left and
	/// top-right, so _Area carries xmin, xmax, ymin and ymax in world space.
	/// </summary>
	public void AddMasker(RectTransform targetRect, Action callback)
	{
		var go = Singleton<ResourcesManager>.Instance.GetInstance("Masker.prefab") as GameObject;
		go.GetComponent<Masker>().mCallback = callback;
		var mLayer = GetLayer(4);
		go.transform.SetParent(mLayer.layerTrans, false);
		var mat = go.GetComponent<Image>().material;
		targetRect.GetWorldCorners(Vector3Array);
		mat.SetVector("_Area",
			new Vector4(Vector3Array[0].x, Vector3Array[2].x, Vector3Array[0].y, Vector3Array[2].y));
		go.SetActive(true);
	}

	/// <summary>
	/// Finds the masker by its tag rather than by a stored reference.
	/// </summary>
	public void RemoveMasker()
	{
		var go = GameObject.FindGameObjectWithTag("CustomMasker");

		Singleton<ResourcesManager>.Instance.ReleaseInstance(go);
	}
}
