/// <summary>
/// A holder that may be carrying a container (a crane hook, a fork).
/// </summary>
public interface IHook
{
	/// <summary>
	/// Called when a container is destroyed, so the holder lets go of it if it is the one held.
	/// </summary>
	void OnContainerDestroy(ContainerObject container);
}
