// Stand-in for the IT1000 terminal's "Online" COM server and its scales, a device these machines
// lack: only the members that IT1000 calls.
namespace Online
{
    public interface IApplikation
    {
        int LastError { get; }

        string Execute(string command);

        void Select(uint scaleNumber);
    }
}
