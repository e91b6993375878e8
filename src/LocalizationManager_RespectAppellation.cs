/*
 * Picks the term one character uses to address another, from the age difference (self's age minus
 * the target's) and both genders. Each public overload takes a Character or CharacterInfo as
 * speaker, reduces it to those three numbers, and hands them to a private method holding the
 * rules. Target gender 0 uses one set of terms and any other value uses a second set. The surname
 * and personal-name variants prefix the term with the school leader's surname or personal name,
 * taken from SchoolModel rather than from either character. Speaker gender matters only when the
 * target is gender 0 and close in age, or in the rude terms.
 */
using UnityEngine;

public partial class LocalizationManager 
{
    public string GetSurnameRespectAppellation(Character self, Character target)
    {
        int gender2 = target.GetGender();
        int gender1 = self.GetGender();
        int ageDValue = self.GetAge() - target.GetAge();
        return GetSurnameRespectAppellation(ageDValue, gender1, gender2);
    }

    public string GetSurnameRespectAppellation(CharacterInfo self, Character target)
    {
        int gender2 = target.GetGender();
        int gender1 = self.gender;
        int ageDValue = self.age - target.GetAge();
        return GetSurnameRespectAppellation(ageDValue, gender1, gender2);
    }

    /// <summary>
    /// With speaker 30 and target 25, the difference is 5, which falls in the 0 to 9 band. The
    /// result then depends on whether the two genders match.
    /// </summary>
    private string GetSurnameRespectAppellation(int ageDValue,int selfGender,int targetGender)
    {
        if (targetGender == 0)
        {
            if (ageDValue >= 10)
            {
                return SchoolModel.Instance.mUserData.LeaderSurname + "少侠";
            }
            else if (ageDValue >= 0)
            {
                if (selfGender == targetGender)
                {
                    return SchoolModel.Instance.mUserData.LeaderSurname + "兄弟";
                }
                else
                {
                    return SchoolModel.Instance.mUserData.LeaderSurname + "公子";
                }
            }
            else
            {
                return SchoolModel.Instance.mUserData.LeaderSurname + "大哥";
            }
        }
        else
        {
            if (ageDValue >= 10)
            {
                return SchoolModel.Instance.mUserData.LeaderSurname + "女侠";
            }
            else if (ageDValue >= 0)
            {
                return SchoolModel.Instance.mUserData.LeaderSurname + "姑娘";
            }
            else
            {
                return SchoolModel.Instance.mUserData.LeaderSurname + "姐姐";
            }
        }
    }

    public string GetPersonalNameRespectAppellation(Character self, Character target)
    {
        int gender2 = target.GetGender();
        int ageDValue = self.GetAge() - target.GetAge();
        int gender1 = self.GetGender();


        return GetPersonalNameRespectAppellation(ageDValue, gender1, gender2);
    }

    public string GetPersonalNameRespectAppellation(CharacterInfo self, Character target)
    {
        int gender2 = target.GetGender();
        int ageDValue = self.age - target.GetAge();
        int gender1 = self.gender;

        return GetPersonalNameRespectAppellation(ageDValue, gender1, gender2);
    }

    /// <summary>
    /// Same bands as the surname version, but the prefix is the leader's personal name.
    /// </summary>
    private string GetPersonalNameRespectAppellation(int ageDValue, int selfGender, int targetGender)
    {
        if (targetGender == 0)
        {
            if (ageDValue >= 10)
            {
                return SchoolModel.Instance.mUserData.LeaderPersonalName + "少侠";
            }
            else if (ageDValue >= 0)
            {
                if (selfGender == targetGender)
                {
                    return SchoolModel.Instance.mUserData.LeaderPersonalName + "兄弟";
                }
                else
                {
                    return SchoolModel.Instance.mUserData.LeaderPersonalName + "公子";
                }
            }
            else
            {
                return SchoolModel.Instance.mUserData.LeaderPersonalName + "大哥";
            }
        }
        else
        {
            if (ageDValue >= 10)
            {
                return SchoolModel.Instance.mUserData.LeaderPersonalName + "女侠";
            }
            else if (ageDValue >= 0)
            {
                return SchoolModel.Instance.mUserData.LeaderPersonalName + "姑娘";
            }
            else
            {
                return SchoolModel.Instance.mUserData.LeaderPersonalName + "姐姐";
            }
        }
    }

    public string GetRespectAppellation(Character self, Character target)
    {
        int gender2 = target.GetGender();
        int ageDValue = self.GetAge() - target.GetAge();
        int gender1 = self.GetGender();

        return GetRespectAppellation(ageDValue, gender1, gender2);
    }

    public string GetRespectAppellation(CharacterInfo self, Character target)
    {
        int gender2 = target.GetGender();
        int ageDValue = self.age - target.GetAge();
        int gender1 = self.gender;

        return GetRespectAppellation(ageDValue, gender1, gender2);
    }

    /// <summary>
    /// Uses no name prefix. The middle band runs from -10 to 9 instead of 0 to 9, so only a target
    /// more than 10 years older gets the third term.
    /// </summary>
    private string GetRespectAppellation(int ageDValue,int selfGender,int targetGender)
    {
        if (targetGender == 0)
        {
            if (ageDValue >= 10)
            {
                return "少侠";
            }
            else if (ageDValue >= -10)
            {
                if (selfGender == targetGender)
                {
                    return "少侠";
                }
                else
                {
                    return "公子";
                }
            }
            else
            {
                return "大哥哥";
            }
        }
        else
        {
            if (ageDValue >= 10)
            {
                return "女侠";
            }
            else if (ageDValue >= -10)
            {
                return "姑娘";
            }
            else
            {
                return "大姐姐";
            }
        }
    }

    public string GetRudeAppellation(Character self, Character target)
    {
        int gender2 = target.GetGender();
        int ageDValue = self.GetAge() - target.GetAge();
        int gender1 = self.GetGender();
        return GetRudeAppellation(ageDValue, gender1, gender2);
    }


    public string GetRudeAppellation(CharacterInfo self, Character target)
    {
        int gender2 = target.GetGender();
        int ageDValue = self.age - target.GetAge();
        int gender1 = self.gender;
        return GetRudeAppellation(ageDValue, gender1, gender2);

    }
    /// <summary>
    /// Target gender 0 has only two bands: 10 or more, and everything below. For other genders,
    /// below 10 the choice turns on whether the genders match.
    /// </summary>
    private string GetRudeAppellation(int ageDValue, int selfGender, int targetGender)
    {
        if (targetGender == 0)
        {
            if (ageDValue >= 10)
            {
                return "小王八蛋";
            }
            else
            {
                return "直娘贼";
            }
        }
        else
        {
            if (ageDValue >= 10)
            {
                return "小娘皮";
            }
            else if (selfGender == targetGender)
            {
                return "小贱人";
            }
            else
            {
                return "臭娘们";
            }
        }

    }

}
