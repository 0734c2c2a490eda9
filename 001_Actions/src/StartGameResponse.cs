/*
 * Carries the result of starting a game: on success, the serialized player body, the static and
 * dynamic game data and the server time offset; on failure, only an error code with success false.
 */
using System;

public class StartGameResponse {
  public string dynamicGd;
  public string serializedBody;
  public string staticGd;
  public bool success;

  public StartGameResponse(string serializedBody, string staticGd, string dynamicGd, TimeSpan timeSpan) {
    this.dynamicGd = dynamicGd;
    this.serializedBody = serializedBody;
    this.staticGd = staticGd;
    success = true;
    Error = StartGameError.NoError;
    serverTimeSpan = timeSpan;
  }

  /// <summary>
  /// The payload fields and time span stay at their defaults on failure.
  /// </summary>
  public StartGameResponse(StartGameError startGameError) {
    Error = startGameError;
    success = false;
  }

  public StartGameResponse() {}

  public StartGameError Error;

  public TimeSpan serverTimeSpan;
}
