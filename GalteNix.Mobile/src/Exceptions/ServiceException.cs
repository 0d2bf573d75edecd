using System;

namespace GalteNix.Mobile.Exceptions
{
    /// <summary>
    /// A failed service call; <see cref="Content"/> is the message shown to the user.
    /// </summary>
    public abstract class ServiceException : Exception
    {
        protected ServiceException(string content) : base(content)
        {
            Content = content;
        }

        public string Content { get; }
    }
}
