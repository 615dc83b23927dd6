/*
 * A HUD panel for a vehicle with a container hook. It shows the name of whatever the hook traces,
 * plus a crosshair marker that moves, scales, rotates and changes colour with the hook's offset
 * from its target. SetVehicle finds the hook among the vehicle's children and disables the
 * component when there is none. FixedUpdate refreshes the trace results, and OnDrawGUI turns the
 * stored offset into the marker's placement inside the target box.
 */
using UnityEngine;

public class HookUI : VehicleUI
{
	public GUIStyle targetScreen;
	public Texture2D targetMarker;
	
	private ContainerHook hook = null;
	private bool hasHookTarget = false;
	private Vector4 hookRelativeOffset;
	private float hookRotation;
	private string hookTracedName;
	private Color offsetColor;
	
	private void Start()
	{
		this.offsetColor = Color.grey;
	}
	
	public override void SetVehicle(VehicleControl vehicle)
	{
		if (null != vehicle)
			this.hook = vehicle.GetComponentInChildren<ContainerHook>();
		else
			this.hook = null;
		
		// A disabled component gets no FixedUpdate, and VehicleUI.DrawGUI skips drawing it.
		if (null == this.hook)
			enabled = false;
		else
			enabled = true;
	}
	
	private void FixedUpdate()
	{
		if (null != this.hook)
			UpdateHookTracing();
	}
	
	private void UpdateHookTracing()
	{
		this.offsetColor = Color.grey;
		
		Vector4 position;
		if (hook.Trace(out position, out this.hookTracedName))
		{
			this.hookRelativeOffset = Container.RelativeOffset(position);
			this.hookRotation = position.w;
			
			float offset = 0f;
			// The fourth component holds the rotation, so it is left out of the worst-offset check
			// when the hook ignores rotation.
			int order = hook.ignoreRotation ? 3 : 4;
			for (int i = 0; i < order; ++i)
			{
				float cell = Mathf.Abs(this.hookRelativeOffset[i]);
				offset = Mathf.Max(cell, offset);
			}
			
			// The largest offset component picks the colour: green at 0, yellow at 1, red beyond
			// 1. For example, 0.5 gives the colour halfway between green and yellow.
			if (offset > 1f)
				this.offsetColor = Color.red;
			else
				this.offsetColor = Color.Lerp(Color.green, Color.yellow, offset);
		}
		else
		{
			// With no trace hit, the marker returns to the centre, unrotated and at unit scale,
			// and the name shows "None".
			this.hookRelativeOffset = Vector4.zero;
			this.hookRotation = 0f;
			this.hookTracedName = "None";
		}		
	}
	
	protected override void OnDrawGUI(float x, float y)
	{
		// Target container name
		Rect targetContainerNameRect = new Rect(0, 0, targetScreen.fixedWidth, targetScreen.fixedHeight);
		targetContainerNameRect.x = x;
		targetContainerNameRect.y = Screen.height - targetContainerNameRect.height;
		GUI.Box(targetContainerNameRect, this.hookTracedName, targetScreen);
		
		// Target Crosshair over screen
		ToolFunctions.ApplyRectOffset(ref targetContainerNameRect, targetScreen.padding);
		
		Rect targetMarkerRect = new Rect(0, 0, this.targetMarker.width, this.targetMarker.height);
		// The x offset is negated, and z maps to screen y. Each relative unit moves the marker one
		// eighth of the padded box, and the result is clamped to half the box. For example, in a
		// 160-wide box an x offset of -2 moves the marker 40 pixels right.
		Vector2 targetMarkerPos = new Vector2(-this.hookRelativeOffset.x, this.hookRelativeOffset.z);
		targetMarkerPos.x *= 1f/8f * targetContainerNameRect.width;
		targetMarkerPos.y *= 1f/8f * targetContainerNameRect.height;
		
		Vector2 targetHalfSize = new Vector2(0.5f * targetContainerNameRect.width, 0.5f * targetContainerNameRect.height);
		targetMarkerPos.x = Mathf.Clamp(targetMarkerPos.x, -targetHalfSize.x, targetHalfSize.x);
		targetMarkerPos.y = Mathf.Clamp(targetMarkerPos.y, -targetHalfSize.y, targetHalfSize.y);
		
		Vector2 scaler = Vector2.one;
		// Scale grows 5% per unit of y offset and is clamped to the range 0.25 to 1.5. For
		// example, y 4 gives 1.2, while y -20 would give 0 and clamps to 0.25.
		scaler.x = 1f + this.hookRelativeOffset.y * 0.05f;
		scaler.x = Mathf.Clamp(scaler.x, 0.25f, 1.5f);
		scaler.y = scaler.x;
		
		Color saveColor = GUI.color;
		Matrix4x4 saveMatrix = GUI.matrix;
		
		targetMarkerPos.x += targetContainerNameRect.x + 0.5f * targetContainerNameRect.width  - targetScreen.padding.left;
		targetMarkerPos.y += targetContainerNameRect.y + 0.5f * targetContainerNameRect.height - targetScreen.padding.top;
		
		targetMarkerRect.x = targetMarkerPos.x - 0.5f * targetMarkerRect.width;
		targetMarkerRect.y = targetMarkerPos.y - 0.5f * targetMarkerRect.height;

		// Scaling and rotation pivot on the marker's centre, so the marker turns and grows in
		// place.
		GUIUtility.ScaleAroundPivot(scaler, targetMarkerPos);
		GUIUtility.RotateAroundPivot(this.hookRotation, targetMarkerPos);
		
		GUI.color = this.offsetColor;
		GUI.DrawTexture(targetMarkerRect, this.targetMarker, ScaleMode.ScaleToFit, true);
		
		// Restoring the matrix and colour keeps the scale, rotation and tint from leaking into GUI
		// drawn afterwards.
		GUI.matrix = saveMatrix;
		GUI.color = saveColor;
	}
}
