/*
 * Holds server-side game settings that change at runtime, currently the tournament schedule and
 * modifier lists, exposed through a static instance set by Init.
 */
using System;
using System.Collections.Generic;

public class DynamicGameData {
  public Cell<Tournament, DateTime> tournament;

  public static DynamicGameData instance;

  public string id = "dynamicGameData";

  public void Init() {
    instance = this;
    // The tournament starts empty and is paired with the current local time.
    tournament = new Cell<Tournament, DateTime>(new Tournament(), DateTime.Now);
  }

  public class Tournament {
    public DateTime startPauseDate;
    public DateTime endPauseDate;
    public DateTime startTournamentDate;
    public DateTime endTournamentDate;

    public List<string> negativeMods;
    public List<string> positiveMods;
  }
}
