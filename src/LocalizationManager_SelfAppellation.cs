/*
 * Chooses the text ID for how a character refers to itself, politely or rudely, then returns its
 * text. The choice looks up the character's class through CharacterModel by InfoID, then picks a
 * row of a ConstText table by class and a column by age band. Only GenderType.Female uses the
 * female tables; every other gender value falls to the default case and uses the male tables. Each
 * table row and its age limits differ by class and by method, so the two methods are not mirror
 * images.
 */
using UnityEngine;

public partial class LocalizationManager 
{

    /// <summary>
    /// Male rows are Bonze, Taoist, Scholar, then every other class; female rows are Bonze, Taoist,
    /// then every other class. Example: a male Taoist aged 25 is under 30 but not under 18, so the
    /// method picks MaleSelfPolite[1][1]. A female Taoist has one entry, whatever her age.
    /// </summary>
    public string GetSelfPoliteAppellation(Character character)
    {
        int gender = character.GetGender();
        int age = character.GetAge();
        var charClass = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(character.InfoID).Class;
        int textID;
        switch ((GenderType)gender)
        {
            default:
                switch (charClass)
                {
                    case CharacterClass.Bonze:
                        if (age < 18)
                        {
                            textID = ConstText.MaleSelfPolite[0][0];
                        }
                        else if (age < 40)
                        {
                            textID = ConstText.MaleSelfPolite[0][1];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfPolite[0][2];
                        }
                        break;
                    case CharacterClass.Taoist:
                        if (age < 18)
                        {
                            textID = ConstText.MaleSelfPolite[1][0];
                        }
                        else if (age < 30)
                        {
                            textID = ConstText.MaleSelfPolite[1][1];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfPolite[1][2];
                        }
                        break;
                    case CharacterClass.Scholar:
                        if (age < 30)
                        {
                            textID = ConstText.MaleSelfPolite[2][0];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfPolite[2][1];
                        }
                        break;
                    default:
                        if (age < 14)
                        {
                            textID = ConstText.MaleSelfPolite[3][0];
                        }
                        else if (age < 50)
                        {
                            textID = ConstText.MaleSelfPolite[3][1];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfPolite[3][2];
                        }
                        break;
                }
                break;
            case GenderType.Female:
                switch (charClass)
                {
                    case CharacterClass.Bonze:
                        if (age < 50)
                        {
                            textID = ConstText.FemaleSelfPolite[0][0];
                        }
                        else
                        {
                            textID = ConstText.FemaleSelfPolite[0][1];
                        }
                        break;
                    case CharacterClass.Taoist:
                        textID = ConstText.FemaleSelfPolite[1][0];
                        break;
                    default:
                        if (age < 24)
                        {
                            textID = ConstText.FemaleSelfPolite[2][0];
                        }
                        else if (age < 50)
                        {
                            textID = ConstText.FemaleSelfPolite[2][1];
                        }
                        else
                        {
                            textID = ConstText.FemaleSelfPolite[2][2];
                        }
                        break;
                }
                break;
        }
        return GetText(textID);
    }

    /// <summary>
    /// Row layout matches the polite method, with other age limits. Example: a male of another
    /// class aged 35 is under 40 but not under 20, so the method picks MaleSelfRude[3][1].
    /// </summary>
    public string GetSelfRudeAppellation(Character character)
    {
        int gender = character.GetGender();
        int age = character.GetAge();
        var charClass = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(character.InfoID).Class;
        int textID;
        switch ((GenderType)gender)
        {
            default:
                switch (charClass)
                {
                    case CharacterClass.Bonze:
                        if (age < 50)
                        {
                            textID = ConstText.MaleSelfRude[0][0];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfRude[0][1];
                        }
                        break;
                    case CharacterClass.Taoist:
                        if (age < 30)
                        {
                            textID = ConstText.MaleSelfRude[1][0];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfRude[1][1];
                        }
                        break;
                    case CharacterClass.Scholar:
                        if (age < 50)
                        {
                            textID = ConstText.MaleSelfRude[2][0];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfRude[2][1];
                        }
                        break;
                    default:
                        if (age < 20)
                        {
                            textID = ConstText.MaleSelfRude[3][0];
                        }
                        else if (age < 40)
                        {
                            textID = ConstText.MaleSelfRude[3][1];
                        }
                        else
                        {
                            textID = ConstText.MaleSelfRude[3][2];
                        }
                        break;
                }
                break;
            case GenderType.Female:
                switch (charClass)
                {
                    case CharacterClass.Bonze:
                        if (age < 50)
                        {
                            textID = ConstText.FemaleSelfRude[0][0];
                        }
                        else
                        {
                            textID = ConstText.FemaleSelfRude[0][1];
                        }
                        break;
                    case CharacterClass.Taoist:
                        textID = ConstText.FemaleSelfRude[1][0];
                        break;
                    default:
                        if (age < 20)
                        {
                            textID = ConstText.FemaleSelfRude[2][0];
                        }
                        else if (age < 40)
                        {
                            textID = ConstText.FemaleSelfRude[2][1];
                        }
                        else
                        {
                            textID = ConstText.FemaleSelfRude[2][2];
                        }
                        break;
                }
                break;
        }
        return GetText(textID);
    }
}
