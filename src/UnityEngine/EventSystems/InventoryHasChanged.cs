/*
 * Event-system handler called with the old and new slot names.
 */
namespace UnityEngine.EventSystems
{
	public interface InventoryHasChanged : IEventSystemHandler
	{
		void InventoryHasChanged(string aOldSlotName, string aNewSlotName);
	}
}
