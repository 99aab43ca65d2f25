/*
 * Defines the callback signature for clipboard event handlers receiving ClipboardEventArgs.
 */
namespace KjUnihanFinder
{
	public delegate void cbEventHandler(object sender, ClipboardEventArgs ev);
}
