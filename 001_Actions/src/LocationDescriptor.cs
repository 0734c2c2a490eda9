/*
 * Serializable location entry with unlock info, available cards and its levels; numericId starts
 * at -1 until assigned.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LocationDescriptor
{
	public string id;

	public string unlockedMode;
	public string unlockedMode2;
	public string unlockedIcon;

	public List<string> cardsAvailable;

	public int numericId = -1;

	public List<LocalMarkerDescription> levels;
}
