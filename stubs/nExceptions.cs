// Stand-in for the realm client library, which can't be had: the exceptions that its callers catch.
using System;

namespace com.lanritro.nirvana.client
{
    public class nBaseClientException : Exception
    {
        public nBaseClientException(String message = null) : base(message) { }
    }

    public class nIllegalArgumentException : nBaseClientException { public nIllegalArgumentException(String message) : base(message) { } }
    public class nChannelNotFoundException : nBaseClientException { public nChannelNotFoundException(String message) : base(message) { } }
    public class nSessionNotConnectedException : nBaseClientException { public nSessionNotConnectedException(String message) : base(message) { } }
    public class nSessionPausedException : nBaseClientException { }
    public class nIllegalChannelMode : nBaseClientException { }
    public class nSecurityException : nBaseClientException { }
    public class nUnexpectedResponseException : nBaseClientException { }
    public class nUnknownRemoteRealmException : nBaseClientException { }
    public class nRequestTimedOutException : nBaseClientException { }
}
