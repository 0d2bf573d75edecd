namespace GalteNix.Mobile.Exceptions
{
    /// <summary>
    /// The service refused the credentials.
    /// </summary>
    public class ServiceAuthenticationException : ServiceException
    {
        public ServiceAuthenticationException(string content) : base(content)
        {
        }
    }
}
