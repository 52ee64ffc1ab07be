using System;

namespace RemotingModel
{
    /// <summary>
    /// Memberless MarshalByRefObject that RemotingService does not register.
    /// </summary>
    public class TestChannel : MarshalByRefObject
    {
    }

    
}
