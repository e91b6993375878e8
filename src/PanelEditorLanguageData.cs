using System;
using System.Collections.Generic;

/// <summary>
/// The editors' text editor: one row for each language of the localization config, showing that
/// language's text at the path ("12/Name": the child "12", its text "Name"). Opened with
/// (LanguageData, callback, path) or (text kind, config key, callback, path). OK writes the texts
/// and saves each language's file where LocalizationManager keeps it; a child block (a quest
/// stage's texts) is saved by its editor with its owner.
/// </summary>
public class PanelEditorLanguageData : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action<string> mCallback;

	/// <summary>
	/// 文本路径
	/// </summary>
	string mPath;

	/// <summary>
	/// 是否为LocalizationManager保存的整份文本
	/// </summary>
	bool mKept;

	/// <summary>
	/// 每行的语言序号和该语言的文本数据
	/// </summary>
	List<KeyValuePair<int, LanguageData>> mLanguageDataList = new List<KeyValuePair<int, LanguageData>>();

	/// <summary>
	/// 列表
	/// </summary>
	ItemList mItemList;

	public override void Init(params object[] args)
	{
		mItemList = mContainer["LanguageList"].ItemList;
		mItemList.Init();
		mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
		mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
	}

	public override void UnInit()
	{

	}

	public void OnOKBtnClick()
	{
		string key = mPath.Substring(mPath.LastIndexOf('/') + 1);
		for (int i = 0; i < mLanguageDataList.Count; i++)
		{
			LanguageData data = mLanguageDataList[i].Value;
			GetTextData(data).SetText(key, mContainer[mItemList.GetItem(i)]["ValueInputField"].InputField.text);
			if (mKept)
			{
				Singleton<LocalizationManager>.Instance.SaveLanguageData(data.Type, data.ID, data, mLanguageDataList[i].Key);
			}
		}
		if (mCallback != null)
		{
			mCallback(mPath);
		}
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}

	public void OnCloseBtnClick()
	{
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}

	public override void Show(params object[] args)
	{
		LocalizationManager localization = Singleton<LocalizationManager>.Instance;
		int next = args[0] is LanguageData ? 1 : 2;
		LanguageData languageData = next == 1 ? (LanguageData)args[0] : localization.GetLanguageData(Convert.ToInt32(args[0]), (string)args[1]);
		mKept = localization.mTextMap[languageData.Type].TryGetValue(languageData.ID, out LanguageData kept) && kept == languageData;
		mCallback = (Action<string>)args[next];
		mPath = (string)args[next + 1];
		string key = mPath.Substring(mPath.LastIndexOf('/') + 1);
		mItemList.Clear();
		List<LocalizationConfig> languages = localization.GetAllLanguages();
		for (int i = 0; i < languages.Count; i++)
		{
			// The other languages are read from their own files; one without this text gets no row.
			LanguageData data = i == localization.GetCurLanguageID() ? languageData : localization.LoadLanguageData(languageData.Type, languageData.ID, i);
			if (data == null || GetTextData(data) == null)
			{
				continue;
			}
			mLanguageDataList.Add(new KeyValuePair<int, LanguageData>(i, data));
			TransformContainer item = mContainer[mItemList.InstantiateItem()];
			item["Name"].Text.text = languages[i].Name;
			item["ValueInputField"].InputField.text = GetTextData(data).GetText(key);
		}
	}

	/// <summary>
	/// The data holding the path's text: each key before the last names a child.
	/// </summary>
	private LanguageData GetTextData(LanguageData data)
	{
		string[] keys = mPath.Split('/');
		for (int i = 0; i < keys.Length - 1 && data != null; i++)
		{
			data = data[keys[i]];
		}
		return data;
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		mCallback = null;
		mLanguageDataList.Clear();
	}
}
