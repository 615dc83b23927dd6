/*
 * Holds one serializable set of contract generation limits, given as ranges and probabilities, and
 * can set itself to a blend of two other sets.
 */
using System;
using UnityEngine;

namespace Logic
{
	[Serializable]
	public class ContractSettings 
	{
		public string name;
		
		[Range(1,20)]
		public int minContracts;
		[Range(1,20)]
		public int maxContracts;
		
		[Range(1,32)]
		public int arrivalStartOffset = 1;
		[Range(0,16)]
		public int arrivalInterval;
		
		[Range(1,16)]
		public int minContainer = 1;
		[Range(1,16)]
		public int maxContainer = 8;
		
		[Range(1,10)]
		public int maxArrivals = 1;
		[Range(1,10)]
		public int maxDepartures = 1;
		
		[Range(0,32)]
		public int minStorageDays;
		[Range(0,32)]
		public int maxStorageDays;
		
		[Range(0,1)]
		public float useExistingStorages;
		[Range(0,1)]
		public float useExistingQueues;
		
		[Range(0,1)]
		public float timedDelivery;
		
		[Range(0,1)]
		public float preciousCargo;

		/// <summary>
		/// Mathf.Lerp clamps t to between 0 and 1. Integer fields are rounded, for example
		/// minContracts 2 and 6 at t 0.5 give 4. Only the contract and container pairs are swapped
		/// back into order, and name keeps its own value.
		/// </summary>
		public void Interpolate( ContractSettings a, ContractSettings b, float t )
		{
			minContracts 			= Mathf.RoundToInt( Mathf.Lerp( a.minContracts, b.minContracts, t ) );
			maxContracts 			= Mathf.RoundToInt( Mathf.Lerp( a.maxContracts, b.maxContracts, t ) );
			
			// Rounding or inverted inputs can cross the pair, so they are swapped to keep min at
			// or below max.
			if( maxContracts < minContracts )
			{
				ToolFunctions.Swap<int>( ref minContracts, ref maxContracts );
			}
			
			arrivalStartOffset 		= Mathf.RoundToInt( Mathf.Lerp( a.arrivalStartOffset, b.arrivalStartOffset, t ) );
			arrivalInterval			= Mathf.RoundToInt( Mathf.Lerp( a.arrivalInterval, b.arrivalInterval, t ) );
				
			minStorageDays 			= Mathf.RoundToInt( Mathf.Lerp( a.minStorageDays, b.minStorageDays, t ) );
			maxStorageDays 			= Mathf.RoundToInt( Mathf.Lerp( a.maxStorageDays, b.maxStorageDays, t ) );
			
			minContainer 			= Mathf.RoundToInt( Mathf.Lerp( a.minContainer, b.minContainer, t ) );
			maxContainer 			= Mathf.RoundToInt( Mathf.Lerp( a.maxContainer, b.maxContainer, t ) );
			
			if( maxContainer < minContainer )
			{
				ToolFunctions.Swap<int>( ref minContainer, ref maxContainer );
			}
			
			maxArrivals 			= Mathf.RoundToInt( Mathf.Lerp( a.maxArrivals, b.maxArrivals, t ) );
			maxDepartures 			= Mathf.RoundToInt( Mathf.Lerp( a.maxDepartures, b.maxDepartures, t ) );
			
			useExistingStorages		= Mathf.Lerp( a.useExistingStorages, b.useExistingStorages, t );
			useExistingQueues		= Mathf.Lerp( a.useExistingQueues, b.useExistingQueues, t );
			
			timedDelivery			= Mathf.Lerp( a.timedDelivery, b.timedDelivery, t );
			preciousCargo			= Mathf.Lerp( a.preciousCargo, b.preciousCargo, t );
		}
	}
}
