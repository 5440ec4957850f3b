// Stand-in for SRDebugger's SRDebug entry point: the in-game debug panel, which draws nothing here
// and only keeps whether it is open.
using SRDebugger.Services;

public static class SRDebug
{
    public static IDebugService Instance { get; } = new DebugService();
}

namespace SRDebugger.Services
{
    public interface IDebugService
    {
        bool IsDebugPanelVisible { get; }
        void ShowDebugPanel();
        void HideDebugPanel();
    }

    internal sealed class DebugService : IDebugService
    {
        public bool IsDebugPanelVisible { get; private set; }
        public void ShowDebugPanel() { IsDebugPanelVisible = true; }
        public void HideDebugPanel() { IsDebugPanelVisible = false; }
    }
}
