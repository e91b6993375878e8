/*
 * Shows the end-of-battle result panel: Show takes a BattleResult as its first argument, switches
 * the result root to the matching child, and on a win or loss hands out experience and potential.
 * Experience is worked out for every pairing of one of my entities with one enemy entity and
 * summed per character ID. Enemies receive theirs with no display, while each of my characters
 * gets a message row with name, experience and potential gain. SetExp takes pooled dictionaries
 * and lists at its start and returns them at its end. Closing exits the battle through
 * BattleManager and then closes the panel.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Skill;

public class PanelBattleOver : PanelBase
{
    #region
    private ItemList MsgList;
    #endregion

    #region Override
    public override void Init(params object[] args)
    {
        MsgList = mContainer["root/ResultRoot/MsgList"].ItemList;
        MsgList.Init();
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);

    }

    public override void UnInit() { }
    
    public override void Show(params object[] args)
    {
        // Empties the message list first so rows from an earlier showing do not pile up with the
        // new ones.
        MsgList.Clear(true);
        // args[0] must be a boxed BattleResult; the unboxing cast throws on any other type, and a
        // missing argument throws on the index.
        SetResult((BattleResult)args[0]);
    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide() { }

    #endregion


    private void SetResult(BattleResult battleResult)
    {
        // Only a win or a loss calls SetExp, so surrender and escape grant no experience or
        // potential and leave the message list empty; any other value changes nothing.
        switch (battleResult)
        {
            case BattleResult.PlayerWin:
                mContainer["ResultRoot"].Switch("WinRoot");
                SetExp(true);
                break;
            case BattleResult.PlayerLose:
                mContainer["ResultRoot"].Switch("LoseRoot");
                SetExp(false);
                break;
            case BattleResult.PlayerSurrender:
                mContainer["ResultRoot"].Switch("SurrenderRoot");
                break;
            case BattleResult.PlayerEscape:
                mContainer["ResultRoot"].Switch("EscapeRoot");
                break;
        }
    }

    private void SetExp(bool isWin)
    {
        var myDict = DictionaryPool<int, int>.Get();
        var enemyDict = DictionaryPool<int, int>.Get();

        var myEntitys = ListPool<BattleEntity>.Get();
        var enemyEntitys = ListPool<BattleEntity>.Get();
        BattleManager.Instance.GetEntityList(TeamType.My, myEntitys);
        BattleManager.Instance.GetEntityList(TeamType.Enemy, enemyEntitys);

        // Every one of my entities is scored against every enemy, so in a 2 vs 3 fight each of
        // mine sums three results and each enemy sums two; the enemy side uses its own WuXing,
        // swapped ranks and the opposite win flag.
        foreach (BattleEntity myEntity in myEntitys)
        {
            foreach (BattleEntity enemyEntity in enemyEntitys)
            {
                var myRank = myEntity.mChr.GetRank();
                var enemyRank = enemyEntity.mChr.GetRank();
                var myWuxing = myEntity.mChr.GetCurrentValue(CharacterPropertyType.WuXing);
                var enemyWuxing = enemyEntity.mChr.GetCurrentValue(CharacterPropertyType.WuXing);

                var myExp = BattleManager.Instance.CalcGainExperience(myWuxing, myRank, enemyRank, isWin);
                var enemyExp = BattleManager.Instance.CalcGainExperience(enemyWuxing, enemyRank, myRank, !isWin);

                // TryGetValue leaves the old value at 0 for an ID not seen yet, so each total
                // starts from zero.
                myDict.TryGetValue(myEntity.ChrID, out var oldMyExp);
                myDict[myEntity.ChrID] = oldMyExp + myExp;
                enemyDict.TryGetValue(enemyEntity.ChrID, out var oldEnemyExp);
                enemyDict[enemyEntity.ChrID] = oldEnemyExp + enemyExp;
            }
        }

        // Potential grows only on a win: each enemy adds rank squared times 0.2 times a random 0.9
        // to 1.1, so two rank-5 enemies give about 5 + 5 = 10; on a loss it stays 0.
        var potential = 0f;
        foreach (var enemyEntity in enemyEntitys)
        {
            var enemyRank = enemyEntity.mChr.GetRank();
            if (isWin)
            {
                potential += enemyRank * enemyRank * 0.2f * UnityEngine.Random.Range(0.9f, 1.1f);
            }
        }

        // Divided by the square of my team size, so 10 shared by 2 characters becomes 2.5; a
        // Compete battle divides that again by 3.
        potential /= myEntitys.Count * myEntitys.Count;

        if ( BattleManager.Instance.BattleType == BattleType.Compete )
        {
            potential /= 3f;
        }

        foreach (var item in enemyDict)
        {
            // Enemy experience is applied through CharacterModel by ID, with no message row.
            CharacterModel.Instance.GetChrByID(item.Key).ChangeStatRawValue(CharacterPropertyType.Experience, item.Value);
        }

        for (int i = 0; i < myEntitys.Count; i++)
        {
            var chrID = myEntitys[i].ChrID;
            var chr = CharacterModel.Instance.GetChrByID(chrID);
            myDict.TryGetValue(chrID, out var exp);
            chr.ChangeStatRawValue(CharacterPropertyType.Experience, exp);
            // Each character's gain is the shared value times its own WuXing; the stored total is
            // clamped to 0..MaxPotential, while the row shows the unclamped gain truncated to int.
            var potentialValue = potential * chr.GetCurrentValue(CharacterPropertyType.WuXing);
            chr.playerCharacterData.Potential = Mathf.Clamp(chr.playerCharacterData.Potential + potentialValue, 0, CharacterModel.Instance.mGameData.MaxPotential);
            

            var msgItem = mContainer[MsgList.InstantiateItem()];
            msgItem["Name"].TextMeshProUGUI.text = chr.GetName();
            using (Zstring.Block())
            {
                msgItem["ExpValue"].TextMeshProUGUI.SetText((string)(Zstring)exp);
                msgItem["PotentialValue"].TextMeshProUGUI.SetText((string)(Zstring)(int)potentialValue);
            }
        }

        // All four pooled collections go back here, so no reference to them may be kept after
        // SetExp returns.
        DictionaryPool<int, int>.Recycle(myDict);
        DictionaryPool<int, int>.Recycle(enemyDict);
        ListPool<BattleEntity>.Recycle(myEntitys);
        ListPool<BattleEntity>.Recycle(enemyEntitys);
        

    }
    public void OnCloseBtnClick()
    {
        // The battle is exited before the panel is closed.
        BattleManager.Instance.Exit();
        UIManager.Instance.CloseUnique(PanelEnum.BattleOver);
    }


}
