namespace GalteNix.Mobile.Exceptions
{
    /// <summary>
    /// Nothing matched the request.
    /// </summary>
    public class NotFoundException : ServiceException
    {
        public NotFoundException(string content) : base(content)
        {
        }
    }
}
