namespace GalteNix.Mobile.Exceptions
{
    /// <summary>
    /// The service could not be reached.
    /// </summary>
    public class NoConnectionException : ServiceException
    {
        public NoConnectionException(string content) : base(content)
        {
        }
    }
}
