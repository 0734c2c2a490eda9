/*
 * Lets the player choose between the current save and the save already tied to a social account.
 * It shows the nickname and level of each save and the other save's last activity. chooseLeft asks
 * the connector to link and switches to it when the link succeeds or was already made. chooseRight
 * replaces local data with the social save after a typed confirmation. When downloads are still
 * incomplete, an extra confirm comes first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
public class ChooseAccountPopup : PopupWindow<object[]>
{
    public Text     header;
    public Text     currentCaption;
    public Text     otherCaption;

    public Text     currentId;
    public Text     otherId;

    public Text     currentLevel;
    public Text     otherLevel;

    public Text     currentLastActivityCaption;
    public Text     otherLastActivityCaption;

    public Text     currentLastActivity;
    public Text     otherLastActivity;

    public Text     chooseLeftText;
    public Text     chooseRightText;

    public Button   chooseLeft;
    public Button   chooseRight;
    public Button   close;

    public void Awake()
    {
        chooseLeftText.Localize("button_choose", LocalizationDataType.ui);
        chooseRightText.Localize("button_choose", LocalizationDataType.ui);

        // This listener is not added to connectionCollector, so it stays bound for the object's
        // whole lifetime.
        close.ClickStream().Listen(AnimationClose);
    }

    public override void Show(bool s, object[] data)
    {
        base.Show(s, data);
        if (!s)
        {
            return;
        }

        // The payload must hold the link response at index 0 and the connector at index 1.
        LinkResponse response = (LinkResponse)data[0];
        SocialConnector connector = (SocialConnector)data[1];

        header.Localize("choose_account_header", LocalizationDataType.ui);
        currentCaption.Localize("current_save", LocalizationDataType.ui);

        currentLastActivity.Localize("last_activity_now", LocalizationDataType.ui);
        currentId.text = primalBody.nick.value;
        currentLevel.text = "Level " + primalBody.level.value;

        otherCaption.text = Localization.GetLocale("social_name_" + connector.loginType, LocalizationDataType.ui);

        currentLastActivityCaption.Localize("last_activity", LocalizationDataType.ui);
        otherLastActivityCaption.Localize("last_activity", LocalizationDataType.ui);
        otherLastActivity.text = response.lastActivity;
        
        otherId.text = response.alreadyExistName;
        otherLevel.text = "Level " + response.alreadyExistLevel;
        

        connectionCollector.Add(chooseLeft.BindClick(() =>
        {
            // The popup closes right after Link is called and does not wait for the callback. An
            // AlreadyExist result leaves the session unchanged.
            connector.Link(result =>
            {
                Debug.Log("link response " + result.linkResult + " " + result.alreadyExistLevel + " " + result.lastActivity);

                switch (result.linkResult)
                {
                    case LinkResult.Success:
                    case LinkResult.AlreadyLinked:
                        ServerController.UseConnector(connector, primalBody);
                        break;
                    case LinkResult.AlreadyExist:
                        break;
                }
            }, true);

            AnimationClose();
        }));

        connectionCollector.Add(chooseRight.BindClick(() =>
        {
            Action showPopup = () =>
            {
                // The confirm callback stores the login type, clears the stored session id and
                // applies the social save. It then sets the lost-connection flag.
                PopupController.Show<Action>(PopupType.ConfirmOverwrite,
                  () =>
                  {
                      PlayerPrefs.SetString("LastLoginType", connector.loginType.ToString());
                      PlayerPrefs.SetString("sessionId", string.Empty);
                      ServerController.instance.ApplySocialSave(connector);
                      ServerController.instance.savedLoginType = connector.loginType;
                      AnimationClose();
                      ServerController.instance.needShowLostConnection.value = true;
                  });
            };

            // While global download progress is below 1, a generic confirm is shown first.
            // Cancelling it does nothing, and confirming it opens the overwrite prompt.
            if(WwwLoader.loaddAllWwwProgress < 1f)
            {
                ConfirmData dat = new ConfirmData(
                    Localization.GetLocale("confirm", LocalizationDataType.ui),
                    Localization.GetLocale("popup.updateMaBeRequired", LocalizationDataType.ui),
                    () => showPopup(),
                    () => { });
                PopupController.Show(PopupType.Confirm, dat);
            }
            else
            {
                showPopup();
            }
        }));
    }

}
