// Stand-in for the Chronos plug-in's IRecorder, with the game's own additions: what a Timeline drives on each of its recorders.
namespace Chronos
{
    public interface IRecorder
    {
        bool IsRecording { get; set; }
        void Record();
        void Reset();
        void Progress();
        void ApplyRecordedState();
    }
}
