/*
 * A Unity component with no members, so attaching it adds no behaviour.
 */
using UnityEngine;

using ScenarioEngine;
using Obnedor;
using Obnedor.UniLib;


public class DebugView : MonoBehaviour
{
}
