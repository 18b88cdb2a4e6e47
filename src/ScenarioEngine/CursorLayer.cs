/*
 * A Layer that only carries a settable prefabName string.
 */
using UnityEngine;

namespace ScenarioEngine
{
    public class CursorLayer : Layer
    {
        public string prefabName { get; set; }
    }
}
