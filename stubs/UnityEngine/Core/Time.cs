// Stand-in for Unity's UnityEngine.Time: the simulated clock, advanced only by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float time
        {
            get { return (float)Engine.Clock; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)Engine.Clock; }
        }
    }
}
