using System;
using Notifications;

/// <summary>
/// The notices the device shows while the game is away: one for each chest whose unlock timer
/// runs (when it is ready) and one for the free chest (when it can be taken). Their texts are the
/// Title and Description of the "chest_ready" and "free_chest" entries of the push localization.
/// </summary>
public static class LocalNotifications
{
	public static void SendAll(PrimalBody body)
	{
		CancelAllNotifications();
		DateTime now = body.GetNow();
		int id = 0;
		if (body.chestSlotStatus != null)
		{
			foreach (ChestSlot slot in body.chestSlotStatus)
			{
				ChestStored chest = slot.chest;
				if (chest != null && !chest.isTutorial && chest.Status(body).value == ChestStatus.InProgress)
					Send(++id, "chest_ready", chest.activateDate.value - now);
			}
		}
		if (body.freeOpenTime != null && body.freeOpenTime.value > now)
			Send(++id, "free_chest", body.freeOpenTime.value - now);
	}

	public static void CancelAllNotifications()
	{
		DeviceNotifications.CancelAll();
	}

	static void Send(int id, string textId, TimeSpan delay)
	{
		BaseLocalization text = LocalizationManager.instance.push.Find(val => val != null && val.ID == textId) ?? BaseLocalization.empty;
		DeviceNotifications.Schedule(id, text.GetValue("Title"), text.GetValue("Description"), delay);
	}
}
