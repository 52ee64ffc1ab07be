/*
 * Carries a network failure message: Message returns the constructor's text, which always replaces
 * the field's initial value.
 */
#region Using Directives

using System;

#endregion

namespace Galrarix.B
{
    public class ExceptionNet : Exception
    {
        public override string Message
        {
            get
            {
                return _message;
            }
        }

        private string _message = "网络异常！";

        public ExceptionNet(string message)
        {
            _message = message;
        }
    }
}
