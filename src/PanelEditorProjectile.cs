/*
 * Lists all projectiles from ProjectileModel and edits the selected one's name and asset name,
 * showing the asset as a sprite. Turning a row's toggle on sets mCurProjectileID and fills the
 * detail fields. Edits go straight into the info object the model returns; Save persists them and
 * Revert resets them. OK reports the current ID to the optional callback given to Show and then
 * closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorProjectile : PanelBase
{
    private ItemList mProjectileItemList;

    private int mCurProjectileID;

    private Action<int> mCallback;

    public override void Init(params object[] args)
    {
        mProjectileItemList = mContainer["ProjectileItemList"].ItemList;
        mProjectileItemList.Init(null);
        
        mContainer["AddBtn"].SetButtonOnClick(OnAddBtnClick);
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
        mContainer["SaveBtn"].SetButtonOnClick(OnSaveBtnClick);
        mContainer["RevertBtn"].SetButtonOnClick(OnRevertBtnClick);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
    }

    public override void UnInit()
    {

    }

    public override void Show(params object[] args)
    {
        // With at least two args, the first is the starting ID and the second the callback.
        // Otherwise the ID resets to 0 and mCallback keeps its current value.
        if (args.Length > 1)
        {
            mCurProjectileID = (int)args[0];
            mCallback = (Action<int>)args[1];
        }
        else
        {
            mCurProjectileID = 0;
        }

        UpdateProjectileList();
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {
        mCallback = null;
    }

    private void UpdateProjectileList()
    {
        mProjectileItemList.Clear();

        foreach (var pair in ProjectileModel.Instance.GetProjectileMap())
        {
            var projectileInfo = pair.Value;
            var containerTrans = mProjectileItemList.InstantiateItem(-1);
            var container = mContainer[containerTrans];
            container["IDText"].Text.text = projectileInfo.ID.ToString();
            container["NameText"].Text.text = projectileInfo.Name.ToString();
            // Only a toggle turning on selects a row; turning off is ignored.
            container["Toggle"].SetToggleOnValueChanged((isOn) =>
            {
                if(isOn)
                {
                    mCurProjectileID = projectileInfo.ID;
                    UpdateCurProjectileInfo();
                }
            });
        }
    }

    private void UpdateCurProjectileInfo()
    {
        var info = ProjectileModel.Instance.GetProjectileInfo(mCurProjectileID);
        mContainer["IDInputField"].InputField.text = info.ID.ToString();
        // Each field's handler is removed before its text is set and reattached afterwards, bound
        // to the current info. On end edit, the handler writes the text into that info and calls
        // this method again, which rebinds the handlers and reloads the sprite.
        mContainer["NameInputField"].SetInputFieldOnEndEdit(null);
        mContainer["NameInputField"].InputField.text = info.Name.ToString();
        mContainer["NameInputField"].SetInputFieldOnEndEdit((content) =>
        {
            info.Name = content;
            UpdateCurProjectileInfo();
        });

        mContainer["AssetNameInputField"].SetInputFieldOnEndEdit(null);
        mContainer["AssetNameInputField"].InputField.text = info.AssetName.ToString();
        mContainer["AssetNameInputField"].SetInputFieldOnEndEdit((content) =>
        {
            info.AssetName = content;
            UpdateCurProjectileInfo();
        });

        Sprite sprite = ResourcesManager.Instance.GetPrefab<Sprite>(info.AssetName);
        mContainer["AssetImage"].Image.sprite = sprite;
    }

    // Events:
    private void OnAddBtnClick()
    {
        // The new projectile becomes current; then the list is rebuilt and the details are filled
        // from its info.
        var info = ProjectileModel.Instance.AddProjectile();
        mCurProjectileID = info.ID;
        UpdateProjectileList();
        UpdateCurProjectileInfo();
    }
    private void OnOKBtnClick()
    {
        if(mCallback != null)
        {
            mCallback.Invoke(mCurProjectileID);
        }

        UIManager.Instance.CloseUnique(PanelEnum.EditorProjectile);
    }
    private void OnSaveBtnClick()
    {
        ProjectileModel.Instance.SaveInfo();
    }
    private void OnCloseBtnClick()
    {
        UIManager.Instance.CloseUnique(PanelEnum.EditorProjectile);
    }
    private void OnRevertBtnClick()
    {
        // After Revert only the list is rebuilt; the detail fields refresh the next time a row is
        // toggled on.
        ProjectileModel.Instance.Revert();
        UpdateProjectileList();
    }
}
