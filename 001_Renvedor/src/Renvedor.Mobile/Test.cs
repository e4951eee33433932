/*
 * Internal class with no members.
 */
namespace Renvedor.Mobile
{
	class Test
	{
	}
}
