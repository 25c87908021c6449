// The one local user that the sign-in stand-ins (Facebook, Google Play Games) sign in: PLAYER_USER, default "player".
using System;

internal static class LocalPlayer
{
	internal static string Name
	{
		get
		{
			string name = Environment.GetEnvironmentVariable("PLAYER_USER");
			return string.IsNullOrEmpty(name) ? "player" : name;
		}
	}
}
