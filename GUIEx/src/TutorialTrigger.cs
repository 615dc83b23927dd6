/// <summary>
/// What the game reports to the tutorial through Tutorial.OnTrigger.
/// </summary>
public enum TutorialTrigger
{
	ActiveContracts,
	FreightMarket,
	AcceptContract,
	ContractStart,
	TasksAvailable,
	ContainerPickup,
	ContainerDrop,
	TaskComplete,
	ContractComplete,
	CanFinishDay,
	Finance,
	NextDay,
	Purchase,
}
