using UnityEngine;

/// <summary>
/// Toggles the active state of GameObjects
/// </summary>
public class ObjectConnection : MonoBehaviour
{
	public GameObject[] objects;
	
	/// <summary>
	/// Each non-null entry flips its own current active state; null entries are skipped.
	/// </summary>
	public void SetEnabled(bool enable)
	{
		for (int i = 0; i < objects.Length; ++i)
		{
			if (null == objects[i])
				continue;
			if (!objects[i].activeSelf)
			{
				objects[i].SetActive(true);
			}
			else
			{
				objects[i].SetActive(false);
			}
		}
	}
}
