// Stand-in for UnityEngine.Behaviour (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        /// <summary>On a MonoBehaviour that is awake on an active object, OnEnable/OnDisable run at once.</summary>
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    EngineLoop.Refresh(behaviour);
                }
            }
        }
    }
}
