// Stand-in for the host client's framework, which can't be had here: the members of a panel
// plug-in that the host calls.
using System.Windows.Controls;

namespace hs_client_framework
{
    public interface IQuadContent
    {
        void init(int _id, string _titel);
        void onDesignData(byte[] _data);
        void onProjectData(byte[] _data);
        void run(Canvas _display);
        void show(int _pos);
        void clear();
        void onHaltPlugin();
    }
}
