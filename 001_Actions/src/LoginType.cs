/// <summary>
/// Declares five login kinds numbered 0 to 4, with DeviceId as the default 0.
/// </summary>
public enum LoginType
{
	DeviceId,
	Fb,
	Ok,
	Gp,
	Vk
}
