using UnityEngine;

/// <summary>
/// Something the player buys after confirming the purchase dialog.
/// </summary>
public interface IPurchaseable
{
	/// <summary>
	/// Carries out the purchase and returns the amount to charge; zero or less charges nothing.
	/// The reference names what is bought when the purchaser offers several things.
	/// </summary>
	int OnPurchase(Object reference);
}
