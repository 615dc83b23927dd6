/*
 * Base for vehicle parts that carry a ContainerObject. It keeps the carried container and clears
 * it when notified through IHook that this same container was destroyed, letting the subclass
 * react first. UpdateIndicator, called by subclasses each frame, places a highlight box on the
 * nearest free slot of a StackHolder and tints it by range.
 */
using UnityEngine;

public abstract class ContainerConnector : MonoBehaviour, IHook
{
	public GameObject stillageHighlight;
	private Material highlightMaterial = null;
	protected ContainerObject container = null;

	protected abstract void OnContainerDestroyed();

	void IHook.OnContainerDestroy(ContainerObject container)
	{
		// The reference check ignores destroy notices for containers this connector does not
		// carry, and OnContainerDestroyed still sees the container before it is cleared.
		if (object.ReferenceEquals(this.container, container))
		{
			OnContainerDestroyed();
			this.container = null;
		}
	}

	public bool IsConnected
	{
		get
		{
			return (container != null);
		}
	}

	protected void UpdateIndicator(StackHolder stackHolder, bool inRange)
	{
		// The material is fetched once, on the first call that has a highlight object.
		if ((stillageHighlight != null) && (null == highlightMaterial))
		{
			Renderer stillageRenderer = stillageHighlight.GetComponent<Renderer>();
			highlightMaterial = stillageRenderer.material;
		}

		// The box stays hidden without a holder or container, when the container is already on a
		// holder, when the holder is the one it arrived from, or when the holder is disabled.
		bool show = true;

		if ((null == stackHolder) || (null == container))
		{
			show = false;
		}
		else
		{
			if (container != null)
			{
				if (container.StackHolder != null)
				{
					show = false;
				}
				else
				if ((stackHolder != null) && (container.ContainerInstance != null) && stackHolder.Equals(container.ContainerInstance.ArrivedFrom))
				{
					show = false;
				}
			}
		}

		if (show && (stackHolder != null) && (!stackHolder.enabled))
		{
			show = false;
		}

		if (!show && stillageHighlight.activeSelf)
		{
			stillageHighlight.SetActive(false);
		}
		else
		if (show)
		{
			if (!stillageHighlight.activeSelf)
			{
				stillageHighlight.SetActive(true);

				// Scale is set only when the box appears: container size plus the tolerance per
				// axis, e.g. (2, 2.5, 6) with 0.2 gives (2.2, 2.7, 6.2).
				Vector3 scale = stackHolder.container.size;
				scale.x += GameConfig.Instance.containerPositionTolerance;
				scale.y += GameConfig.Instance.containerPositionTolerance;
				scale.z += GameConfig.Instance.containerPositionTolerance;
				stillageHighlight.transform.localScale = scale;
			}

			Vector3 worldPosition = container.Position;
			int stackX, stackY, stackZ;
			stackHolder.GetNearestFreeStackPosition(worldPosition, out stackX, out stackY, out stackZ);

			Quaternion worldRotation;
			stackHolder.GetWorldTransform(stackX, stackY, stackZ, out worldPosition, out worldRotation);
			// Lifted by half the container height.
			stillageHighlight.transform.position = worldPosition + 0.5f * Vector3.up * stackHolder.container.size.y;
			stillageHighlight.transform.rotation = worldRotation;

			if (inRange)
			{
				highlightMaterial.SetColor("_TintColor", Color.green);
			}
			else
			{
				highlightMaterial.SetColor("_TintColor", Color.grey);
			}
		}
	}
}
