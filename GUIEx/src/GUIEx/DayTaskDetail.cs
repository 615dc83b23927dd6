/*
 * Lays out the container icons of one subtask in left-to-right rows that wrap at a given width,
 * and draws them as buttons. UpdateContent must run before DrawContainerList, which reads the list
 * that UpdateContent creates. Icons of unplaced containers are tinted red, and clicking an icon
 * whose world position is known focuses the camera on it.
 */
using UnityEngine;
using Logic;

namespace GUIEx
{
public class DayTaskDetail
{
	//--- Attributes ----------------------------------------------------------

	readonly Logic.SubTask task;
	readonly IGameInterface gameInterface;

	Vector2 size;
	ContainerContent[] containerList;

	/// <summary>
	/// Looked up once from the active skin and shared by all instances.
	/// </summary>
	static GUIStyle styleContainer;

	//--- Methods -------------------------------------------------------------

	public DayTaskDetail ( Logic.SubTask task, IGameInterface gameInterface )
	{
		this.task = task;
		this.gameInterface = gameInterface;
	}

	public Vector2 Size
	{
		get
		{
			return size;
		}
	}

	public void DrawContainerList ( float x, float y )
	{
		Rect r = new Rect ();
		for ( int i = 0 ; i < containerList.Length ; i++ )
		{
			ContainerContent cc = containerList [ i ];
			r.x = x + cc.rect.x;
			r.y = y + cc.rect.y;
			r.width = cc.rect.width;
			r.height = cc.rect.height;

			// Unplaced containers are drawn in red.
			if ( ! cc.container.IsPlaced )
			{
				GUI.contentColor = Color.red;
			}
			else
			{
				GUI.contentColor = Color.white;
			}

			if ( GUI.Button ( r, cc.content, styleContainer ) )
			{
				UISound.Play ( "Click" );
				Vector3 position;
				if ( cc.container.GetWorldPosition ( out position ) )
				{
					gameInterface.FocusCamera ( cc.container.ViewTarget, position );
				}
			}
		}
		// Restores the tint so later GUI drawing is not left red.
		GUI.contentColor = Color.white;
	}

	public void UpdateContent ( float maxWidth )
	{
		if ( styleContainer == null )
		{
			styleContainer = GUI.skin.FindStyle ( "_detail_container" );
		}

		// The layout is computed only once; later calls with a different maxWidth do not change
		// it.
		if ( containerList == null )
		{
			containerList = new ContainerContent [ task.container.Length ];
			float x = 0f;
			float y = 0f;
			float rowHeight = 0f;
			size = Vector2.zero;
			for ( int i = 0 ; i < task.container.Length ; i++ )
			{
				containerList [ i ] = new ContainerContent ( task.container [ i ], styleContainer );
				containerList [ i ].rect.x = x;
				containerList [ i ].rect.y = y;
				rowHeight = Mathf.Max ( rowHeight, containerList [ i ].rect.height );

				// Wrap into the next row.
				if ( containerList [ i ].rect.xMax >= maxWidth )
				{
					x = 0f;
					y += rowHeight;
					containerList [ i ].rect.x = x;
					containerList [ i ].rect.y = y;
				}
				x += containerList [ i ].rect.width;
			}
			// Width is reported as the full maxWidth, not the widest row.
			size.x = maxWidth;
			size.y = y + rowHeight;
		}
	}

	class ContainerContent : Content
	{
		public readonly Logic.ContainerInstance container;

		public ContainerContent ( Logic.ContainerInstance container, GUIStyle style )
			: base ( container.Icon, style )
		{
			this.container = container;
			// The tooltip shows the container's contract number.
			content.tooltip = container.ContractNumber;
		}
	}
}

}
