// Stand-in for FullSerializer: src only imports the namespace, so it holds just the serializer's name.
namespace FullSerializer
{
	public class fsSerializer { }
}
