/*
 * Unlocks Steam achievements through a static entry point and caches which ones are already
 * achieved. The component stays disabled until something enables it. OnEnable then registers the
 * instance only when Steam is initialized, and Update keeps asking Steam for the current stats
 * until a request is accepted. OnUserStatsReceived fills the cache with each EAchievement's state,
 * so unlocking one that is already achieved skips the Steam call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Steamworks;

public partial class SteamAchievements : MonoBehaviour
{
	private static SteamAchievements instance;
	
	private Dictionary<EAchievement, bool> achievements;
	private CGameID gameId;
	private bool requestStats;
	
	public static void Unlock(EAchievement achievement)
	{
		// Before a successful OnEnable the instance is null, and unlocking does nothing.
		if (instance != null)
			instance.UnlockAchievement(achievement);
	}

	private void Awake()
	{
		// Disabling here keeps OnEnable and Update from running until the component is enabled
		// from outside.
		enabled = false;
	}

	private void OnEnable()
	{
		if (!SteamManager.Initialized)
			return;
	
		instance = this;
		
		gameId = new CGameID(SteamUtils.GetAppID());
		achievements = new Dictionary<EAchievement, bool>();
		requestStats = false;
	}
	
	void Update()
	{
		if (!SteamManager.Initialized)
			return;

		if (!requestStats)
		{
			// Retries on every frame until Steam accepts the request.
			requestStats = SteamUserStats.RequestCurrentStats();
		}
	}

	private void UnlockAchievement(EAchievement achievement)
	{
		bool value;
		
		if (achievements.TryGetValue(achievement, out value) && value)
			return;

		achievements[achievement] = true;

		// only call steam if really unlock
		SteamUserStats.SetAchievement(achievement.ToString());
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: Called when SteamUserStats.RequestStats() returns asynchronously.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)gameId == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");
				
				// Each enum value's name is used as its Steam achievement API name, both here and
				// when unlocking.
				foreach (EAchievement ach in (EAchievement[])Enum.GetValues(typeof(EAchievement)))
				{
					bool val = false;
					bool ret = SteamUserStats.GetAchievement(ach.ToString(), out val);
					
					if (ret)
					{
						if (achievements.ContainsKey(ach))
						{
							achievements[ach] = val;
						}
						else
						{
							achievements.Add(ach, val);
						}
					}
					else
					{
						Debug.LogWarning("SteamUserStats.GetAchievement failed" + " for Achievement " + ach + "\nIs it registered in the Steam Partner site?");
					}
				}
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}
}
