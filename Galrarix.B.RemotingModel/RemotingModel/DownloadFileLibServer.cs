/*
 * A remotable class whose GetFilePath takes a package id and returns a string.
 */
using System;

namespace RemotingModel
{
    public class DownloadFileLibServer : MarshalByRefObject
    {
        public string GetFilePath(string strPkgId)
        {
            return "";
        }
    }
}
