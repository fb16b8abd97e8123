// Stand-in for the Unity engine's navigation, not Unity's code: there is no navmesh; the agent goes
// straight toward its destination at its speed while it is enabled.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        [NonSerialized] Vector3 destination;
        [NonSerialized] bool hasDestination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasDestination = true;
            return true;
        }

        internal void Step()
        {
            if (!hasDestination)
                return;
            Vector3 toGo = destination - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = toGo.magnitude <= step ? destination : transform.position + toGo.normalized * step;
        }
    }
}
