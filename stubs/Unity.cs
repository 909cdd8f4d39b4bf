// Stand-in for the Unity engine, which can't be had here: only the frame time, set by whoever runs the frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
    }
}
