/*
 * Carries a login failure message: Message returns the constructor's text, so the field's initial
 * text is always overwritten, even by null.
 */
#region Using Directives

using System;

#endregion

namespace Galrarix.B
{
    public class ExceptionUser : Exception
    {
        public override string Message
        {
            get
            {
                return _message;
            }
        }

        private string _message = "用户名或密码错误！";

        public ExceptionUser(string message)
        {
            _message = message;
        }
    }
}
