/*
 * Defines a result wrapper that a remote call can return: a message, any data object and a
 * ResultState, each stored in a plain field behind a get/set property. Because the class derives
 * from MarshalByRefObject, a caller in another domain gets a proxy, and each property read is a
 * remote call.
 */
using System;

namespace RemotingModel
{
    public enum ResultState : short
    {
        NotDefine = -1,
        /// <summary>
        /// Success uses short's maximum value, 32767, which keeps it apart from the error codes 1
        /// to 5 and the unset value -1.
        /// </summary>
        Success = 32767,
        CannotConnectToServer = 1, 
        NoRequireData = 2,
        ExceptionAppeared = 3,
        SettingIncorrect = 4, //配置问题
        VariableIncorrect = 5 //变量问题 
    }
    /// <summary>
    /// 最后的执行结果
    /// </summary>
    public class RemoteCalledResult:MarshalByRefObject
    {
        private string message     = null;
        private object data = null;
        /// <summary>
        /// State starts as NotDefine, so a result whose State was never assigned does not read as
        /// Success.
        /// </summary>
        private ResultState state   = ResultState.NotDefine;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public object Data
        {
            get {return data; }
            set { data = value; }
        }
        public RemotingModel.ResultState State
        {
            get { return state; }
            set { state = value; }
        }
    }
}
