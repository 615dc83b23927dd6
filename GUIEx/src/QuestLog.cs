/*
 * Keeps the list of active quest tasks and shows it as a rollout menu at the top of the screen, to
 * the left of the cash display. Static methods reach the single live instance, which Awake sets.
 * They edit questList and set invalidate. DrawGUI copies the list into the quests array given to
 * the menu only when invalidate is set, and opens the menu when that list is not empty.
 */
using System;
using System.Collections.Generic;
using GUIEx;
using Logic;
using Contract = Logic.Contract;
using UnityEngine;

public class QuestLog : MonoBehaviour
{
	public GUIStyle styleFrame;
	public GUIStyle styleTask;

	private static QuestLog instance;
	private List<QuestLogEntry> questList;
	private bool invalidate;

	private RolloutMenu rolloutMenu;
	private QuestLogEntry[] quests;
	
	private void Awake()
	{
		questList = new List<QuestLogEntry>();
		quests = questList.ToArray();

		// Set before any entry is measured, since every entry measures with this shared style.
		QuestLogEntry._styleText = styleTask;

		rolloutMenu = new RolloutMenu();
		rolloutMenu.locaId = "HUD.Daily";
		rolloutMenu.maxScreenHeight = 0.4f;
		rolloutMenu.direction = RolloutMenu.Direction.Down;

		invalidate = true;
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public void DrawGUI(IGameInterface gameInterface, Rect rectCash)
	{
		if (questList.Count == 0)
			rolloutMenu.IsCollapsed = true;

		if (invalidate)
		{
			quests = questList.ToArray();
			
			if (quests.Length > 0)
				rolloutMenu.IsCollapsed = false;

			invalidate = false;
		}

		// Width comes from the menu's last layout, so it is 0 on the first draw.
		float x = rectCash.x - rolloutMenu.Width;
		float y = 0f;

		rolloutMenu.Draw(true, gameInterface, x, y, quests);
	}

	public static void AddTask(Contract contract, SubTask task)
	{
		if (instance != null)
			instance.Add(contract, task);
	}

	private void Add(Contract contract, SubTask task)
	{
		for (int i = 0; i < questList.Count; i++)
		{
			// A matching contract with a null task, or with the same task, refreshes the first
			// matching entry instead of adding a duplicate.
			if (object.Equals(questList[i].contract, contract))
			{
				if (task == null || object.Equals(questList[i].task, task))
				{
					UpdateTask(questList[i]);
					return;
				}
			}
		}

		questList.Add(new QuestLogEntry(contract, task));
		invalidate = true;
	}

	public static void RemoveTask(Contract contract, SubTask task)
	{
		if (instance != null)
			instance.Remove(contract, task);
	}

	private void Remove(Contract contract, SubTask task)
	{
		// Runs backward so that RemoveAt does not skip the next entry; a null task removes every
		// entry of the contract.
		for (int i = questList.Count - 1; i >= 0; i--)
		{
			if (object.Equals(questList[i].contract, contract))
			{
				if (task == null || object.Equals(questList[i].task, task))
				{
					questList.RemoveAt(i);
					invalidate = true;
				}
			}
		}
	}

	public static void UpdateTask(SubTask task)
	{
		if (instance != null)
		{
			List<QuestLogEntry> questList = instance.questList;

			for (int i = 0; i < questList.Count; i++)
			{
				// Matches by reference, unlike Add and Remove, which use object.Equals.
				if (object.ReferenceEquals(questList[i].task, task))
					instance.UpdateTask(questList[i]);
			}
		}
	}

	private void UpdateTask(QuestLogEntry quest)
	{
		// A null content makes the entry dirty, so the menu lays itself out again on its next
		// draw.
		quest.content = null;
		quest.size = Vector2.zero;

		invalidate = true;
	}
}
