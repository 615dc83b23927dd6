/*
 * Base for car steering components: Initialize stores the owning Car, Evaluate supplies no target
 * unless overridden, and subclasses draw gizmos when selected.
 */
using UnityEngine;

public abstract class CarBehaviour : MonoBehaviour
{
	protected Car Car { get; private set; }

	public virtual void Initialize(Car car)
	{
		Car = car;
	}

	public virtual bool Evaluate(out Vector3 targetDirection)
	{
		targetDirection = Vector3.zero;
		return false;
	}

    private void OnDrawGizmosSelected()
    {
        DrawGizmos();
    }

    protected abstract void DrawGizmos();
}
