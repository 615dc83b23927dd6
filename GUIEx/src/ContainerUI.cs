/*
 * Shows a tooltip for the container under the mouse once it has been hovered for half a second.
 * SetTraceResult receives each raycast hit and tracks the current container, restarting the hover
 * timer when the container changes; Update advances that timer. ShowTraceInfo then builds a
 * TaskDetail for the container's arrival or departure, whichever is not yet past, and draws it
 * centred on the container. The tooltip rectangle also keeps the tooltip alive: while the cursor
 * is inside it, misses do not clear the container.
 */
using UnityEngine;
using GUIEx;

public class ContainerUI : MonoBehaviour
{
	private const float TOOLTIP_DELAY = 0.5f;
	
	private ContainerObject currContainer;
	private float mouseOverTime;
	private TaskDetail containerTask;
	private Rect rectContainerTask;
	
	public void SetTraceResult(RaycastHit hit)
	{
		ContainerObject container = null;
		
		if (Container.Layer == hit.collider.gameObject.layer)
			container = hit.collider.GetComponent<ContainerObject>();
		
		if (null != container)
		{
			// Hitting the same container again keeps its timer and cached task, so the hover time
			// keeps adding up across frames.
			if (this.currContainer != container)
			{
				this.currContainer = container;
				this.containerTask = null;
				this.mouseOverTime = 0;
			}
		}
		else if (false == this.IsCursorInsideWindow())
		{
			this.Invalidate ();
		}
	}
	
	void Update()
	{
		if (null != this.currContainer)
			this.mouseOverTime += Time.deltaTime;
	}
	
	public void ResetTraceInfo()
	{
		if (false == this.IsCursorInsideWindow ())
			this.Invalidate();
	}
	
	private bool IsCursorInsideWindow()
	{
  		Vector2 posMouse = Input.mousePosition;
		posMouse.y = Screen.height - posMouse.y;
		// Until a tooltip has been laid out, the rectangle is all zeros and contains no point, so
		// this returns false.
		return this.rectContainerTask.Contains( posMouse );
	}
	
	private void Invalidate()
	{
		this.currContainer = null;
		this.rectContainerTask = new Rect (0, 0, 0, 0);
	}
	
	public void ShowTraceInfo(uint currentDay, IGameInterface gameInterface)
	{
		if (null == this.currContainer || this.mouseOverTime < ContainerUI.TOOLTIP_DELAY)
			return;
		
		if (null == this.containerTask)
		{
			Logic.ContainerInstance logicContainer = this.currContainer.ContainerInstance;
			if (null == logicContainer)
			{
				this.currContainer = null;
				return;
			}
			
			// Arrival is chosen while its day is today or later; otherwise departure is chosen if
			// it is not yet past. For example, on day 5 with arrival on day 3 and departure on day
			// 7, departure is shown. If both days are past, no task is built and the container is
			// dropped below.
			if (logicContainer.Arrival.day >= currentDay)
			{
				this.containerTask = new TaskDetail(logicContainer.Arrival, this.currContainer, TaskDetail.Mode.Tooltip, gameInterface);
			}
			else if (logicContainer.Departure.day >= currentDay)
			{
				this.containerTask = new TaskDetail(logicContainer.Departure, this.currContainer, TaskDetail.Mode.Tooltip, gameInterface);
			}
			
			if (null == this.containerTask)
			{
				this.currContainer = null;
				return;
			}
			
			this.rectContainerTask = new Rect (0, 0, this.containerTask.Size.x, this.containerTask.Size.y);
			// The tooltip box is grown by the box style's padding so the task content fits inside
			// it.
			this.rectContainerTask.width += GUI.skin.box.padding.horizontal;
			this.rectContainerTask.height += GUI.skin.box.padding.vertical;
		}
		
		Vector2 screenPos = Camera.main.WorldToScreenPoint (this.currContainer.Position);
		screenPos.y = Screen.height - screenPos.y;
		
		this.rectContainerTask.x = screenPos.x - 0.5f * this.rectContainerTask.width;
		this.rectContainerTask.y = screenPos.y - 0.5f * this.rectContainerTask.height;

		// The tooltip is centred on the container, then pushed back inside the screen.
		ToolFunctions.KeepInScreenRect(ref this.rectContainerTask);
		
		GUI.Box (this.rectContainerTask, GUIContent.none);
		
		Rect contentRect = this.rectContainerTask;
		ToolFunctions.ApplyRectOffset(ref contentRect, GUI.skin.box.padding);
		// A true result from the task's Draw drops the container and empties the rectangle, which
		// ends the tooltip.
		if (this.containerTask.Draw(contentRect, Color.white))
		{
			this.Invalidate();
		}
	}
}
