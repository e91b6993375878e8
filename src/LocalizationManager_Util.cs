/*
 * Produces short descriptive text about characters: an age phrase, an appearance grade, and a
 * sentence naming the character with their clothing and carried item. Each description starts from
 * a template looked up through GetText. Placeholders in the template are then filled, and any that
 * do not apply are set to an empty string. Pooled StringBuilders from Util are returned before
 * each result is handed back.
 */
using System.Text;
using UnityEngine;
using Custom;

public partial class LocalizationManager 
{
    
    /// <summary>
    /// Ages above 10 are rounded down to whole tens and spelled in words: 37 becomes 30, inserted
    /// into the AgeDesc template. Ages of 10 or less use a single fixed text.
    /// </summary>
    public string GetAgeDesc(int age)
    {
        if (age > 10)
        {
            int roundAge = age - age % 10;
            StringBuilder stringBuilder = Util.GetStringBuilder();
            stringBuilder.AppendFormat(GetText(ConstText.AgeDesc), GetChineseNumber(roundAge));
            string age_desc = stringBuilder.ToString();
            Util.RecycleStringBuiler(stringBuilder);
            return age_desc;
        }
        else
        {
            return GetText(ConstText.AgeLessDesc);

        }
    }


    /// <summary>
    /// Gender 1 uses the female table; any other value uses the male table. Up to 15 gives index 0.
    /// Above that, each step of 5 (female) or 7 (male) moves one entry up, rounding up: female 16
    /// to 20 gives 1, and 21 gives 2. Male 22 gives 1, and 23 gives 2.
    /// </summary>
    public string GetAppearanceDesc(int gender, int appearance)
    {
        if (gender == 1)
        {
            if (appearance <= 15)
            {
                return GetText(ConstText.FemaleAppearance[0]);
            }
            else
            {
                int appearanceIndex = Mathf.CeilToInt((appearance - 15f) / 5f);
                return GetText(ConstText.FemaleAppearance[appearanceIndex]);
            }
        }
        else
        {
            if (appearance <= 15)
            {
                return GetText(ConstText.MaleAppearance[0]);
            }
            else
            {
                int appearanceIndex = Mathf.CeilToInt((appearance - 15f) / 7f);
                return GetText(ConstText.MaleAppearance[appearanceIndex]);
            }
        }
    }

    /// <summary>
    /// Fills ENTITY with the name, Dress with a clothing phrase or an empty string, and Carry with
    /// an item phrase or an empty string.
    /// </summary>
    public string GetCharacterMoveDesc(Character character)
    {
        ItemData suitId = character.GetCloth();
        ItemData weapon = character.GetWeapon() ;
        StringBuilder output = Util.GetStringBuilder();
        output.Append(GetText(ConstText.ComeDesc));
        output.ReplaceParam("ENTITY", character.GetName());
        if(suitId != null)
        {
            string dress = GetText(ConstText.DressDesc);
            dress = dress.ReplaceParam("Armor", suitId.GetName());
            output.ReplaceParam("Dress", dress);
        }
        else
        {
            output.ReplaceParam("Dress", string.Empty);
        }

        bool haveWeapon = false;
        if (weapon != null)
        {
            int equipType = weapon.GetProperty<int>(ItemProperty.EquipType);
            switch (equipType)
            {
                // Helmets and pendant adornments are not described as carried, so Carry is blanked
                // for them below.
                case (int)EquipmentItemType.Helmet:
                case (int)EquipmentItemType.PendantAdornment:
                    {
                        break;
                    }
                default:
                    {
                        string weaponDesc = GetText(ConstText.CarryDesc);
                        weaponDesc = weaponDesc.ReplaceParam("Weapon", weapon.GetName());
                        output.ReplaceParam("Carry", weaponDesc);
                        haveWeapon = true;
                        break;
                    }

            }

        }
        if(!haveWeapon)
        {
            output.ReplaceParam("Carry", string.Empty);
        }

        string result = output.ToString();
        Util.RecycleStringBuiler(output);
        return result;
    }
}
