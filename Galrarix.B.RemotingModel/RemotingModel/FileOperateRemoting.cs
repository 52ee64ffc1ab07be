/*
 * Holds an empty class with no members and no MarshalByRefObject base.
 */
namespace RemotingModel
{
    public class FileOperateRemoting
    {
    }
}
