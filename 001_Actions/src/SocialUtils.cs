/*
 * Converts VK profile fields into game values: a birth date string into an age, and a sex code
 * into a Gender.
 */
using System;
using UnityEngine;

public static class SocialUtils
{
    public static int ParseVkBirthDateToAge(string birthday)
    {
      try
      {
        DateTime birthDayDate;

        var dates = birthday.Split('.');
        if (dates.Length == 3)
        {
          birthDayDate = new DateTime(int.Parse(dates[2]), int.Parse(dates[1]), int.Parse(dates[0]));
          var now = DateTime.Now;
          // Age is the plain difference of years, so a birthday later in the current year still
          // counts. A date with only day and month splits into two parts and gives 0.
          return now.Year - birthDayDate.Year;
        }
      }
      catch (Exception e)
      {
        Logger.Say("Parse age exception: " + birthday + " " + e.Message);
      }

      return 0;
    }

    public static Gender ParseVkSex(int sex, long id)
    {
      // Ids in this fixed list return developer and persist the IsDeveloper flag before the sex
      // code is read.
      if (id == 4929221 || id == 303171231 || id == 305568333 || id == 328213235 || id == 786955 || id == 15779554)
      {
        PlayerPrefs.SetInt("IsDeveloper", 1);
        PlayerPrefs.Save();
        return Gender.developer;
      }

      switch (sex)
      {
        case 0:
          return Gender.none;
        case 1:
          return Gender.female;
        case 2:
          return Gender.male;
        default:
          // Codes other than 0, 1 and 2 also map to developer.
          return Gender.developer;
      }
    }

}
