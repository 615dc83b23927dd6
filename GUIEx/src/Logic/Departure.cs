/*
 * Loads containers from storage queues onto outgoing transport. The base class's queue holder
 * search picks the holders, activation starts them with staggered delays, and each completion
 * check releases the holders that are loaded. The task is complete once no holder is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Logic
{
	public class Departure : SubTask
	{
		public Departure( uint taskId, uint day, Storage.Type storageType, float timer ) : base( taskId, day, storageType, timer )
		{
		}
		
		public Departure( uint taskId, ref SaveGameData.SSubTask task, IList<ContainerInstance> containerList ) : base( taskId, ref task, containerList )
		{
		}
		
		public void PrepareTransport( IList<Storage> storageList )
		{
			FindQueueHolders( storageList, true );
		}
		
		/// <summary>
		/// Holders start 3 seconds apart, at 0, 3, 6 and so on, before the task is marked active
		/// and its countdown begins.
		/// </summary>
		public override void ActivateTransporter()
		{
			float delay = 0f;
			for( int i = 0; i < queueHolder.Count; i++ )
			{
				queueHolder[i].PrepareForDeparture( delay );
				
				delay += 3f;
			}
			
			ActiveToday = true;
			BeginCountdown();
		}

        /// <summary>
        /// The list is walked backwards so that RemoveAt does not skip entries. Loaded holders are
        /// released starting at TASK_COMPLETE_DELAY and 3 seconds apart, and the task completes
        /// when none are left.
        /// </summary>
        public override void CheckForCompletion()
        {
            if (!IsComplete)
            {
                float delay = TASK_COMPLETE_DELAY;

				for( int i = queueHolder.Count - 1; i >= 0; i-- )
                {
                    if (queueHolder[i].IsLoaded(container))
                    {
						queueHolder[i].DisableTransports( delay, false, true );
                        delay += 3f;

                        queueHolder.RemoveAt(i);
                    }
                }

				if(queueHolder.Count == 0)
				{
					IsComplete = true;
				}

                base.CheckForCompletion();
            }
        }
		
		/// <summary>
		/// The base end-of-day handling runs first, and then this departure's containers are
		/// removed.
		/// </summary>
		public override void OnDayEnd()
		{
			base.OnDayEnd();
			
			DestroyContainer( false );
		}
		
		public override void OnGameLoaded( IList<Storage> storageList )
		{
			// We assume that the storages are still the same as when the game was saved
			FindQueueHolders( storageList, true );
		}
		
		protected override string GetTextLocaId()
		{
			return( "Quest.Load" );
		}
		
		/// <summary>
		/// Counts containers found in queueHolderBackup, because queueHolder shrinks as holders are
		/// released.
		/// </summary>
		protected override int GetProgress()
		{
			int progress = 0;
			
			for( int i = 0; i < container.Length; i++ )
			{
				bool found = false;
				
				for( int k = 0; k < queueHolderBackup.Length; k++ )
				{
					if( queueHolderBackup[k].Contains( container[i] ) )
					{
						found = true;
						break;
					}
				}
				
				if( found )
				{
					progress ++;
				}
			}
			
			return( progress );
		}
		
		/// <summary>
		/// Puts each container on the first holder that accepts it, then releases all holders. The
		/// empty list then lets the next CheckForCompletion mark the task complete.
		/// </summary>
		public override void Dbg_AutoComplete()
		{
			for( int i = 0; i < container.Length; i++ )
			{
				bool positionSet = false;
				for( int k = 0; k < queueHolder.Count && !positionSet; k++ )
				{
					if( container[i].Dbg_SetStackHolder( queueHolder[k] ) )
					{
						positionSet = true;
						break;
					}
				}
			}
			
			for( int i = 0; i < queueHolder.Count; i++ )
			{
				queueHolder[i].Dbg_DisableTransport();
			}
				
			queueHolder.Clear();
		}
	}
}
