/// <summary>
/// Carries no data; its type alone identifies the request.
/// </summary>
public class OneTimeResetPurchases : NetMessage {
  public OneTimeResetPurchases() {}
}
