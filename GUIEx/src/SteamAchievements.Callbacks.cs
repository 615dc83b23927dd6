using Steamworks;

public partial class SteamAchievements
{
	/// <summary>
	/// Member names are the achievement names registered with Steam. The game unlocks none so far.
	/// </summary>
	public enum EAchievement
	{
	}

	/// <summary>
	/// Held for the component's lifetime, so Steam keeps delivering the stats to OnUserStatsReceived.
	/// </summary>
	private Callback<UserStatsReceived_t> userStatsReceived;

	/// <summary>
	/// Runs once, after the first OnEnable and before the first stats request in Update.
	/// </summary>
	private void Start()
	{
		if (SteamManager.Initialized)
			userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
	}
}
