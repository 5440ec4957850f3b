// Stand-in for SRDebugger's SRDebug entry point: the in-game debug panel, which draws nothing here.
// It keeps whether it is open and holds the options tab (SRDebugger.Internal.OptionDefinition),
// which the host reads and works while the panel is open.
using System.Collections.Generic;
using SRDebugger.Internal;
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
        /// <summary>The options tab: SROptions.Current's properties and methods, by category and sort order.</summary>
        IList<OptionDefinition> Options { get; }
    }

    internal sealed class DebugService : IDebugService
    {
        IList<OptionDefinition> options;

        public bool IsDebugPanelVisible { get; private set; }
        public void ShowDebugPanel() { IsDebugPanelVisible = true; }
        public void HideDebugPanel() { IsDebugPanelVisible = false; }
        public IList<OptionDefinition> Options { get { return options ?? (options = SRDebuggerUtil.ScanForOptions(SROptions.Current)); } }
    }
}
