/*
 * Callback contract for handling numbered pipe commands with string data.
 */
namespace WindowTopUI.Helpers.PipeHelper
{
    public interface IPipeCallbacks
    {
        string PipeJobsOnCommand(int commandId, string commandData);
    }
}
