// Stand-in for the ootii Message Dispatcher: src only imports com.ootii.Messages, so it holds just the dispatcher's name.
namespace com.ootii.Messages
{
	public static class MessageDispatcher { }
}
