/*
 * Declares everything the GUI needs from the game. Read-only properties supply what it draws (day,
 * date, cash, difficulty, contracts, buildings). Methods carry user actions back, such as changing
 * the day, moving the camera, handling contracts, buying, saving and leaving.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;

namespace GUIEx
{
	public interface IGameInterface
	{
		// drawing
		uint Day { get; }
		string Date { get; }
		Main.DayState DayState { get; }
		GUIContent Cash { get; }
		bool IsCashNegative { get; }
		string Difficulty { get; }

		IList<Logic.Contract> AvailableContracts { get; }
		IList<Logic.Contract> ActiveContracts { get; }
		IRolloutElement[] Buildings { get; }

		// events
		void ChangeDay();
		bool FocusCamera(IViewTarget target, Vector3 position);

		void ShowContracts();

		void ControlVehicle(VehicleControl vehicle);
		void ResetVehicle(VehicleControl vehicle);

		bool CanSave { get; }
		void Save();
		void ExitGame();

		void AcceptContract(Logic.Contract contract);
		void UpdateSchedule(Logic.Contract contract, bool add);
		void CancelContract(Logic.Contract contract);

		bool CanAfford(int cost);
		void Purchase(Storage storage);
		void Purchase(StackHolder stackHolder);
		void Purchase(VehicleControl vehicle);

		void OpenContextMenu(IRolloutElement element);

		bool IsVehicleLotFree();

		/// <summary>
		/// Takes a day count of the same unsigned type as Day.
		/// </summary>
		string FormatDate(uint day);
		int VehicleCosts { get; }
		/// <summary>
		/// Reports two counts through out parameters instead of a return value.
		/// </summary>
		void GetContainerSpace(out int numContainer, out int totalSlots);
	}
}
