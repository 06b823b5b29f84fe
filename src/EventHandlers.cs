/*
 * Callback shapes: one with no arguments, one passing a single byte.
 */
namespace SELVARIA
{
    public delegate void EventVoidHandler();
    public delegate void EventVoidHandlerByte(byte _bValue);
}
