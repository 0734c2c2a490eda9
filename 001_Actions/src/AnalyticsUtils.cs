/*
 * Sends game analytics to Localytics and, for chapter unlocks and purchases, to Adjust. Init
 * stores this object in the static instance field and opens the Localytics session.
 * BindCustomDimensions then subscribes to reactive player values through collector, so Localytics
 * custom dimensions follow those values as they change. Most event helpers build a string
 * dictionary and pass it to BaseEvent, which adds shared player attributes, drops empty values,
 * tags the event and uploads. Nearly every static method reads instance, so Init has to run first.
 * Purchases go through a coroutine that converts the local price to USD from a fetched quote
 * before anything is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using LocalyticsUnity;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using com.adjust.sdk;
using Object = UnityEngine.Object;
using PlayerPrefs = UnityEngine.PlayerPrefs;

/// <summary>
/// Analytics utils.
/// </summary>
public class AnalyticsUtils : InstanceBehaviour
{
    /// <summary>
    /// Assigned in Init. The static methods below dereference it, so calling any of them before
    /// Init fails on a null reference.
    /// </summary>
    public static AnalyticsUtils instance;
    public static readonly int SESSION_TIMEOUT_SECONDS = 300;

    /// <summary>
    /// The collector.
    /// </summary>
    public ConnectionCollector collector;

    /// <summary>
    /// Game time of the previous Loading call. Loading reports the gap since this value and then
    /// moves it forward, so the first call measures from zero.
    /// </summary>
    float loadCheckpoint;

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
        // Assigned before anything else because the static helpers, and the callbacks registered
        // below, reach this object only through instance.
        instance = this;
        // Created here, so BindCustomDimensions and IdentifyingUsers must run after Init or
        // collector.add would be reached through a null reference.
        collector = new ConnectionCollector();
        Localytics.LoggingEnabled = true;
        Localytics.RegisterForAnalyticsEvents();
        Localytics.RegisterForMessagingEvents();
        Localytics.OpenSession();
        // The four handlers registered here only write to the log and do not change any analytics
        // data.
        Localytics.OnLocalyticsDidTagEvent += Localytics_OnLocalyticsDidTagEvent;
        Localytics.OnLocalyticsSessionWillOpen += Localytics_OnLocalyticsSessionWillOpen;
        Localytics.OnLocalyticsSessionDidOpen += Localytics_OnLocalyticsSessionDidOpen;
        Localytics.OnLocalyticsSessionWillClose += Localytics_OnLocalyticsSessionWillClose;
    }

    /// <summary>
    /// Binds the custom dimensions.
    /// </summary>
    public static void BindCustomDimensions()
    {
        // An exception in any binding is logged with its stack trace, and the bindings after the
        // failing one are not made.
        try
        {
            // The callback runs on each change of the player level and writes the number unchanged
            // into the player_level dimension.
            instance.collector.add = instance.primalBody.level.Bind((int lvl) =>
            {
                Localytics.SetCustomDimension((int) LocalyticsDimension.player_level, lvl.ToString());
            });

            // The callback ignores the emitted number and reads the chapter id from
            // GetCurrentChapter instead.
            instance.collector.add = instance.primalBody.currentChapter.Bind((int ch) =>
            {
                Localytics.SetCustomDimension((int)(LocalyticsDimension.current_chapter), instance.primalBody.GetCurrentChapter().id);
            });

            // The raw count is bucketed before sending. For example, 30 invited friends is sent as
            // "26-50" and 1 is sent as "1".
            instance.collector.add = instance.primalBody.inviteFriendsCount.Bind((int f) =>
            {
                Localytics.SetCustomDimension((int) (LocalyticsDimension.friends_amount), ParseFriendsCount(f).ToString());
            });

            // A null connector leaves every dimension untouched. Otherwise the login type name is
            // lowercased before it is sent.
            instance.collector.add = instance.server.currentConnector.Bind((SocialConnector connector) =>
            {
                if (connector == null) return;
                Localytics.SetCustomDimension((int)(LocalyticsDimension.social_network), connector.loginType.ToString().ToLower());

                if (connector.socialInfo != null && connector.socialInfo.value != null)
                {
                    // The social id is cached in PlayerPrefs so that BaseEvent can still attach it
                    // later when no connector or social info is available.
                    PlayerPrefs.SetString("social id", connector.socialInfo.value.Id);
                    PlayerPrefs.Save();
                    Localytics.SetCustomDimension((int)(LocalyticsDimension.Age), ParseAge(connector.socialInfo.value.Age));
                    // When the IsDeveloper pref is nonzero, the gender dimension is set to the
                    // developer value instead of the profile gender.
                    Localytics.SetCustomDimension((int)(LocalyticsDimension.Gender), PlayerPrefs.GetInt("IsDeveloper",0) == 0 ? connector.socialInfo.value.Gender.ToString() : Gender.developer.ToString());
                }

                // This runs on every non-null connector change, even when socialInfo is missing.
                SendProfileAttribute("Customer_id", instance.primalBody.id);
            });

            // Adds one more binding, which ties the Localytics customer id to reactiveBody.
            IdentifyingUsers();

            // For each chapter, its position i in the chapters list is paired with
            // chaptersLevelUnlock[i] as the level it requires.
            instance.primalBody.chapters.ForEach((ch) =>
            {
                var chapterIndex = instance.primalBody.chapters.IndexOf(ch);
                var requireLevel = instance.primalBody.gameData.chaptersLevelUnlock[chapterIndex];
                instance.collector.add = ch.status.Bind((ProgressLocation st) =>
                {
                    // An unlock is reported at most once per device and chapter. Status must be
                    // Unlock, the pref "chapter i" must still be 0, and the player level must
                    // exceed the required level. Example: i=1 with requireLevel 5 at level 6 sends
                    // ChapterUnlock(2) and sets the pref to 1; at level exactly 5 nothing is sent.
                    if (st == ProgressLocation.Unlock && PlayerPrefs.GetInt("chapter " + chapterIndex, 0) == 0 &&
                        instance.primalBody.level.value > requireLevel)
                    {
                        // The event number is 1-based, while the pref key uses the 0-based list
                        // index.
                        AnalyticsUtils.ChapterUnlock(chapterIndex + 1);
                        PlayerPrefs.SetInt("chapter " + chapterIndex, 1);
                        PlayerPrefs.Save();
                    }
                });
            });
            Logger.Say("BindCustomDimensions end");
        }
        catch (Exception ex)
        {
            Debug.LogError("AnalyticsUtils BindCustomDimensions Exception" + ex.StackTrace);
        }
    }

    /// <summary>
    /// Asks Localytics to send its queued data now. BaseEvent calls this after every event it tags.
    /// </summary>
    public static void Upload()
    {
        Localytics.Upload();
    }

    public static void IdentifyingUsers()
    {
        // Each time reactiveBody emits a body with a non-null id, that id becomes the Localytics
        // customer id. Null bodies and null ids are ignored.
        instance.collector.add = GameController.instance.reactiveBody.Bind(val =>
        {
            if (val != null && val.id != null)
            {
                Localytics.SetCustomerId(val.id + "");
            }
        });
    }

    /// <summary>
    /// Base event.
    /// </summary>
    public static void BaseEvent(string name, Dictionary<string, string> extra)
    {
        // Declared outside the try so the catch block can dump whatever attributes were collected
        // before the failure.
        Dictionary<string,string> attrubutes = null;
        try
        {
            attrubutes = new Dictionary<string, string>();

            // With no usable connector chain, this falls back to the social id cached by
            // BindCustomDimensions, or "none" if that id was never stored.
            if (instance.server == null || instance.server.currentConnector.value == null ||
                instance.server.currentConnector.value.socialInfo == null ||
                instance.server.currentConnector.value.socialInfo.value == null)
            {
                Debug.LogError("Error currentConnector is NULL");
                attrubutes.Add("social id", PlayerPrefs.GetString("social id", "none"));
            }
            else
            {
                attrubutes.Add("social id", instance.server.currentConnector.value.socialInfo.value.Id);
            }
            // Without a body id and level, the event is dropped entirely after logging, so callers
            // get no event and no exception.
            if (instance.primalBody == null || string.IsNullOrEmpty(instance.primalBody.id) || instance.primalBody.level == null)
            {
                Debug.LogError("primalBody is incorrect");
                return;
            }
            attrubutes.Add("customer id", instance.primalBody.id);
            attrubutes.Add("level", instance.primalBody.level.ToString());
            // The value defaults to 1 when the sessionNumber pref has never been written.
            attrubutes.Add("session number", PlayerPrefs.GetInt("sessionNumber",1).ToString());
            // A missing chapter or marker only leaves that attribute out; the event is still sent.
            if (instance.primalBody.GetCurrentChapter() != null)
            {
                attrubutes.Add("chapter", instance.primalBody.GetCurrentChapter().id);
            }
            else
            {
                Debug.LogError("chapter is Null");   
            }
            MarkerState currentLMarker = instance.primalBody.GetCurrentMarker();
            if (currentLMarker != null && currentLMarker.GetInfo() != null &&
                currentLMarker.GetInfo().source != null)
            {
                attrubutes.Add("node", instance.primalBody.GetCurrentMarker().GetInfo().source.localiticName);
            }
            else
            {
                Debug.LogError("currentMarker is Null");
            }

            // The + "" concatenation turns a null value into "" in this copy, so the filter on the
            // next line can remove it together with real empty strings.
            var attrubutesLow = attrubutes.ToDictionary(kv => kv.Key + "", kv => kv.Value + "");

            // Only non-empty values survive. For example, a node whose localiticName is null never
            // reaches Localytics as a "node" attribute.
            attrubutes = attrubutesLow.Where(kv => !string.IsNullOrEmpty(kv.Value)).ToDictionary(kv => kv.Key + "",kv => kv.Value + "");

            // обработка нестатических атрибутов 
            if (extra != null)
            {
                // The keys are copied to a list before the loop.
                foreach (string atrName in extra.Keys.ToList())
                {
                    if (!string.IsNullOrEmpty(extra[atrName]))
                    {
                        // Non-empty extra values are lowercased and overwrite any shared attribute
                        // with the same key. For example, "True" is sent as "true". Empty or null
                        // extras are skipped, so they neither add nor override anything.
                        attrubutes[atrName] = extra[atrName].ToLower();
                    }

                }
            }

            // Each successful BaseEvent call tags one event and then forces an upload right away.
            Localytics.TagEvent(name, attrubutes);
            Upload();
        }
        catch ( Exception er)
        {
            // On failure no event is sent. Every collected attribute and every extra is logged
            // with a null check, which shows the bad value.
            Debug.LogError("Message: " + er.Message + " StackTrace: " + er.StackTrace + " Source: " + er.Source);
            if (attrubutes != null)
            {
                foreach (var key in attrubutes.Keys)
                {
                    Debug.LogError("Base key " + key + " IS NOT NULL: " + (!(attrubutes[key] == null)) + " Value: "+ attrubutes[key]);
                }
            }
            if (extra != null)
            {
                foreach (var key in extra.Keys)
                {
                    Debug.LogError("Extra key " + key + " IS NOT NULL: " + (!(extra[key] == null))+ " Value: "+ extra[key]);
                }
            }
        }
    }

    /// <summary>
    /// Tags directly rather than through BaseEvent, so no shared attributes are added, empty values
    /// are not filtered and no upload is forced. Example: with the checkpoint at 2.0 and
    /// currentTime 5.5, the duration is 3.5, formatted by AnalyticsExt.ToCulturedStr, and the
    /// checkpoint becomes 5.5.
    /// </summary>
    public static void Loading(string stage, float currentTime)
    {
        Localytics.TagEvent("Dev loading", new Dictionary<string, string>()
        {
            {"stage", stage},
            {"duration", AnalyticsExt.ToCulturedStr(currentTime - instance.loadCheckpoint)}
        });
        instance.loadCheckpoint = currentTime;
    }

    public static void SessionStart(float totalLoadDuration)
    {
        // Rounds to two decimals, so 3.14159 becomes 3.14. ToString then formats the result with
        // the device's current culture.
        var length = Math.Round(totalLoadDuration, 2);

        BaseEvent("Session start",
            new Dictionary<string, string> { { "length", length.ToString() } });
    }

    public static void SessionEnd(String sessionDuration)
    {
        // The slot totals come from the body at the moment the session ends.
        BaseEvent("Session end",new Dictionary<string, string>
        {
            {"session length",sessionDuration },
            {"slot count",instance.primalBody.TotalSlotCount().ToString() },
            {"slot free",instance.primalBody.EmptySlotCount().ToString()},
        });
    }

    /// <summary>
    /// Purchase event.
    /// </summary>
    public static void Purchase(string item_name, string item_type, string usual_offer, string cash, string local_cash, string local_currency, string tokenId)
    {
        // The arguments map one to one onto Purchase attributes. usual_offer is sent as "detail 1"
        // and tokenId as "order id".
        BaseEvent(
            "Purchase",
            new Dictionary<string, string>
            {
                {"name", item_name},
                {"type", item_type},
                {"order id", tokenId},
                {"detail 1", usual_offer},
                {"cash", cash},
                {"local_cash",local_cash},
                {"local_currency", local_currency},

            });
    }

    /// <summary>
    /// Level up event.
    /// </summary>
    public static void LevelUpEvent(string level)
    {
        BaseEvent("LevelUp", new Dictionary<string, string>());
    }

    /// <summary>
    /// Chapter unlock event.
    /// </summary>
    public static void ChapterUnlock(int index)
    {
        BaseEvent("Chapter Unlocked", new Dictionary<string, string>
        {
            {"num", index.ToString()}
        });

        // Only chapter numbers 1 to 5 have an Adjust token. Any other number sends just the
        // Localytics event.
        AdjustEvent adjustevent = null;
        if (index == 1)
        {
            adjustevent = new AdjustEvent("ADJUST_CHAPTER_1_TOKEN");
        }
        else if (index == 2)
        {
            adjustevent = new AdjustEvent("ADJUST_CHAPTER_2_TOKEN");
        }
        else if (index == 3)
        {
            adjustevent = new AdjustEvent("ADJUST_CHAPTER_3_TOKEN");
        }
        else if (index == 4)
        {
            adjustevent = new AdjustEvent("ADJUST_CHAPTER_4_TOKEN");
        }
        else if (index == 5)
        {
            adjustevent = new AdjustEvent("ADJUST_CHAPTER_5_TOKEN");            
        }
        if (adjustevent != null)
        {
            Adjust.trackEvent(adjustevent);            
        }
    }

    /// <summary>
    /// Sync error event.
    /// </summary>
    public void Error(bool hasConnection)
    {
        // The counter starts at 1 and is saved incremented after each report, so the nth report on
        // a device carries num n across sessions.
        int count = PlayerPrefs.GetInt("SyncEroorNumber", 1);
        BaseEvent("Dev: disconnect",new Dictionary<string, string>
        {
            {"num",count.ToString()},
            {"connection",hasConnection.ToString()},
        });

        PlayerPrefs.SetInt("SyncEroorNumber", count + 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Checks the progress drop and collect the stat - is it casued by client closuer
    /// </summary>
    public static void CheckProgressDrop()
    {
        // The saved state integer and the ping-to-close span are read from PlayerPrefs. A span of
        // "0.0" means none was recorded.
        int lastPrimalBodyText = PlayerPrefs.GetInt("PrimalBodyStateInt", 0);
        var dif = PlayerPrefs.GetString("spanLastPingAndClose", "0.0");
        // A drop is reported only when the current state integer differs from the saved one and a
        // span was recorded.
        if (GameController.instance.primalBody.GetStateInt() != lastPrimalBodyText && dif != "0.0")
        {
            BaseEvent("Dev: progress drop", new Dictionary<string, string>
        {
            {"time", dif},
        });
        }

        // The span is reset whether or not an event was sent, so each recorded span is reported at
        // most once.
        PlayerPrefs.SetString("spanLastPingAndClose", "0.0");
        PlayerPrefs.Save();
    }

    public static void DisconectException()
    {
        BaseEvent("Dev: server bug",new Dictionary<string, string>());
    }

    public static void FirstOpen()
    {
        BaseEvent("First open",new Dictionary<string, string>());
    }
    /// <summary>
    /// Crystals event.
    /// </summary>
    public static void Crystals(
        string action_name, 
        CrystalActionType action_type,
        int amount,
        string detail1, 
        string detail2, 
        string detail3,
        ComeType come_type)
    {
        // Enum arguments are sent by their ToString names. Empty detail strings are removed later
        // in BaseEvent, so a blank detail 3 does not appear in the event.
        BaseEvent(
            "Crystals", 
            new Dictionary<string, string> 
        {
            {"name", action_name},
            {"crystals", amount+""},
            {"action type", action_type.ToString()},
            {"detail 1", detail1},
            {"detail 2", detail2},
            {"detail 3", detail3},
            {"type", come_type.ToString()},
        });
        
    }

    /// <summary>
    /// Resources event.
    /// </summary>
    public static void Resources(
        string action_name, 
        ResourceActionType action_type,
        string resource_name,
        int amount,
        string detail1,
        string detail2, 
        ComeType come_type)
    {
        // The amount is turned into text with + "". resource_name is sent as its own attribute,
        // separate from the action name.
        BaseEvent(
            "Resources", 
            new Dictionary<string, string> 
        {
            {"name", action_name},
            {"resources", amount+""},
            {"action type", action_type.ToString()},
            {"detail 1", detail1},
            {"detail 2", detail2},
            {"resource name", resource_name},
            {"type", come_type.ToString()},
        });
    }

    /// <summary>
    /// Boosters event.
    /// </summary>
    public static void Boosters(
        string action_name,
        string booster_name, 
        string detail1,
        string monsterLvl,
        ComeType come_type,
        int amount)
    {
        // The monster level arrives already as a string. Callers pass an empty string when it does
        // not apply, and BaseEvent then drops the attribute.
        BaseEvent(
            "Boosters", 
            new Dictionary<string, string> 
        {
            {"name", action_name},
            {"booster name", booster_name},
            {"detail 1", detail1},
            {"monster level", monsterLvl},   
            {"type", come_type.ToString()},
            {"boosters", amount.ToString()},
        });
    }

    /// <summary>
    /// Cards event.
    /// </summary>
    public static void Cards(
        CardType card_type, 
        string detail1, 
        string detail2,
        int card_level, 
        int  count,
        ComeType come_type, 
        int count_owned,
        string dublicate_loot,
        string pay_coeff,
        string chest_level,
        string card_name)
    {
        // All numeric arguments are stringified here. dublicate_loot, pay_coeff and chest_level
        // are passed as strings and may be empty, in which case BaseEvent drops them.
        BaseEvent(
            "Cards", 
            new Dictionary<string, string> 
        {
            {"card type", card_type.ToString()},
            {"detail 1", detail1},
            {"detail 2", detail2},
            {"card level", card_level+""},
            {"count get", count+""},
            {"type", come_type.ToString()},
            {"count owned", count_owned+""},
            {"dublicate loot", dublicate_loot},
            {"pay coeff", pay_coeff},
            {"chest level", chest_level},
            {"card name", card_name}
        });
        
    }

    /// <summary>
    /// Chests event.
    /// </summary>
    public static void Chests(
        string detail1, 
        string detail2, 
        string name,
        string chest_name, string monster_level)
    {
        BaseEvent(
            "Chests", 
            new Dictionary<string, string> 
        {
            {"detail 1", detail1},
            {"detail 2", detail2},
            {"name", name},
            {"chest name", chest_name},
            {"monster level", monster_level}
        });
    }

    /// <summary>
    /// Fights event.
    /// </summary>
    public static void Fights(int ressurrected,string type, FightStatus status, string detail1,
        string name, string monster_level, string random_modifiers,
        Dictionary<string,string> waves,  
        string desc_abilities, string desc_friends, string desc_boosters,bool bonusTimer = false)
    {
        // Booleans and enums become text such as "True" or the status name. Because BaseEvent
        // lowercases extra values, they arrive lowercased.
        var attrs = new Dictionary<string, string>
        {
            {"ressurrected", ressurrected + ""},
            {"fight type", type},
            {"status", status + ""},
            {"detail 1", detail1},
            {"name", name},
            {"monster level", monster_level},
            {"random modifiers", random_modifiers},
            {"deck abilities", desc_abilities},
            {"deck friends", desc_friends},
            {"deck boosters", desc_boosters},
            {"timer", bonusTimer + ""},
        };
        // Wave entries are merged in under their own keys, and entries with empty values are
        // skipped. Dictionary.Add throws if a wave key equals one of the fixed keys above.
        if (waves != null)
        {
            foreach (string waveKey in waves.Keys)
            {
                if(!string.IsNullOrEmpty(waves[waveKey]))
                    attrs.Add(waveKey, waves[waveKey]);
            }
        }
        BaseEvent(
            "Fights", attrs
        );
    }

    /// <summary>
    /// This is the development variant of Fights. It carries only the fight setup and a "random
    /// modifiers" effect string, and has no deck or wave data.
    /// </summary>
    public static void DevFight(string type, string status, string detail1,
        string name, string monster_level , string effect)
    {
        Dictionary<string, string> attr = new Dictionary<string, string>
        {
            { "fight type",type},
            { "status", status},
            { "detail 1" , detail1},
            { "name" , name},
            { "monster level" , monster_level},
            { "random modifiers" , effect},
        };

        BaseEvent("Dev: fights", attr);
    }

    /// <summary>
    /// Tutorial event.
    /// </summary>
    public static void Tutorial(
        string name, 
        string length, 
        string step_name, 
        string tutorial_id)
    {
        // All four values are strings passed through unchanged. Any that are empty are removed in
        // BaseEvent.
        Dictionary<string, string> attrs = new Dictionary<string, string>
        {
            {"name", name},
            {"length", length},
            {"step", step_name},
            {"tutorial id", tutorial_id}
        };

        BaseEvent(
            "Tutorial", attrs
        );
    }

    /// <summary>
    /// Sends the profile attribute.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public static void SendProfileAttribute(string key, string value, 
        Localytics.ProfileScope scope = Localytics.ProfileScope.Organization)
    {
        Localytics.SetProfileAttribute(key, value);
    }

    #region Callbacks

    /// <summary>
    /// Log-only callback registered in Init. It reports the event name, the attribute count and the
    /// customer value increase.
    /// </summary>
    void Localytics_OnLocalyticsDidTagEvent(string eventName, Dictionary<string, string> attributes, 
        long customerValueIncrease)
    {
        Logger.Say("Did tag event: name: " + eventName + " attributes.Count: " + attributes.Count 
            + " customerValueIncrease: " + customerValueIncrease);
    }

    void Localytics_OnLocalyticsSessionWillClose()
    {
        Logger.Say("Session will close");
    }

    void Localytics_OnLocalyticsSessionDidOpen(bool isFirst, bool isUpgrade, bool isResume)
    {
        Logger.Say("Session did open: isFirst: " + isFirst + " isUpgrade: " + isUpgrade 
            + " isResume: " + isResume);
    }

    void Localytics_OnLocalyticsSessionWillOpen(bool isFirst, bool isUpgrade, bool isResume)
    {
        Logger.Say("Session will open: isFirst: " + isFirst + " isUpgrade: " + isUpgrade 
            + " isResume: " + isResume);
    }

    #endregion

    #region Parsers

    /// <summary>
    /// Buckets a session count, checking from the highest threshold down so each value lands in the
    /// first range it exceeds. For example, 150 gives "101-200", 7 gives "6-10", 4 gives "4" and -3
    /// gives "0".
    /// </summary>
    public static string ParseSessionGroup(int session)
    {
        if(session > 200) return "201+";
        if(session > 100) return "101-200";
        if(session > 50) return "51-100";
        if(session > 25) return "26-50";
        if(session > 10) return "11-25";
        if(session > 5) return "6-10";
        if(session <= 0) return "0";
        return session+"";
    }

    /// <summary>
    /// Buckets an age with the same descending checks. For example, 30 gives "25-35", 19 gives
    /// "19-24", 18 gives "11-18" and 5 gives "1-10". Zero or negative gives an empty string, which
    /// is then set as the Age dimension.
    /// </summary>
    static string ParseAge(int age)
    {
        if(age > 56)
            return "56+";
        if(age > 35)
            return "36-56";
        if(age > 24)
            return "25-35";
        if(age > 18)
            return "19-24";
        if(age > 10)
            return "11-18";
        if(age <= 0)
            return string.Empty;
        return "1-10";
    }

    /// <summary>
    /// Buckets a friend count. For example, 3 gives "2-5", 1 gives "1" and 0 or negative gives "0".
    /// </summary>
    static string ParseFriendsCount(int count)
    {
        if(count > 100)
            return "101+";
        if(count > 50)
            return "51-100";
        if(count > 25)
            return "26-50";
        if(count > 10)
            return "11-25";
        if(count > 5)
            return "6-10";
        if(count > 1)
            return "2-5";
        if(count <= 0)
            return "0";
        return count.ToString();
    }
    /// <summary>
    /// Wraps each entry in braces, separates entries with commas and wraps the whole result in
    /// braces. For example, ["a,1","b,2"] becomes "{{a,1},{b,2}}" and an empty list becomes "{}".
    /// </summary>
    public static string ListToJson(List<string> list)
    {
        var builder = new StringBuilder();
        builder.Append("{");
        var firstStep = true;
        foreach(var l in list)
        {
            builder.Append(firstStep ? "{" : ",{").Append(l).Append("}");
            firstStep = false;
        }

        builder.Append("}");
        return builder.ToString();
    }



    #endregion

    #region IAP

    /// <summary>
    /// Thresholds are strict lower bounds in USD. For example, 250 gives Whale, exactly 50 gives
    /// Dolphin and 0 or less gives Defaulter.
    /// </summary>
    private static ShopperType ConverMoneyToShopperType(float totalMoney)
    {
        if (totalMoney> 200)
        {
            return ShopperType.Whale;
        } else if (totalMoney > 50)
        {
            return ShopperType.SmallWhale;
        }
        else if (totalMoney > 10)
        {
            return ShopperType.Dolphin;
        }
        else if (totalMoney > 0)
        {
            return ShopperType.Minnow;
        }
        else
        {
            return ShopperType.Defaulter;
        }
    }

    /// <summary>
    /// Sends purchase attributes to Localytics:
    /// Item id
    /// Product type: pack, sale
    /// Price in visible currency (2 digit)
    /// Price in USD (2 digit)
    /// 
    /// Currency attribute: RUB, TRY
    /// </summary>
    /// <param name="id">PurchaseItem.id</param>
    /// <param name="productType">Sales and other</param>
    /// <param name="localCash">Visible cost</param>
    public void SendPurchase(string id,string productType, string localCash, float debuff, string tokenId)
    {
        try
        {
            // The report is produced later by the coroutine, after the currency request completes,
            // so this method returns before anything is sent.
            StartCoroutine(ConvertAndCollectCashStatCoroutine(id, productType, localCash, debuff, tokenId));
        }
        catch ( Exception er)
        {
            Debug.LogError("Message: " + er.Message + " StackTrace: " + er.StackTrace + " Source: " + er.Source);
        }
    }

    private IEnumerator ConvertAndCollectCashStatCoroutine(string id, string productType, string localCash,
        float debuff, string tokenId)
    {
        float usdRevenue = 0f;
        float localRevenue = 0f;
        // The currency code of this product's store price is the target of the rate request and is
        // also reported as local_currency.
        string codeIso = TraderController.purchaseController.GetCurrency(id);
        var request = new WWW(MakeCurrenciesRequest(codeIso));
        // here we wait for server respone with request(look coroutine docs)
        yield return request;
        // you can use isDone(means request is done)
        if (request.isDone && string.IsNullOrEmpty(request.error))
        {
            Dictionary<string, object> responseJeson =
                JsonConvert.DeserializeObject<Dictionary<string, object>>(request.text);
            object quotesJson = null;
            string quoteText = null;
            // The response must contain a "quotes" object. That object is turned back into text
            // and parsed as a map from pair names to rate strings.
            Dictionary<string, string> quotes = (responseJeson != null && responseJeson.TryGetValue("quotes", out quotesJson) && quotesJson != null)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(quotesJson.ToString()) : null;
            // The pair key is "USD" followed by the code, for example USDRUB for RUB. If any piece
            // is missing, the coroutine logs and ends without recording anything.
            if (quotes == null || !quotes.TryGetValue(string.Format("USD{0}", codeIso), out quoteText) || string.IsNullOrEmpty(quoteText))
            {
                Debug.LogError("currency convertion failed");
                yield break;
            }
            // The quote is parsed with the invariant culture, while localCash on the next line is
            // parsed with the device culture.
            float quote = float.Parse(quoteText, CultureInfo.InvariantCulture); //300+

            localRevenue = float.Parse(localCash); // 300 => visibleCash
            // Example: localCash "300" with a quote of 75 and a debuff of 1 gives 4.0 USD; the
            // same price with a debuff of 0.7 gives 2.8 USD.
            usdRevenue = localRevenue / quote * debuff; 

            // The revenue is added both to the in-memory body value and to a running total saved
            // in PlayerPrefs. The shopper type is derived from the saved total, so it includes
            // purchases from earlier sessions on this device.
            instance.primalBody.playerSpendMoney.value += usdRevenue;
            float playerSpendMoney = PlayerPrefs.GetFloat("playerSpendMoney", 0f);
            playerSpendMoney += usdRevenue;
            PlayerPrefs.SetFloat("playerSpendMoney", playerSpendMoney);
            PlayerPrefs.Save();
            Localytics.SetCustomDimension((int) (LocalyticsDimension.shopper_type), ConverMoneyToShopperType(playerSpendMoney).ToString());
            
            string idPurchase = id;
            // Keeps the text after the last dot, so "com.game.pack1" becomes "pack1". An id
            // without dots stays unchanged.
            var DividedIdPurchase = id.Split('.');
            if (DividedIdPurchase.Length > 0)
            {
                idPurchase = DividedIdPurchase.Last();
            }
            // The USD amount is rounded to two decimals for the Localytics event. The unrounded
            // value goes to Adjust below.
            Purchase(idPurchase, productType, "usual_offer",  Math.Round(usdRevenue, 2).ToString(),
                localCash, codeIso, tokenId);
            // Developer devices skip Adjust revenue tracking but still send the Localytics
            // purchase event.
            if (PlayerPrefs.GetInt("IsDeveloper", 0) == 0)
            {
                AdjustEvent pay = new AdjustEvent("ADJUST_PURCHASE_TOKEN");
                pay.setRevenue(usdRevenue, "usd");
                pay.setTransactionId(tokenId);
                Adjust.trackEvent(pay);
            }
            Logger.Say("usdRevenue : " + usdRevenue);
        }
        else
        {
            Debug.LogError("currency convertion failed");
        }
    }

    private string MakeCurrenciesRequest(string currency)
    {
        // Asks for USD and the target currency together. The coroutine reads only the
        // USD-to-target entry of the reply.
        var url = string.Format("http://apilayer.net/api/live?access_key=YOUR_ACCESS_KEY&currencies=USD,{0}", currency);
        Debug.Log("currency request = " + currency);
        return url;
    }
    #endregion
    #region ServerSync
    /// <summary>
    /// Probes connectivity with a plain request, treating any error as no connection. It calls
    /// Error once the probe finishes either way, so it has to be started with StartCoroutine.
    /// </summary>
    public IEnumerator SendSyncError()
    {
        bool hasConnection = false;

        using (var www = new WWW("http://www.google.com"))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                hasConnection = true;
            }
        }
        Error(hasConnection);
    }
    #endregion

    #region Analytics

    /// <summary>
    /// Collects the events associated with chest reward.
    /// </summary>
    /// <param name="chest">Type of chest opened</param>
    /// <param name="items">Content of the chest</param>
    public static void SendChestReward(ChestStored chest, List<RewardBase> items)
    {
        // A failed cast to the expected reward class returns from the whole method, so the rewards
        // after it in the list are not reported.
        foreach (RewardBase reward in items)
        {
            if (reward.typeOfReward == ChestRewardType.Consumables)
            {
                var consumables = reward as RewardConsumables;
                if (consumables == null)
                    return;
                Boosters(chest.id, consumables.rolledID, "chest",
                                               chest.monsterLevel + "",
                                               ComeType.income,
                        consumables.count
                );    
            }
            if (reward.typeOfReward == ChestRewardType.Cards)
            {
                var cards = reward as RewardCards;
                if (cards == null)
                    return;
                foreach (CardReward card in cards.cards)
                {
                    // Looks the card up among the available cards first and then among the locked
                    // ones.
                    CardContainerBase cardContainer = 
                        Utils.GetElementById(GameController.instance.primalBody.availableCards, card.id) ??
                        Utils.GetElementById(GameController.instance.primalBody.lockedCards, card.id);

                    // This value depends only on the chest's source, node level and chest level.
                    // Every card in one reward therefore reports the same number.
                    var dublicateLoot = cards.CalculateDublicateLoot(chest.acquiredFrom, chest.nodeLevel, chest.chestLevel);
                    
                    Cards(cardContainer.type,

                        // detail1
                        chest.acquiredFrom == ChestSource.Shop  ? "shop" : "by_chest",

                        // detail2
                        chest.id,

                        // card_level
                        cardContainer.cardLevel,

                        // count
                        card.duplicates,

                        ComeType.income,
                        cardContainer.state.dublicateInThisLevel.value,

                        // dublicate_loot
                        dublicateLoot + "",

                        // pay_coeff
                        1 + "",

                        chest.chestLevel + "",

                        card.id);
                }
            }
        }
    }

    /// <summary>
    /// Collects stats associated to win or lose fight;
    /// </summary>
    /// <param name="success"> Did the player win</param>
    /// <param name="ic">Inctance controller immaculate link</param>
    /// <param name="_healthAfterWave"> Player HP after each wave</param>
    public static void SendFightAnalitic(bool success, InstanceController ic, Dictionary<string,string> _healthAfterWave)
    {
        // A win needs success and a live player. A dead player counts as lost whatever success
        // says, and any other case is exeed. For example, success=false with the player alive
        // gives exeed.
        var fightStatus = (success && !ic.player.dead.value) ? FightStatus.win :
            (ic.player.dead.value ? FightStatus.@lost : FightStatus.@exeed);

        LocalMarkerDescription source = ic.levelSteps.source;
        var isCampaign = (ic.levelSteps.source.locationType == LocationType.Campaign);

        // Campaign fights send an empty colour detail, which BaseEvent drops. Other fights send
        // source.collor.
        var details1 = isCampaign ? string.Empty : source.collor.ToString();
        // Campaign fights are named instanceId_localiticName. Random levels get an empty name.
        // Other location types use the completed wave count as the name.
        var name = isCampaign ? source.instanceId + "_" + source.localiticName :
            (source.locationType == LocationType.RandomLevel ? string.Empty :
                ic.waveComplete.value + "");
        // random effects data.
        var effects = ic.effects.OfType<IslandEffect>().ToList();
        string effectsString = string.Empty;
        // Effect ids are joined with ", " only outside the campaign. For example, ids a and b give
        // "a, b"; with no effects the string stays empty.
        if (effects.Count > 0 && !isCampaign)
        {
            effectsString = effects.Select(val => val.id).Aggregate((a, b) => a + ", " + b);
        }
        // deck data.
        var abilities = ic.abilityController.provider.GetCards();
        // The deck's ability list is the provider's cards followed by the cards currently in hand.
        abilities.AddRange(ic.abilityController.hand);
        // Holds three lists: abilities as "id,level", active passives as "id,level", and used
        // consumables as "key,1" or "key,0" from their boolean value. Each list is then formatted
        // by ListToJson.
        var deck = new List<List<string>>(3);
        deck.Add(abilities.Select(val => val.id + "," + val.state.level.value).ToList());
        deck.Add(ic.passivesController.activePassives.Select(val => val.id + "," + val.state.level.value).ToList());
        deck.Add(ic.consumablesUsed.Select(val => val.Key + "," + (val.Value ? 1 : 0)).ToList());

        bool bonusTimer = false;
        // The bonus timer flag is true only when the level is a MarkerState whose bonus is
        // activated.
        if (ic.level is MarkerState && ((MarkerState) ic.level).bonusActivated.value)
        {
            bonusTimer = true;
        }

        AnalyticsUtils.Fights(ic.resurectionUsed.value ? 1 : 0,
            ic.levelSteps.source.locationType.ToString(),
            fightStatus,

            details1,

            name,

            ic.cachedMonsterLevel.ToString(),

            effectsString,

            _healthAfterWave,

            ListToJson(deck[0]),
            ListToJson(deck[1]),
            ListToJson(deck[2]),
            bonusTimer
        );

        // Every collected reward becomes its own income event, using the same fight name as the
        // Fights event.
        foreach (RewardBase reward in ic.collectedRewards.items)
        {
            if (reward.typeOfReward == ChestRewardType.Resources)
            {
                var rs = reward as RewardResources;
                // The resource action name is "random_node" on random levels and the fight name
                // otherwise. The action type is campaign or random_map, and detail 2 records win
                // or lost.
                AnalyticsUtils.Resources(
                    source.locationType == LocationType.RandomLevel
                        ? "random_node"
                        : name.ToString(),

                    source.locationType == LocationType.Campaign
                        ? ResourceActionType.campaign
                        : ResourceActionType.random_map,
                    rs.content.ToString(),
                    rs.content.Count,

                    source.locationType.ToString(),

                    success ? "win" : "lost",
                    ComeType.income
                );
            }

            if (reward.typeOfReward == ChestRewardType.Gem)
            {
                var rs = reward as RewardGems;
                AnalyticsUtils.Crystals(

                    //0
                    name,

                    // 1
                    CrystalActionType.get,

                    // 2
                    rs.count,

                    // 3
                    "reward",

                    // 4
                    isCampaign ? "campaign_node" : "event",

                    // 5
                    string.Empty,

                    ComeType.income 
                );
            }
            
            if (reward.typeOfReward == ChestRewardType.Consumables)
            {
                var rs = reward as RewardConsumables;
                AnalyticsUtils.Boosters(

                    // Action name
                    name,

                    // Boostr name
                    rs.rolledID,

                    // Detail name.
                    "reward",

                    ic.cachedMonsterLevel + "",

                    ComeType.income,

                    // Count
                    rs.count
                );
            }

        }
    }

    /// <summary>
    /// specified logging conditions for DEV ONLY
    /// </summary>
    /// <param name="level">       Level being fought</param>
    /// <param name="preload">     Preload or selected at time</param>
    public static void SendDevFightAnalitic(ILevelState level, bool preload)
    {
        // Any failure while building the development fight event is only logged, and no event is
        // sent.
        try
        {
            var source = level.GetDesc();
            var isCampaign = (level.GetDesc().locationType == LocationType.Campaign);
            // Campaign levels use instanceId_localiticName, random levels use an empty name, and
            // other types use the number of pack overrides as the name.
            var name = isCampaign
                ? source.instanceId + "_" + source.localiticName
                : (source.locationType == LocationType.RandomLevel
                    ? string.Empty
                    : source.packsOverride.Count.ToString());

            var details1 = source.collor.ToString();

            // random effects data.
            string effectsString = string.Empty;

            // Only a LevelSlot supplies effects here. Every other level type sends an empty
            // effects string.
            if (level is LevelSlot)
            {
                var ls = level as LevelSlot;
                if (ls.effects.Any())
                {
                    effectsString = ls.effects.Select(val => val).Aggregate((a, b) => a + ", " + b);
                }
            }

            int monLvl = level.level;

            // For an EventSlot, the level of the first monster in the description replaces
            // level.level when such a monster exists.
            if (level is EventSlot)
            {
                var firstMarker = source.GetAllMonsters().FirstOrDefault();
                if (firstMarker != null)
                    monLvl = (int)firstMarker.level;
            }

            // A preload value of true is labelled "tap fight" and false is labelled "loaded".
            AnalyticsUtils.DevFight(level.GetDesc().locationType.ToString(), (preload) ? "tap fight" : "loaded",

                details1,
                name,
                monLvl.ToString(),
                effectsString);
        }
        catch (Exception ex)
        {
            Logger.Say(ex.Message);
        }
    }

    /// <summary>
    /// Sends the daily reward analitic.
    /// </summary>
    /// <param name="body">Body.</param>
    public static void SendDailyRewardAnalitic(PrimalBody body)
    {
        // Only the first reward of the daily reward is reported, and the day number is 1-based. A
        // null first reward sends nothing.
        RewardBase reward = body.dailyReward.reward[0];
        int day = body.dailyReward.curDay + 1;
        if (reward == null)
            return;
        try
        {
            // Each reward type is sent through its own helper, with the day as the action name or
            // as detail 2. Types not listed here send nothing.
            switch (reward.typeOfReward)
            {
            case ChestRewardType.Resources:
                RewardResources resources = reward as RewardResources;
                Resources(
                    day + "",
                    ResourceActionType.gift,
                    resources.content.ToString(),
                    resources.content.count,
                    "daily_reward",
                    string.Empty,
                    ComeType.income);
                break;
            case ChestRewardType.Gem:
                RewardGems gems = reward as RewardGems;
                Crystals(
                    day + "",
                    CrystalActionType.get,
                    gems.count,
                    "daily_reward",
                    string.Empty, 
                    string.Empty,
                    ComeType.income);
                break;
            case ChestRewardType.Cards:
                RewardCards cards = reward as RewardCards;
                if (cards == null)
                    break;
                foreach (CardReward card in cards.cards)
                {
                    CardContainerBase cardContainer = 
                        Utils.GetElementById(GameController.instance.primalBody.availableCards, card.id) ??
                        Utils.GetElementById(GameController.instance.primalBody.lockedCards, card.id);

                    Cards(
                        cardContainer.type,
                        "daily_reward",
                        day + "",
                        cardContainer.cardLevel,
                        card.duplicates,
                        ComeType.income,
                        cardContainer.state.dublicateInThisLevel.value,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        card.id
                    );
                }
                break;
            case ChestRewardType.Consumables:
                RewardConsumables consumables = reward as RewardConsumables;
                Boosters(
                    day + "",
                    consumables.rolledID,
                    "gift",
                    string.Empty,
                    ComeType.income,
                    consumables.count
                );
                break;
            }
        }
        catch (Exception ex)
        {
            // The error is written to the body's own logger rather than rethrown.
            body.logger.Log("dailyReward error " + ex.Message);
        }
    }

    public static void SendGift(List<RewardBase> items)
    {
        try
        {
            // Each reward in the list is reported under a "gift" detail. Gems carry the action
            // name "gift_update", while the other types use an empty one.
            foreach (RewardBase reward in items)
            {
                switch (reward.typeOfReward)
                {
                case ChestRewardType.Gem:
                    RewardGems gems = reward as RewardGems;
                    Crystals("gift_update",
                        CrystalActionType.get,
                        gems.count,
                        "gift",
                        string.Empty,
                        string.Empty,
                        ComeType.income);
                        break;
                case ChestRewardType.Resources:
                    RewardResources resources = reward as RewardResources;
                    Resources(string.Empty,
                        ResourceActionType.gift,
                        resources.content.ToString(),
                        resources.content.count,
                        "gift",
                        string.Empty,
                        ComeType.income);
                        break;
                case ChestRewardType.Consumables:
                    RewardConsumables consumables = reward as RewardConsumables;
                    Boosters(string.Empty,
                            consumables.rolledID,
                            "gift",
                            string.Empty,
                            ComeType.income,
                            consumables.count);
                    break;
                case ChestRewardType.Cards:
                    RewardCards cards = reward as RewardCards;
                    if (cards == null)
                        break;
                    foreach (CardReward card in cards.cards)
                    {
                        CardContainerBase cardContainer = Utils.GetElementById(GameController.instance.primalBody.availableCards, card.id) ??
                            Utils.GetElementById(GameController.instance.primalBody.lockedCards, card.id);
                        Cards(cardContainer.type,
                            "gift",
                            string.Empty,
                            cardContainer.cardLevel,
                            card.duplicates,
                            ComeType.income,
                            cardContainer.state.dublicateInThisLevel.value,
                            string.Empty,
                            string.Empty,
                            string.Empty,
                            card.id
                            );
                    }
                    break;
                }
            }
        }
        catch (Exception e)
        {
            Logger.Say(e.StackTrace);
        }
    }

    /// <summary>
    /// Only gem and consumable rewards are reported; every other reward type sends nothing.
    /// Failures are logged and not rethrown.
    /// </summary>
    public static void QuestReward(string questId, RewardBase item)
    {
        try
        {
            if (item.typeOfReward == ChestRewardType.Gem)
            {
                var gems = item as RewardGems;
                Crystals(questId,
                        CrystalActionType.get,
                        gems.count,
                        "reward",
                        "quest",
                        string.Empty,
                        ComeType.income
                    );
            }
            if (item.typeOfReward == ChestRewardType.Consumables)
            {
                var booster = item as RewardConsumables;
                Boosters(
                    questId,
                    booster.rolledID,
                    "reward",
                    string.Empty,
                    ComeType.income,
                    booster.count
                );
            }
        }   
        catch (Exception er)
        {
            Logger.Say(er.StackTrace);
        }
    }

    #endregion
}
