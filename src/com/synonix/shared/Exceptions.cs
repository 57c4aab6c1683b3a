/*
 * Defines four exception types that add nothing to Exception but their type, so handlers tell the
 * failures apart by which class they catch. Each offers a parameterless constructor that keeps the
 * default message, and one that hands its text to Exception's message.
 */
using System;

namespace com.synonix.shared
{
    [Serializable]
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException()
        {
        }

        public InvalidCredentialsException(string message) : base(message)
        {
        }
    }

    [Serializable]
    public class InvalidPermissionsException : Exception
    {
        public InvalidPermissionsException()
        {
        }

        public InvalidPermissionsException(string message) : base(message)
        {
        }
    }

    public class NoDataException : Exception
    {
        public NoDataException()
        {
        }

        public NoDataException(string message) : base(message)
        {
        }
    }

    [Serializable]
    public class InvalidApiTokenException : Exception
    {
        public InvalidApiTokenException()
        {
        }

        public InvalidApiTokenException(string message) : base(message)
        {
        }
    }
}
