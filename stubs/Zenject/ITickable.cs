// Replacement for Zenject: ITickable, ticked each frame by the scene context. Written from what the game's scripts call.
namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }
}
