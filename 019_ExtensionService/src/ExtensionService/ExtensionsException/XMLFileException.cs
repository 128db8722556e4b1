/*
 * Reports a parse failure of type kParseXmlFileFail with an empty base message, keeping its own
 * error number and description instead.
 */
namespace ExtensionService.ExtensionsException
{
    internal class XMLFileException : ExtensionException
    {
        public int ErrNo { get; private set; }
        public string ErrMsgDesc { get; private set; }
        public XMLFileException(int errNo,string errMsgDesc)
            : base(ExceptionType.kParseXmlFileFail, "")
        {
            ErrNo = errNo;
            ErrMsgDesc = errMsgDesc;
        }
    }
}
