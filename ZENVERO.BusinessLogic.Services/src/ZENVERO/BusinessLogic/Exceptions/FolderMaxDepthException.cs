/*
 * Defines an Exception subclass that adds no members and passes its message and inner exception to
 * the base constructors.
 */
using System;

namespace ZENVERO.BusinessLogic.Exceptions
{
  public class FolderMaxDepthException : Exception
  {
    public FolderMaxDepthException()
    {
    }

    public FolderMaxDepthException(string message) : base(message)
    {
    }

    public FolderMaxDepthException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
