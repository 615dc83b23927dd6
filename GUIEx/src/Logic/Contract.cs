/*
 * Models one delivery contract for a company: arrival subtasks bring containers in and departure
 * subtasks take the same containers out. It is built either fresh or from save data. Both paths
 * end in InitInternals, which works out the span of days, the container count and the timed flag,
 * and links every container back to this contract and its subtasks. EvaluatePayment sets the base
 * pay. Each day the caller runs OnDayStart, then OnDayStartDone, polls CheckCompletedTasks and
 * CheckIfContractFailed, and finally calls OnDayEnd, which settles Result on the last departure
 * day. ContractCheckResult keeps the schedule check's failures as bit flags for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Logic
{
	public class Contract
	{
		/// <summary>
		/// Inactive after construction, Running once OnDayStart adds a task, and Success or Failed
		/// from OnDayEnd or CheckIfContractFailed.
		/// </summary>
		public ContractResult Result { get; private set; }
		
		public bool IsDone
		{
			get { return( Result == ContractResult.Success || Result == ContractResult.Failed ); }
		}
		
		public Company Company 	{ get { return( company ); } }
		private Company			company;
		
		public uint ID			{ get { return( id ); } }
		private uint			id;
		
		public float Difficulty	{ get; set; }
		
		public IList<SubTask> Tasks { get { return( tasks ); } }
		
		public uint Start		{ get { return( firstArrival ); } }
		public uint End			{ get { return( lastDeparture ); } }
		public int NumArrivals	{ get { return( arrival.Length ); } }
		public int NumDepartures{ get { return( departure.Length ); } }
		
		/// <summary>
		/// Unsigned span between the first arrival day and the last departure day, for example 3 to
		/// 7 gives 4.
		/// </summary>
		public uint StorageDays	{ get { return( lastDeparture - firstArrival ); } }
		
		/// <summary>
		/// Cache filled by GetHint; an empty value means it has not been built yet.
		/// </summary>
		private string hint		= string.Empty;
		
		public int NumContainer	{ get { return( totalContainerCount ); } }
		
		public bool IsScheduled	{ get; set; }
		
		public string CheckResult { get { return( checkResult.ToString() ); } }
		
		/// <summary>
		/// The index is the one StorageSchedule.CheckContract passed to SetMissingStorageType or
		/// SetMissingCapacity during the last CheckConditions.
		/// </summary>
		public bool IsTaskInvalid( int index )
		{
			return( checkResult.IsSubTaskInvalid( index ) );
		}
		
		/// <summary>
		/// Reset to false by InitInternals and only set again by CheckConditions.
		/// </summary>
		public bool CanAccept	{ get; private set; }
		
		/// <summary>
		/// Decides whether GetFine charges anything and whether CheckIfContractFailed checks this
		/// contract at all.
		/// </summary>
		public bool IsSpecialContract { get { return( hasTimedTasks || preciousCargo ); } }

	    public string FinanceText
	    {
	        get { return string.Format("{0}: {1}", id, company.name); }
	    }
	    
	    public bool IsCustomContract { get; set; }

        /// <summary>
        /// Returns the minimum amount to be earned here (can be increased by bonus for perfected containers)
        /// </summary>
        public int Money
        {
            get { return money; }
        }

		private bool hasTimedTasks;
		private bool preciousCargo;
		private Arrival	[]	arrival;
		private Departure [] departure;
		private SubTask []	tasks;
		private uint 		firstArrival;
		private uint		lastDeparture;
		private int			totalContainerCount;
		private ContractCheckResult checkResult;

	    private int money;

		/// <summary>
		/// The sorted task array is built before preciousCargo is set, because GetSortedTasks only
		/// reads the arrival and departure arrays. Money stays 0 until EvaluatePayment is called.
		/// </summary>
		public Contract( Company company, uint id, Arrival [] arrivals, Departure [] departures, bool preciousCargo )
		{
			this.company 	= company;
			this.id 		= id;
			this.arrival 	= arrivals;
			this.departure 	= departures;
			this.tasks      = GetSortedTasks();
			this.preciousCargo = preciousCargo;

			Result 			= ContractResult.Inactive;

			InitInternals();
		}

	    /// <summary>
	    /// Rebuilds a saved contract. Each container is created once and the same list is handed to
	    /// every arrival and departure, so both sides share the same instances.
	    /// </summary>
	    public Contract(
            ref SaveGameData.SContract data, uint day,
            IList<Company> companies,
            IList<Container> containerPrefabs,
            IList<Storage> storageList
        )
		{
			company 	= companies[data.company];
			id			= data.id;
			Difficulty  = data.difficulty;
			Result 		= (ContractResult)data.result;
		    IsCustomContract = data.custom;
			
			// Create or copy container
			arrival = new Arrival[data.arrival.Length];
			
			// The order follows data.container, which GetSaveGameData writes in arrival order, so
			// the saved container indices used by the subtasks still point at the right entries.
			ContainerInstance [] containerList = new ContainerInstance[data.container.Length];
			
			for( int i = 0; i < data.container.Length; i++ )
			{
				containerList[i] = new ContainerInstance( ref data.container[i], company, containerPrefabs );
			}
			
			totalContainerCount = containerList.Length;
			
			for( int i = 0; i < data.arrival.Length; i++ )
			{
				arrival[i] = new Arrival( id, ref data.arrival[i], containerList );
			}
			
			departure = new Departure[data.departure.Length];
			
			for( int i = 0; i < data.departure.Length; i++ )
			{
				departure[i] = new Departure( id, ref data.departure[i], containerList );
			}
			
			tasks       = GetSortedTasks();
			
			InitInternals();
			
			// Subtasks due on the load day were already active when the game was saved, so they
			// reconnect to the storages instead of starting again through OnDayStart.
			if( firstArrival <= day && lastDeparture >= day )
			{
				for( int i = 0; i < arrival.Length; i++ )
				{
					if( arrival[i].day == day )
					{
						arrival[i].OnGameLoaded( storageList );
					}
				}

				for( int i = 0; i < departure.Length; i++ )
				{
					if( departure[i].day == day )
					{
						departure[i].OnGameLoaded( storageList );
					}
				}
			}

		    // Must be set before EvaluatePayment, which adds the precious bonus from it;
		    // InitInternals does not read it, so setting it this late is enough.
		    preciousCargo = data.preciousCargo;
		    EvaluatePayment( day );
		}

		/// <summary>
		/// Containers are gathered in arrival order, which is the same order the load constructor
		/// rebuilds, so the index each subtask stores stays valid on load. The company is stored as
		/// its position in the given list.
		/// </summary>
		public SaveGameData.SContract GetSaveGameData( IList<Company> companies )
		{
			SaveGameData.SContract data;
			
			data = new SaveGameData.SContract();
			
			data.company 	= companies.IndexOf( company );
			data.id			= id;
			data.result 	= (int)Result;
			data.difficulty	= Difficulty;
		    data.custom     = IsCustomContract;
			
			// Sized from totalContainerCount, which InitInternals summed over the arrivals'
			// containers, so the fill loop exactly fills it.
			ContainerInstance [] containerList = new ContainerInstance[totalContainerCount];
			
			data.container	= new SaveGameData.SContainer[containerList.Length];
			
			int count 		= 0;

			for( int i = 0; i < arrival.Length; i++ )
			{
				for( int k = 0; k < arrival[i].container.Length; k++ )
				{
					containerList[count] = arrival[i].container[k];
					data.container[count] = containerList[count].GetSaveGameData();
					
					count ++;
				}
			}
			
			data.arrival	= new SaveGameData.SSubTask[arrival.Length];
			
			for( int i = 0; i < arrival.Length; i++ )
			{
				data.arrival[i] = arrival[i].GetSaveGameData( containerList );
			}
			
			data.departure	= new SaveGameData.SSubTask[departure.Length];
			
			for( int i = 0; i < departure.Length; i++ )
			{
				data.departure[i] = departure[i].GetSaveGameData( containerList );
			}

            data.preciousCargo = preciousCargo;

			return( data );
		}
		
		/// <summary>
		/// Reads the first arrival and the last departure as the first and last days, so both
		/// arrays are expected to be sorted by day and non-empty; an empty array throws here.
		/// </summary>
		private void InitInternals()
		{
			CanAccept 		= false;
			firstArrival 	= arrival[0].day;
			lastDeparture 	= departure[departure.Length - 1].day;
			
			hasTimedTasks = false;
			totalContainerCount = 0;
			
			for( int i = 0; i < arrival.Length; i++ )
			{
				totalContainerCount += arrival[i].container.Length;
				
				for( int k = 0; k < arrival[i].container.Length; k++ )
				{
					// These back-references let each container reach its contract and its arrival
					// and departure tasks.
					arrival[i].container[k].Contract = this;
					arrival[i].container[k].Arrival = arrival[i];
					
					// Checked inside the container loop, so a timed subtask with no containers
					// does not make the contract count as timed.
					if( arrival[i].timer > 0f )
					{
						hasTimedTasks = true;
					}
				}
			}
			
			for( int i = 0; i < departure.Length; i++ )
			{
				for( int k = 0; k < departure[i].container.Length; k++ )
				{
					departure[i].container[k].Departure = departure[i];
					
					if( departure[i].timer > 0f )
					{
						hasTimedTasks = true;
					}
				}
			}
 			
			// Each built or loaded contract starts with an empty check result until
			// CheckConditions runs.
			checkResult = new ContractCheckResult();
			
			DebugSanityCheck();
		}

	    /// <summary>
	    /// Each bonus is applied to the running total, so the order matters. Example: a base plus
	    /// storage of 1000, an early factor of 1 with earlyDeliveryBonus 0.2 gives 1200; two timed
	    /// tasks with timerBonus 0.1 add 240 for 1440; a preciousBonus of 0.5 gives 2160, which
	    /// AdjustEarnings may still change.
	    /// </summary>
	    public void EvaluatePayment( uint day )
	    {
	        GameConfig.ContractPayment cfg = GameConfig.Instance.contractPayment;

            money = cfg.contractBase;

            int timerBonusCounter = 0;
	        for (int i = 0; i < arrival.Length; i++)
	        {
	            Arrival arrivalTask = arrival[i];
	            for (int k = 0; k < arrivalTask.container.Length; k++)
	            {
	                ContainerInstance ci = arrivalTask.container[k];
	                for (int m = 0; m < departure.Length; m++)
	                {
	                    Departure departureTask = departure[m];
	                    if (departureTask.HasContainer(ci))
	                    {
	                        // Days between this container's arrival and the departure that holds
	                        // it.
	                        int storageDays = (int)(departureTask.day - arrivalTask.day);
                            if (storageDays == 0)
	                        {
	                            money += Mathf.RoundToInt(cfg.zeroDayStorage*ci.Container.paymentScale);
	                        }
	                        else
	                        {
                                money += Mathf.RoundToInt(cfg.storagePerDay * storageDays * ci.Container.paymentScale);
                            }

	                        if (departureTask.storageType != arrivalTask.storageType)
	                        {
                                money += Mathf.RoundToInt(cfg.storageChange*ci.Container.paymentScale);
	                        }
	                        // Each container is paid once, for the first departure in array order
	                        // that holds it.
	                        break;
	                    }
	                }
                }

                // Counted once per timed arrival, not per container.
                if (arrivalTask.timer > 0)
                {
                    timerBonusCounter++;
                }
            }

            for (int i = 0; i < departure.Length; i++)
            {
                Departure departureTask = departure[i];
                if (departureTask.timer > 0)
                {
                    timerBonusCounter++;
                }
            }

            // Early factor: with earlyDelivery 5, a first arrival one day ahead gives 1 -
            // clamp01(0/5) = 1, the full bonus, and six days ahead gives 0. If day is past
            // firstArrival, the unsigned difference wraps to a huge value, so the clamp gives 1
            // and no bonus.
            float earlyDelivery = 1f -  Mathf.Clamp01(((float)(firstArrival - day) - 1f)/(float)cfg.earlyDelivery);
            money += Mathf.RoundToInt(earlyDelivery*cfg.earlyDeliveryBonus*money);

            if (timerBonusCounter > 0)
            {
                money += Mathf.RoundToInt(timerBonusCounter*money*cfg.timerBonus);
            }

	        if (preciousCargo)
	        {
                money += Mathf.RoundToInt(money * cfg.preciousBonus);
	        }

	        GameConfig.AdjustEarnings( ref money );
	    }

        /// <summary>
        /// Adds the condition bonus of the departing containers to the base Money.
        /// </summary>
        public int RetrievePayment()
        {
            //  Take into account perfect condition bonus
            float condition;
            int conditionBonus;
            GetContainerConditionBonus(out condition, out conditionBonus);

            return Money + conditionBonus;
        }

        /// <summary>
        /// Only special contracts carry a fine, which is specialContractFine times Money, rounded.
        /// </summary>
        public int GetFine()
        {
            int penalty = 0;

            if (IsSpecialContract)
            {
                penalty = Mathf.RoundToInt(GameConfig.Instance.contractPayment.specialContractFine * Money);
            }
            return penalty;
        }

        /// <summary>
        /// Averages Condition over every departure container, or leaves it at 0 when there are
        /// none. Example: conditionBonus 0.5, average 0.8 and Money 1000 give a bonus of 400.
        /// </summary>
        public void GetContainerConditionBonus(out float condition, out int bonus)
        {
            condition = 0f;
            int containerCounter = 0;
            for (int m = 0; m < departure.Length; m++)
            {
                Departure departureTask = departure[m];
                for (int k = 0; k < departureTask.container.Length; k++)
                {
                    condition += departureTask.container[k].Condition;
                    containerCounter++;
                }
            }

            if (containerCounter > 0)
            {
                condition = condition/containerCounter;
            }

            bonus = Mathf.FloorToInt(GameConfig.Instance.contractPayment.conditionBonus*condition* Money);
        }

		/// <summary>
		/// Arrivals and departures are merged and then sorted by day; Array.Sort is not stable, so
		/// tasks on the same day have no guaranteed order.
		/// </summary>
		private SubTask [] GetSortedTasks()
		{
		    SubTask[] sortedTasks = new SubTask[arrival.Length + departure.Length];
            arrival.CopyTo(sortedTasks, 0);
            departure.CopyTo(sortedTasks, arrival.Length);
            Array.Sort(sortedTasks, SubTask.SortByDay);
            return sortedTasks;
		}
		
		/// <summary>
		/// Only logs warnings. Example: arrivals holding 3 and 2 containers against departures
		/// holding 4 report diff = 1.
		/// </summary>
		private void DebugSanityCheck()
		{
			int count = 0;
			
			for( int i = 0; i < arrival.Length; i++ )
			{
				if( arrival[i].container.Length == 0 )
				{
					Debug.LogWarning( "No Container for arrival " + ToString() );
				}
				
				count += arrival[i].container.Length;
			}

			for( int i = 0; i < departure.Length; i++ )
			{
				if( departure[i].container.Length == 0 )
				{
					Debug.LogWarning( "No Container for departure " + ToString() );
				}
				
				count -= departure[i].container.Length;
			}

			if( count != 0 )
			{
				Debug.LogWarning( "Container count for arrival and departure mismatch, diff = " + count );
			}
		}
		
		/// <summary>
		/// Clearing first makes the result reflect only this check.
		/// </summary>
		public void CheckConditions( StorageSchedule storageSchedule )
		{
			checkResult.Clear();
			
			CanAccept = storageSchedule.CheckContract( this, checkResult );
		}
		
		/// <summary>
		/// Only tasks due today and not yet complete are started: arrivals place their containers,
		/// departures look for queue holders, and each goes into the quest log. The tutorial
		/// trigger fires only on the switch to Running.
		/// </summary>
		public bool OnDayStart( uint currentDay, IList<Storage> storageList )
		{
			bool newTasksAvailable = false;
			
			if( firstArrival <= currentDay && lastDeparture >= currentDay )
			{
				for( int i = 0; i < arrival.Length; i++ )
				{
					if( arrival[i].IsComplete )
					{
						continue;
					}
					
					if( arrival[i].day == currentDay )
					{
						arrival[i].PlaceContainer( storageList );
						
						QuestLog.AddTask( this, arrival[i] );
						
						newTasksAvailable = true;
					}
				}

				for( int i = 0; i < departure.Length; i++ )
				{
					if( departure[i].IsComplete )
					{
						continue;
					}

					if( departure[i].day == currentDay )
					{
						departure[i].PrepareTransport( storageList );
						
						QuestLog.AddTask( this, departure[i] );
						
						newTasksAvailable = true;
					}
				}
				
				if( newTasksAvailable && Result != ContractResult.Running )
				{
					Result = ContractResult.Running;
					
					Tutorial.OnTrigger( TutorialTrigger.ContractStart );
				}
			}
			
			return( newTasksAvailable );
		}
		
		/// <summary>
		/// Meant to follow OnDayStart, once placement is done. For custom contracts, an arrival due
		/// yesterday that is still incomplete is skipped here.
		/// </summary>
		public void OnDayStartDone( uint currentDay, IList<Storage> storageList )
		{
			if( firstArrival <= currentDay && lastDeparture >= currentDay )
			{
				for( int i = 0; i < arrival.Length; i++ )
				{
					if( arrival[i].IsComplete )
					{
						continue;
					}
					
					if( arrival[i].day == currentDay )
					{
						arrival[i].ActivateTransporter();
					}
                    else if (IsCustomContract)
                    {
                        // The unsigned subtraction wraps and the cast brings it back: day 4
                        // against current day 5 gives 0xFFFFFFFF, which is -1 as an int.
                        int dayOffset = (int)(arrival[i].day - currentDay);
                        if (dayOffset == -1)
                        {
                            arrival[i].Skip(storageList);
                        }                        
                    }
				}
				
				for( int i = 0; i < departure.Length; i++ )
				{
					if( departure[i].IsComplete )
					{
						continue;
					}

					if( departure[i].day == currentDay )
					{
						departure[i].ActivateTransporter();
					}
				}
			}
		}
		
		/// <summary>
		/// Ends today's tasks and takes the completed ones off the quest log.
		/// </summary>
		public void OnDayEnd( uint currentDay )
		{
			if( firstArrival <= currentDay && lastDeparture >= currentDay )
			{
				// This stays true only if every task due today is complete.
				bool allTasksComplete = true;
				
				for( int i = 0; i < arrival.Length; i++ )
				{
					if( arrival[i].day == currentDay )
					{
						arrival[i].OnDayEnd();
						
						if( arrival[i].IsComplete == false )
						{
							allTasksComplete = false;
						}
						else
						{
							QuestLog.RemoveTask( this, arrival[i] );
						}
					}
				}

				for( int i = 0; i < departure.Length; i++ )
				{
					if( departure[i].day == currentDay )
					{
						departure[i].OnDayEnd();
						
						if( departure[i].IsComplete == false )
						{
							allTasksComplete = false;
						}
						else
						{
							QuestLog.RemoveTask( this, departure[i] );
						}
					}
				}
				
				// Only tasks due on the last day decide Success or Failed here; tasks from earlier
				// days are not looked at again.
				if( currentDay == lastDeparture )
				{
					if( allTasksComplete )
					{
						Result = ContractResult.Success;
					}
					else
					{
						Result = ContractResult.Failed;
					}
				}
			}
		}
		
		/// <summary>
		/// Adds today's incomplete tasks back to the quest log without placing containers or
		/// preparing transport again.
		/// </summary>
		public void UpdateTaskList( uint currentDay )
		{
			if( firstArrival <= currentDay && lastDeparture >= currentDay )
			{
				for( int i = 0; i < arrival.Length; i++ )
				{
					if( arrival[i].IsComplete )
					{
						continue;
					}
					
					if( arrival[i].day == currentDay )
					{
						QuestLog.AddTask( this, arrival[i] );
					}
				}

				for( int i = 0; i < departure.Length; i++ )
				{
					if( departure[i].IsComplete )
					{
						continue;
					}

					if( departure[i].day == currentDay )
					{
						QuestLog.AddTask( this, departure[i] );
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true when no task due today is still incomplete, and also when the contract is
		/// not Running. playSound marks that at least one task was actually checked, so
		/// ContractComplete only fires on a call that did some checking.
		/// </summary>
		public bool CheckCompletedTasks( uint currentDay )
		{
			bool allTasksComplete = true;
			bool playSound = false;
			
			if( Result == ContractResult.Running )
			{
				for( int i = 0; i < arrival.Length; i++ )
				{
					if( arrival[i].day == currentDay )
					{
						if( arrival[i].IsComplete == false )
						{
							arrival[i].CheckForCompletion();
							
							if( arrival[i].IsComplete == false )
							{
								allTasksComplete = false;
							}
							else
							{
								Tutorial.OnTrigger( TutorialTrigger.TaskComplete );
							}
							playSound = true;
						}
					}
				}
				
				for( int i = 0; i < departure.Length; i++ )
				{
					if( departure[i].day == currentDay )
					{
						if( departure[i].IsComplete == false )
						{
							departure[i].CheckForCompletion();
							
							if( departure[i].IsComplete == false )
							{
								allTasksComplete = false;
							}
							else
							{
								Tutorial.OnTrigger( TutorialTrigger.TaskComplete );

								// Only departures refresh their quest log entry on completion.
								QuestLog.UpdateTask( departure[i] );
							}
							playSound = true;
						}
					}
				}

				if( playSound && allTasksComplete )
				{
					Tutorial.OnTrigger( TutorialTrigger.ContractComplete );
				}
			}
			
			return( allTasksComplete );
		}
		
		/// <summary>
		/// Walks the tasks in day order and stops at the first failure. Because of the
		/// short-circuit, TestForPreciousCargo only runs for precious cargo. UpdateCountdown is
		/// called on each task reached, so tasks after a failing one are not updated on that call.
		/// </summary>
		public bool CheckIfContractFailed()
		{
			bool contractFailed = false;
			
			if( IsSpecialContract && Result == ContractResult.Running )
			{
				for( int i = 0; i < tasks.Length; i++ )
				{
					if( preciousCargo && tasks[i].TestForPreciousCargo() == false )
					{
						Notifications.Task.CreateAbortDamage( this, GetFine() );
						
						Result = ContractResult.Failed;
						
						contractFailed = true;
						
						break;
					}
					
					if( tasks[i].UpdateCountdown() == false )
					{
						Notifications.Task.CreateAbortTimer( this, GetFine() );
						
						Result = ContractResult.Failed;
						
						contractFailed = true;
						
						break;
					}
				}
			}
			
			return( contractFailed );
		}
		
		/// <summary>
		/// Covers every task whatever its day, and passes the failed flag on to each task's
		/// container teardown.
		/// </summary>
		public void OnRemove( bool failed )
		{
			for( int i = 0; i < arrival.Length; i++ )
			{
				QuestLog.RemoveTask( this, arrival[i] );
				
				arrival[i].DestroyContainer( failed );
			}
			
			for( int i = 0; i < departure.Length; i++ )
			{
				QuestLog.RemoveTask( this, departure[i] );

				departure[i].DestroyContainer( failed );
			}
		}
		
		/// <summary>
		/// Blocked while any task due today is still waiting for its transporter.
		/// </summary>
		public bool CanBeCancelled( uint currentDay )
		{
			for( int i = 0; i < arrival.Length; i++ )
			{
				if( arrival[i].day == currentDay && arrival[i].HasTransporterArrived() == false )
				{
					return( false );
				}
			}
			
			for( int i = 0; i < departure.Length; i++ )
			{
				if( departure[i].day == currentDay && departure[i].HasTransporterArrived() == false )
				{
					return( false );
				}
			}
			
			return( true );
		}
		
		public void OnCancelContract( ContainerObject.ContainerDestroyCallback callback )
		{
			for( int i = 0; i < arrival.Length; i++ )
			{
				arrival[i].OnCancelContract( callback );
			}
			
			for( int i = 0; i < departure.Length; i++ )
			{
				departure[i].OnCancelContract( callback );
			}
		}
		
		/// <summary>
		/// True from the first arrival day onward, whatever Result is.
		/// </summary>
		public bool IsExpired( uint currentDay )
		{
			return( firstArrival <= currentDay );
		}
		
		/// <summary>
		/// Arrival order, the same order GetSaveGameData uses.
		/// </summary>
		public IList<ContainerInstance> GetContainerList()
		{
			ContainerInstance [] containerList = new ContainerInstance[totalContainerCount];
			
			int count = 0;
			
			for( int i = 0; i < arrival.Length; i++ )
			{
				arrival[i].container.CopyTo( containerList, count );
				
				count += arrival[i].container.Length;
			}

			return containerList;
		}
		
		/// <summary>
		/// The text is built once and cached, so the fine shown is the one based on Money at first
		/// build. When there is nothing to say, the empty result is built again on every call.
		/// </summary>
		public string GetHint()
		{
			if( string.IsNullOrEmpty( hint ) )
			{
				StringBuilder sb = new StringBuilder();
				
				if( preciousCargo )
				{
					sb.Append( LocaMgr.GetLocaText( "Container.PreciousCargo" ) );
					
					if( hasTimedTasks )
					{
						sb.AppendLine();
						sb.Append( LocaMgr.GetLocaText( "Container.Timer" ) );
					}
				}
				else
				{
					if( hasTimedTasks )
					{
						sb.Append( LocaMgr.GetLocaText( "Container.Timer" ) );
					}
				}
				
				int fine = GetFine();
				if( fine > 0 )
				{
					sb.AppendLine();
					sb.Append( LocaMgr.Format( "Container.Fine", fine ) );				
				}

				hint = sb.ToString();
			}
			
			return( hint );
		}
		
		/// <summary>
		/// Writes a header, then one dump per arrival and per departure, each on its own line.
		/// </summary>
		public void DumpToLog( StringBuilder sb )
		{
			sb.AppendFormat( "{0} Difficulty: {1}", ToString(), Difficulty );
			sb.AppendLine();
			sb.AppendFormat( "Arrivals: {0}", arrival.Length );
			
			for( int i = 0; i < arrival.Length; i++ )
			{
				sb.AppendLine();
				
				arrival[i].WriteDump( sb );
			}
			
			sb.AppendLine();
			sb.AppendFormat( "Departures: {0}", departure.Length );
			
			for( int i = 0; i < departure.Length; i++ )
			{
				sb.AppendLine();

				departure[i].WriteDump( sb );
			}
			
			sb.AppendLine();
		}
		
		/// <summary>
		/// Used as the label in the sanity warnings and in DumpToLog.
		/// </summary>
		public override string ToString()
		{
			return( "Task Id: " + id );
		}
	}
	
	/// <summary>
	/// Bit i of invalidSubTasks marks subtask index i; the other two masks hold one bit per storage
	/// type.
	/// </summary>
	public class ContractCheckResult
	{
		private int invalidSubTasks;
		private int missingStorageTypes;
		private int missingCapacity;
		
		public ContractCheckResult()
		{
			Clear();
		}

		public bool IsEmpty
		{
			get; private set;
		}
		
		public void SetMissingStorageType( int index, Storage.Type type )
		{
			// Masking keeps the shift between 0 and 31, so an index of 33 sets bit 1.
			invalidSubTasks 		|= 1 << (index & 0x1f);
			missingStorageTypes |= 1 << ((int)type & 0x1f);
			IsEmpty = false;
		}

		public void SetMissingCapacity( int index, Storage.Type type )
		{
			invalidSubTasks	|= 1 << (index & 0x1f);
			missingCapacity	|= 1 << ((int)type & 0x1f);
			IsEmpty = false;
		}

		public void Clear()
		{
			IsEmpty = true;
			
			invalidSubTasks = 0;
			missingStorageTypes = 0; 
			missingCapacity = 0;
		}
		
		/// <summary>
		/// C# already masks an int shift count to five bits, so this matches the masked setters.
		/// </summary>
		public bool IsSubTaskInvalid( int index )
		{
			int flag = 1 << index;
			
			return( (invalidSubTasks & flag) == flag );
		}

		/// <summary>
		/// Builds one line for missing storage types and one for missing capacity, with a line
		/// break only when both are present.
		/// </summary>
		public override string ToString()
		{
            StringBuilder sb = new StringBuilder();
			
			if( missingStorageTypes != 0 )
			{
				sb.Append( LocaMgr.GetLocaText( "Text.MissingStorage" ) );
				
				GenerateInfoString( missingStorageTypes, sb );
			}
			
			if( missingCapacity != 0 )
			{
				if( sb.Length > 0 )
				{
					sb.AppendLine();
				}
				
				sb.Append( LocaMgr.GetLocaText( "Text.MissingCapacity" ) );
				
				GenerateInfoString( missingCapacity, sb );
			}
			
			return( sb.ToString() );
		}
		
		/// <summary>
		/// Bit i is read as Storage.Types[i]. The setters set bit (int)type, so the two match when
		/// an enum value equals its position in Storage.Types. Names are separated by commas.
		/// </summary>
		private void GenerateInfoString( int flags, StringBuilder sb )
		{
			int count = 0;
			
			for( int i = 0; i < Storage.Types.Length; i++ )
			{
				int flag = 1 << i;
				
				if( ( flags & flag ) == flag )
				{
					if( count++ > 0 )
					{
						sb.Append( "," );
					}
					
					sb.Append( LocaMgr.GetLocaText( "Storage.{0}", new object[]{ Storage.Types[i].ToString() } ) );
				}
			}
		}
	}
}
