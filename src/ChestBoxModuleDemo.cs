/*
 * Offers two calls: one adds a new chest box to the lowest empty slot, the other clears all chest
 * box state.
 */
using UnityEngine;

public class ChestBoxModuleDemo : MonoBehaviour
{
	public void AddChestBox()
	{
		int index = Singleton<ChestBoxController>.Instance.GetEmptySlotIndex(false);
		ChestBox box = ChestBoxRewardManager.GetNewChestBox(index);
		Singleton<ChestBoxController>.Instance.AddChestBox(box, index);
	}
	public void Reset()
	{
		Singleton<ChestBoxController>.Instance.ResetAll();
	}
}
