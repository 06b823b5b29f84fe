/*
 * Defines the program's own exception type on top of System.ApplicationException, with an empty
 * constructor and one that passes a message to the base class.
 */
namespace SELVARIA
{

    internal class CException : System.ApplicationException
    {
        //============================================================================
        public CException() { }
        //============================================================================
        public CException(System.String _sMessage) :
            base(_sMessage)
        { }
        //============================================================================
    }
}
