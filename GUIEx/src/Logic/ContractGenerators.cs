/*
 * Defines company data and a base for contract generators, whose subclasses supply daily setup,
 * difficulty text and contract creation; the base hands out companies at random, repeating none
 * until all have been used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Logic {
	[System.Serializable]
	public class Company {
		public string	name;
		public Texture2D	logo;
		public Color	color;
	}
}


public abstract class AbstractContractGenerator : MonoBehaviour {

	public Logic.Company[]		companies;
	public bool					useDebugSettings = true;
	public Logic.ContractSettings debugSettings;
	public Logic.ContractSettings[]	settings;

	private Stack<Logic.Company> companyStack;

	public abstract int InitNewDay(float difficulty);
	public abstract string EvaluateDifficulty(float difficulty);
	public abstract Logic.Contract GenerateContract(uint id, uint currentDay, Logic.StorageSchedule storageSchedule);
	public abstract Logic.Contract GenerateContract(uint id, uint currentDay, CustomContract customContract, Logic.StorageSchedule storageSchedule);

	protected Logic.Company GetRandomCompany() {
		if (this.companyStack == null || this.companyStack.Count == 0) {
			// Shuffles a copy so the inspector order stays unchanged; companies must hold at least
			// one entry for Pop to succeed.
			Logic.Company[] temp = new Logic.Company[this.companies.Length];
			this.companies.CopyTo(temp, 0);
			for (int i = 0; i < temp.Length; i++) {
				int swap = Random.Range(0, temp.Length);
				Logic.Company swp = temp[i];
				temp[i] = temp[swap];
				temp[swap] = swp;
			}
			// Once this stack empties, the next call reshuffles and refills it.
			this.companyStack = new Stack<Logic.Company>(temp);
		}
		return this.companyStack.Pop();
	}
}
