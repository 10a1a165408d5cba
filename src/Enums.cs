/// <summary>
/// MatchManager imports this namespace but uses none of its types; it holds only this marker.
/// </summary>
namespace Enums
{
	static class EnumsNamespace
	{
	}
}
