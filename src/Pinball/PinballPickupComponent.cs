/*
 * Marker component; Grouper collects the objects carrying it as its pickups.
 */
namespace Pinball
{
	public class PinballPickupComponent : PinballComponent
	{
		
	}
}
