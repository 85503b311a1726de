// Stand-in for UnityEngine.Time (the engine can't be had here), with the one call that isn't
// Unity's: RunFrame, the host's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        /// <summary>
        /// Not Unity's: runs one frame of the given length on every behaviour in the scene.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            deltaTime = seconds;
            realtimeSinceStartup += seconds;
            MonoBehaviour.UpdateScene();
        }
    }
}
