using System;
using TalbeNor;

namespace CaptureTheSpice
{
    /// <summary>
    /// Message box that says which network operation failed and why.
    /// </summary>
    class NetworkErrorScreen : MessageBoxScreen
    {
        public NetworkErrorScreen(Exception exception)
            : base(Resources.ErrorNetwork + "\n" + exception.Message, false)
        {
        }
    }
}
