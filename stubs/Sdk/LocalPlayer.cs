// The one local user that the sign-in stand-ins (Facebook, Google Play Games) sign in: PLAYER_USER, default "player";
// its Facebook friends: PLAYER_FRIENDS, names separated by commas (default none).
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

	internal static string[] Friends => (Environment.GetEnvironmentVariable("PLAYER_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
